/*
 * Serves the blank-task HTTP function. customFunction only unpacks the request arguments.
 * getBlankTask builds the result element, names it after the function, and adds the element that
 * FAIPOExporter.exportBlankTask produces from the first argument. No task handler is needed.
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

    public class FAHTTPFunc_getBlankTask : FAHTTP_OnceFunction
    {
        #region Constructors (1)
        public FAHTTPFunc_getBlankTask()
            : base(LANG.http_func_get_blank_task)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(false);
        }
        #endregion Constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            // The arguments arrive nested: args[0] is itself the array of request values. The next
            // line's cast succeeds only if that inner array really is a string[], and otherwise
            // throws InvalidCastException.
            args = (object[])args[0];
            return getBlankTask((string[])args);
        }
        #endregion //protected methods

        #region Private Methods (1) 
        private XDocument getBlankTask(params string[] args)
        {
            XDocument retVal = new XDocument();
            XElement parent = new XElement(Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_get_blank_task);
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), name));
            // A null or empty argument array passes an empty string instead of indexing. Any
            // arguments after the first are ignored.
            parent.Add(FAIPOExporter.exportBlankTask((args != null && args.Length > 0) ? args[0] : ""));
            retVal.Add(parent);
            return retVal;
        }//getBlankTask
        #endregion //fahttp overrides
    }
}
