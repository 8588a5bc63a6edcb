/*
 * Reports the task handler's task template name as a single element, cached for 60 seconds and
 * rebuilt sooner when the HTML flag or arguments change; the arguments themselves play no part in
 * building the document.
 */
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Security;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using System;
using System.Xml;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getTaskTemplateName : FAHTTP_Conditional_Cached_Function
    {       
        public FAHTTPFunc_getTaskTemplateName() : base(LANG.http_func_get_blank_task_template_name, 60)
        {
            setRequiresTaskHandler(true);
            setRequiresInArgs(true);
        }

        protected override XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            return getTaskType(bHTML, ref t);
        }

        private XDocument getTaskType(Boolean bXHTMLOutput, ref FATaskHandler_Flavour_Interface t)
        {
            System.Xml.Linq.XDocument output = new System.Xml.Linq.XDocument();
            // XHTML output uses body as root, while XML output uses the result noun as given; the
            // task element below gets the lowercased task noun as its name.
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(bXHTMLOutput ? "body" : Languages.getText(LANG.http_noun_result));
            result.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));
            result.Add(new System.Xml.Linq.XElement(Languages.getTextLower(LANG.func_noun_task), t.getTaskTemplateName()));
            output.Add(result);          
            return output;
        }
    }
}
