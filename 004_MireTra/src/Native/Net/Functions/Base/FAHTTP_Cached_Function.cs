/*
 * Rebuilds the cached document through the subclass's customFunction only when canRun allows.
 * Otherwise it hands back the document stored by the last setDocument call, so callers within the
 * refresh window get the previous result unchanged.
 */
using MireTra.Native.Branding;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Base
{
    public abstract class FAHTTP_Cached_Function : FAHTTP_Function
    {
        protected abstract XDocument customFunction(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args);

        public FAHTTP_Cached_Function(string sName, int iSecondsRefresh)
            : base(sName, FAFunctionType.Cached, iSecondsRefresh)
        {
        }

        public override XDocument execute(bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args)
        {
            if (canRun())
            {
                setDocument(customFunction(bHTML, ref t, args));
            }

            return getDocument();
        }
    }
}
