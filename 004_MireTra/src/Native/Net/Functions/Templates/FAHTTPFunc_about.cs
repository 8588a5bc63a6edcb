namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.Branding;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.Net.Functions.Base;
    using System;
    using System.Xml.Linq;

    public class FAHTTPFunc_about : FAHTTP_Conditional_Function
    {
        #region Constructors (1)
        public FAHTTPFunc_about()
            : base(LANG.http_func_about)
        {
            // The function is flagged as taking input arguments, but customFunction never reads
            // args.
            setRequiresInArgs(true);
        }
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();

            // Only the root's name depends on the output mode: the literal "body" for HTML, or the
            // localized result noun in lowercase.
            XElement parent = new XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            string name = MireTra_Flavour_Detail.getDisplayName();
            parent.Add(new XAttribute(Languages.getTextLower(LANG.http_noun_name), name));
            if (bHTML)
            {
                parent.Add(new XElement("h2", name));
                parent.Add(new XElement("p", string.Format("Version {0}", MireTra_Flavour_Detail.getVersionNumber())));
                // The year comes from DateTime.Now when the request is served, so the line follows
                // the server's clock.
                parent.Add(new XElement("p", string.Format("Copyright Brimelor Ltd {0}", DateTime.Now.Year.ToString())));
                parent.Add(new XElement("p", string.Format("Powered by {0}, v{1}", Languages.getText(LANG.gen_framework_name), FAFileFunctions.getWholeVersionNumber())));
            }
            else
            {
                // Child element names use getText rather than getTextLower, so their case follows
                // the language table, unlike the root and the attribute.
                parent.Add(new XElement(Languages.getText(LANG.http_noun_name), name));
                parent.Add(new XElement(Languages.getText(LANG.http_noun_version), MireTra_Flavour_Detail.getVersionNumber()));
                parent.Add(new XElement(Languages.getText(LANG.http_noun_copyright), string.Format("Copyright Brimelor Ltd {0}", DateTime.Now.Year)));
                // The framework element holds the framework name as text, followed by a nested
                // version element with the whole version number.
                parent.Add(new XElement(Languages.getText(LANG.http_noun_framework), Languages.getText(LANG.gen_framework_name), new XElement(Languages.getText(LANG.http_noun_version), FAFileFunctions.getWholeVersionNumber())));
            }
            retVal.Add(parent);
            return retVal;
        }//customFunction
        #endregion //fahttp overrides
    }
}
