/*
 * Returns the task handler's licence message in a result element named after this function, cached
 * with a ten-second refresh value through the cached base. It ignores bHTML and always emits the
 * plain result element.
 */
using MireTra.Agnostic.Lang;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_licMessage : FAHTTP_Cached_Function
    {
        public FAHTTPFunc_licMessage() : base(LANG.http_func_get_lic_message, 10)
        {
            setRequiresInArgs(false);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument xStatusDoc = new XDocument();
            XElement xStatus = new XElement(Languages.getText(LANG.http_noun_result));
            string funcName = getFriendlyName();
            xStatus.Add(new XAttribute(Languages.getText(LANG.http_noun_name), funcName));
            // t must be non-null here; the constructor marks a task handler as required.
            xStatus.Add(new XElement(Languages.getText(LANG.func_noun_licence), t.getLicenceMessage()));
            xStatusDoc.Add(xStatus);
            return xStatusDoc;
        }
    }
}
