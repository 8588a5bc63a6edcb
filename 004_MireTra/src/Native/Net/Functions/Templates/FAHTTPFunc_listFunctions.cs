/*
 * Lists HTTP functions passed in by the caller rather than discovered here: args[0] must be a
 * FAHTTP_Function array. In HTML mode each function becomes a paragraph with a link to its manual
 * page. That link is followed by either a second manual link, when the function needs arguments,
 * or an "[Execute]" link that calls the function's xhtml form directly. In plain mode each
 * function becomes one func element holding its friendly name.
 */
namespace MireTra.Native.Net.Functions.Templates
{
    using MireTra.Agnostic;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Agnostic.Variables;
    using MireTra.Native.Branding;
    using MireTra.Native.Files;
    using MireTra.Native.Net.Functions.Base;
    using System.Xml.Linq;

    public class FAHTTPFunc_listFunctions : FAHTTP_Conditional_Function
    {
        #region Constructors (1)
        public FAHTTPFunc_listFunctions()
            : base(LANG.http_func_list)
        {
            setRequiresInArgs(true);
        }//cons
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();

            args = (object[])args[0];
            // The cast needs args[0] to be a FAHTTP_Function array, or an array of a derived type
            // through array covariance; anything else throws InvalidCastException.
            FAHTTP_Function[] fnc = ((FAHTTP_Function[])args);

            XElement parent = new XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            parent.Add(new XAttribute(Languages.getText(LANG.http_noun_name), getFriendlyName()));

            foreach (FAHTTP_Function fn in fnc)
            {
                string name = fn.getFriendlyName();
                // requiresInArgs decides which second link is shown, so a function flagged through
                // setRequiresInArgs(true) never gets an execute link.
                bool requiresArgs = fn.requiresInArgs();
                if (bHTML)
                {
                    // For a function whose getName is "about" and that needs no arguments, the
                    // execute link is "/about_xhtml"; the manual links append "_xhtml/" and the
                    // name to the manual function's prefix.
                    parent.Add(new XElement("p", FAHTTP_Utils.createHyperLink(LANG.http_func_man + "_xhtml/" + fn.getName(), name + ", "), (requiresArgs ? FAHTTP_Utils.createHyperLink(LANG.http_func_man + "_xhtml/" + fn.getName(), " (see man for use)") : FAHTTP_Utils.createHyperLink("/" + fn.getName() + "_xhtml", "[Execute]"))));
                }
                else
                {
                    parent.Add(new XElement(Languages.getText(LANG.http_noun_func), name));
                }
            }
            retVal.Add(parent);
            return retVal;
        }//customFunction

        #endregion //fahttp overrides
    }
}
