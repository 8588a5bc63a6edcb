/*
 * Answers the supported-languages HTTP function. It wraps the element from
 * FAIPOExporter.getSupportedLanguage in a result root named after the function. customFunction
 * delegates to the public getSupportedLanguages, and bHTML, args and the task handler are ignored.
 * Unlike its siblings, the constructor leaves the input-argument and task-handler requirements at
 * the base class defaults.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.IPOs.Outputs;
    using MireTra.Native.ImportExport;
    using MireTra.Native.Net.Functions.Base;
    using MireTra.Native.Tasks;
    using System.Xml.Linq;

    public class FAHTTPFunc_getSupportedLanguages : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getSupportedLanguages()
            : base(LANG.http_func_get_supported_languages)
        {
        }
        #endregion //Constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            return getSupportedLanguages();
        }
        #endregion //Protected Methods

        #region Public Methods (1) 
        public XDocument getSupportedLanguages()
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_get_supported_languages);
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), name));
            // The language data is built entirely by the exporter; this method only adds the name
            // attribute and the wrapping.
            parent.Add(FAIPOExporter.getSupportedLanguage());
            retVal.Add(parent);
            return retVal;
        }//getSupportedLanguages
        #endregion //Public Methods
    }
}
