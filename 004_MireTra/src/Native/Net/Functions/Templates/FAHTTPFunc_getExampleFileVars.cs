/*
 * Produces sample variable sets. It builds an in-memory batch holding one example file and a
 * bad-file record made from that same file, then exports the variables of each. The three exports
 * sit under a result root as file, bad and batch elements. No input arguments are read, and bHTML
 * does not change the output.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.Net.Functions.Base;
    using System.Xml.Linq;

    public class FAHTTPFunc_getExampleFileVars : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getExampleFileVars()
            : base(LANG.http_func_get_example_file_vars)
        {
            setRequiresInArgs(false);
        }//cons
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));

            // These objects exist only to produce example output; their name, path and failure
            // texts are fixed placeholder values.
            FABatchFile batch = new FABatchFile("Example Batch");

            FAFile file = new FAFile("c:\\ExampleOriginFolder\\ExampleFile.pdf");
            batch.addFile(file);

            FABadFile bad = new FABadFile(file, "Reason for failure here", "development stack trace here", false);
            // Both entries are added before any export runs, so the batch's variables are taken
            // while it holds the file and the bad file.
            batch.addFile(bad);

            // Each export is wrapped in its own lowercased noun element so a reader can tell which
            // object the variables belong to.
            parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_file), file.exportVariables()));
            parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_bad), bad.exportVariables()));
            parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_batch), batch.exportVariables()));

            retVal.Add(parent);
            return retVal;
        }//customFunction

        #endregion //fahttp overrides
    }
}
