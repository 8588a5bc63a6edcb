/*
 * Echoes back the first request argument. It builds a root with a lowercased name attribute set to
 * the localized handshake text. In HTML mode it adds an h2 heading and a paragraph holding the
 * value; otherwise it adds a single lowercased name element holding it.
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

    public class FAHTTPFunc_handshake : FAHTTP_Conditional_Function
    {
        #region Constructors (1)
        public FAHTTPFunc_handshake()
            : base(LANG.http_func_handshake)
        {
            setRequiresInArgs(true);
        }//cons
        #endregion //constructors

        #region Protected Methods (1)
        protected override XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            XDocument retVal = new XDocument();

            XElement parent = new XElement(bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));
            string name = Languages.getText(LANG.http_func_handshake);
            parent.Add(new XAttribute(Languages.getTextLower(LANG.http_noun_name), name));

            // args[0] must be the inner object array. If that array is empty, the following
            // args[0] read throws IndexOutOfRangeException.
            args = (object[])args[0];
            if (bHTML)
            {
                parent.Add(new XElement("h2", name));
                // The value is added as element content, so an argument "client1" yields a
                // paragraph whose text is client1.
                parent.Add(new XElement("p", args[0]));
            }
            else
            {
                // The same value is used in both modes; only the wrapping element differs.
                parent.Add(new XElement(Languages.getTextLower(LANG.func_noun_name), args[0]));
            }
            retVal.Add(parent);
            return retVal;
        }//customFunction

        #endregion //fahttp overrides
    }
}
