using System;
using System.Net;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// The web proxy that outgoing requests (the licence server) go through, kept in the service's settings.
    /// An empty address means no proxy.
    /// </summary>
    public static class FAProxy
    {
        private static string sAddress = "";

        public static void setAddress(string s) { sAddress = s ?? ""; }
        public static string getAddress() { return sAddress; }

        public static WebProxy getProxy()
        {
            if (sAddress == "") return null;
            return new WebProxy(sAddress, true);
        }

        public static XElement exportFromXML()
        {
            return new XElement(Languages.getTextLower(LANG.func_noun_proxy), sAddress);
        }

        public static void importFromXML(XElement x)
        {
            setAddress(x.Value.Trim());
        }
    }
}
