/*
 * Reports the service's starting state from FARemoteService, cached for five seconds.
 * customFunction delegates to the static statusPoll, which names the result after the display name
 * from MireTra_Flavour_Detail rather than this function's friendly name. statusPoll emits either
 * an HTML body with a heading and a paragraph, or a result element with a service child. A static
 * getStatus helper also maps a task handler's status to localised text.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getServiceStatus : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// Gets the state of the service, caches for 5 seconds
        /// </summary>
        public FAHTTPFunc_getServiceStatus()
            : base(LANG.http_func_service_status, 5)
        {
            setRequiresInArgs(false);
            setRequiresTaskHandler(false);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            return statusPoll(bHTML);
        }

        /// <summary>
        /// Static and independent of any task handler, so it builds the document without an
        /// instance and without passing through the cache.
        /// </summary>
        public static XDocument statusPoll(bool bXHTMLOutput)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(bXHTMLOutput ? "body" : Languages.getText(LANG.http_noun_result));
            string funcName = MireTra_Flavour_Detail.getDisplayName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            if (bXHTMLOutput)
            {
                xStatus.Add(new XElement("h2", Languages.getText(LANG.http_noun_service)));
                xStatus.Add(new XElement("p", FARemoteService.getState()));
            }
            else
            {
                xStatus.Add(new XElement(Languages.getText(LANG.http_noun_service), FARemoteService.getState()));
            }
            xStatusDoc.Add(xStatus);
            return xStatusDoc;
        }

        /// <summary>
        /// Maps the handler's FATaskHandlerStatus to a localised label; t must not be null, since
        /// getStatus is called on it directly.
        /// </summary>
        public static string getStatus(ref FATaskHandler_Flavour_Interface t)
        {
            FATaskHandlerStatus status = t.getStatus();

            switch (status)
            {
                case FATaskHandlerStatus.STARTED:
                    return Languages.getText(LANG.http_noun_status_started);
                case FATaskHandlerStatus.STARTING:
                    return Languages.getText(LANG.http_noun_status_start_received);
                case FATaskHandlerStatus.STOPPING:
                    return Languages.getText(LANG.http_noun_status_stop_received);
                case FATaskHandlerStatus.ERRORED:
                    return Languages.getText(LANG.http_noun_status_errored_received);
                // STOPPED and any status not listed above share the stopped label.
                case FATaskHandlerStatus.STOPPED:
                default:
                    return Languages.getText(LANG.http_noun_status_stopped);
            }
        }
    }
}
