/*
 * Lists the file types accepted as input. It takes every name of eFileTypesSupported and emits one
 * lowercased type element per name under a result root. customFunction just delegates to the
 * public getInputSupportedFileTypes, which can also be called directly without going through the
 * HTTP dispatch. Neither input arguments nor a task handler is required.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.Net.Functions.Base;
    using MireTra.Native.Utility;
    using System.Xml.Linq;

    public class FAHTTPFunc_getInputSupportedFileTypes : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getInputSupportedFileTypes()
            : base(LANG.http_func_get_input_supported_file_types)
        {
            setRequiresInArgs(false);
            setRequiresTaskHandler(false);
        }
        #endregion Constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            return getInputSupportedFileTypes();
        }
        #endregion //protected methods

        #region Public Methods (1) 
        /// <summary>
        /// The result depends only on the enum and the language table, so every call returns the
        /// same document.
        /// </summary>
        public XDocument getInputSupportedFileTypes()
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_get_input_supported_file_types);
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), name));

            // Element order follows the order getAllEnumNames returns, and adding a member to
            // eFileTypesSupported adds a type element with no change here.
            string[] names = MireTra.Agnostic.FATypeConversionFunctions.getAllEnumNames(typeof(eFileTypesSupported));

            foreach (string type in names)
            {
                // Each name becomes the text of its element, for example one type element per enum
                // member.
                parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_type), type));
            }
            retVal.Add(parent);
            return retVal;
        }//getInputSupportedFileTypes
        #endregion //fahttp overrides
    }
}
