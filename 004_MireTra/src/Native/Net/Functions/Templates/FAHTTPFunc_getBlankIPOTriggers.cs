/*
 * Answers the blank-IPO-triggers HTTP function. It wraps whatever
 * FAIPOExporter.exportBlankIPOTriggers returns in a result element whose name attribute is this
 * function's friendly name. bHTML, args and the task handler are ignored, so every request gets
 * the same XML.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.IPOs;
    using MireTra.Native.ImportExport;
    using MireTra.Native.Net.Functions.Base;
    using MireTra.Native.Tasks;
    using System.Xml.Linq;

    public class FAHTTPFunc_getBlankIPOTriggers : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getBlankIPOTriggers()
            : base(LANG.http_func_get_blank_ipo_triggers)
        {
            // No input arguments are expected for this function.
            setRequiresInArgs(false);
        }
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            // The name comes from the inherited getFriendlyName, whereas several sibling functions
            // look up their LANG text directly.
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));
            parent.Add(FAIPOExporter.exportBlankIPOTriggers());
            retVal.Add(parent);
            return retVal;
        }//customFunction

        #endregion //fahttp overrides
    }
}
