/*
 * Turns an XDocument whose root is body into an XHTML 1.0 Strict page. The body's first attribute
 * value becomes the page title, and a link to the function list is appended before the body is
 * wrapped in html with a head.
 */
using System.Xml.Linq;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Tasks;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Native.Variables;
using MireTra.Native.Branding;

namespace MireTra.Native.Net.Functions.Base {
    public static class FAHTTP_Utils {
        public static XDocument formatForXHTML(XDocument x) {
            // The body must carry at least one attribute; otherwise FirstAttribute is null and
            // reading Value throws.
            var s = x.Element("body").FirstAttribute.Value;
            x.Element("body").Add(new XElement(
                "p",
                createHyperLink("/"+LANG.http_func_list+"_xhtml", Languages.getText(LANG.http_noun_function_list))
            ));
            XDocument y = new XDocument();
            y.AddFirst(new XDocumentType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null));
            y.Add(new XElement(
                "html",
                new XElement(
                    "head",
                    new XElement("title", s)
                ),
                x.FirstNode
            ));
            return y;
        }

        /// <summary>
        /// Builds an a element whose content is text and whose href is url.
        /// </summary>
        public static XElement createHyperLink(string url, string text) {
            XElement xToReturn = new XElement("a", text);
            xToReturn.Add(new XAttribute("href", url));
            return xToReturn;
        }
    }
}
