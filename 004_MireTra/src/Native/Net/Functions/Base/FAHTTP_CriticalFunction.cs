/*
 * Base for functions of type Critical: execute passes every call straight to the subclass's
 * customFunction and caches nothing, so each request does the work again.
 */
using System;
using MireTra.Native.Branding;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Base
{
    public abstract class FAHTTP_CriticalFunction : FAHTTP_Function
    {
        // private

        // protected
        protected abstract XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args);

        // public
        public FAHTTP_CriticalFunction(String sName) : base (sName, FAFunctionType.Critical)
        {
         
        }

        public override XDocument execute(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            // The handler is passed by ref, so a reassignment inside customFunction reaches the
            // caller.
            return customFunction(bHTML, ref t, args);           
        }
    }
}
