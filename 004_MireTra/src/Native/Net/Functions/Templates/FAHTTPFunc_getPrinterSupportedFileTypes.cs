/*
 * Lists the file types the printing output accepts. It emits one lowercased type element per name
 * of eFileTypesSupportedPrinting under a result root named after the function. customFunction
 * delegates to the public getPrinterSupportedFileTypes, which other code can call directly. The
 * function needs no input arguments and no task handler, and bHTML has no effect.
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

    public class FAHTTPFunc_getPrinterSupportedFileTypes : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getPrinterSupportedFileTypes()
            : base(LANG.http_func_get_printer_supported_file_types)
        {
            setRequiresInArgs(false);
            setRequiresTaskHandler(false);
        }
        #endregion Constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            return getPrinterSupportedFileTypes();
        }
        #endregion //protected methods

        #region Public Methods (1) 
        /// <summary>
        /// This method has the same shape as the input-types listing but reads a different enum, so
        /// the two lists can differ in content.
        /// </summary>
        public XDocument getPrinterSupportedFileTypes()
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_get_printer_supported_file_types);
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), name));

            // The enum is named in full here; adding or removing one of its members changes this
            // output with no edit to this file.
            string[] names = MireTra.Agnostic.FATypeConversionFunctions.getAllEnumNames(typeof(MireTra.Native.IPOs.Outputs.Printing.eFileTypesSupportedPrinting));

            foreach (string type in names)
            {
                // The element text is the raw enum member name, with no localization, while the
                // element name itself is localized.
                parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_type), type));
            }
            retVal.Add(parent);
            return retVal;
        }//getPrinterSupportedFileTypes
        #endregion //fahttp overrides
    }
}
