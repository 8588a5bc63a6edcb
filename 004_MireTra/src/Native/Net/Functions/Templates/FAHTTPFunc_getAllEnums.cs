/*
 * Answers the possible-enums HTTP function with one result document that lists the member names of
 * a fixed set of enum types. The set mixes the product's own enums (matching, grouping, variable
 * types, scaling, orientation, file groups, access rights, actions, log priority, supported file
 * types) with platform and library enums: printer duplex, day of week, Zlib compression level and
 * Aspose PDF compliance. customFunction builds the root and calls getEnumAndValues once per type.
 * bHTML, args and the task handler are never read, so the output is identical in both modes.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Agnostic.Variables;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.IPOs;
    using MireTra.Native.IPOs.Outputs.Printing;
    using MireTra.Native.Net.Functions.Base;
    using MireTra.Native.Utility;
    using System;
    using System.Drawing.Printing;
    using System.Xml.Linq;

    public class FAHTTPFunc_getAllEnums : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getAllEnums()
            : base(LANG.http_func_possible_enums)
        {
        }
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();

            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_possible_enums);
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), name));

            // The order of these calls sets the order of the enum elements in the output, and each
            // added line here adds one more enum element.
            parent.Add(getEnumAndValues(typeof(FAMatchLogic)));
            parent.Add(getEnumAndValues(typeof(FAGroupLogic)));
            parent.Add(getEnumAndValues(typeof(FAVariableType)));
            parent.Add(getEnumAndValues(typeof(System.Drawing.Printing.Duplex)));
            parent.Add(getEnumAndValues(typeof(DayOfWeek)));
            parent.Add(getEnumAndValues(typeof(FAScaling)));
            parent.Add(getEnumAndValues(typeof(FAOrientation)));
            parent.Add(getEnumAndValues(typeof(MireTra.Agnostic.File.FAFileFunctions.FAFileTypeGroup)));
            parent.Add(getEnumAndValues(typeof(FAFileAccessRights)));
            parent.Add(getEnumAndValues(typeof(FAAction)));
            parent.Add(getEnumAndValues(typeof(MireTra.Agnostic.Logging.LogPriority)));
            parent.Add(getEnumAndValues(typeof(eFileTypesSupported)));
            parent.Add(getEnumAndValues(typeof(Ionic.Zlib.CompressionLevel)));
            parent.Add(getEnumAndValues(typeof(Aspose.Words.Saving.PdfCompliance)));

            retVal.Add(parent);
            return retVal;
        }//customFunction

        /// <summary>
        /// Turns one enum Type into an enum element whose name attribute is the type's Name, with
        /// one value child per name that getAllEnumNames returns. If that list is empty, the
        /// element carries only the attribute.
        /// </summary>
        private XElement getEnumAndValues(Type e)
        {
            // The NoSpace variants keep the localized nouns usable as XML names, which cannot
            // contain spaces.
            XElement parent = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_enum));
            // Type.Name omits the namespace and any declaring type, so the nested FAFileTypeGroup
            // appears by its short name, and two enums that share a short name would get the same
            // attribute.
            parent.Add(new XAttribute(Languages.getTextLowerNoSpace(LANG.func_noun_name), e.Name));
            string[] names = MireTra.Agnostic.FATypeConversionFunctions.getAllEnumNames(e);

            foreach (string name in names)
            {
                parent.Add(new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_value), name));
            }
            return parent;
        }//getEnumAndValues
        #endregion //fahttp overrides
    }
}
