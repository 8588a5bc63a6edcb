/*
 * Builds a report of the last error held by FARemoteService, cached for five seconds through the
 * conditional cached base. HTML requests get a body with a heading and a paragraph holding only
 * the error text. Other requests get a result element with separate error and exception children.
 */
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getError : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// Gets the last error message seen by the system (if any) - caches for 5 seconds
        /// </summary>
        public FAHTTPFunc_getError()
            : base(LANG.http_func_get_error, 5)
        {
            // Neither input arguments nor a task handler are needed, because the report reads only
            // the service-wide error state.
            setRequiresInArgs(false);
            setRequiresTaskHandler(false);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument xErrorDoc = new XDocument();
            XElement xError = new XElement(bHTML ? "body" : Languages.getText(LANG.http_noun_result));
            string funcName = getFriendlyName();
            xError.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            if (bHTML)
            {
                xError.Add(new XElement("h2", Languages.getText(LANG.func_noun_error)));
                xError.Add(new XElement("p", FARemoteService.getError()));
            }
            else
            {
                xError.Add(new XElement(Languages.getText(LANG.func_noun_error), FARemoteService.getError()));
                xError.Add(new XElement(Languages.getText(LANG.func_noun_exception), FARemoteService.getException()));
            }

            xErrorDoc.Add(xError);
            return xErrorDoc;
        }
    }
}
