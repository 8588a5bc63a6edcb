/*
 * Base for functions of type Once: execute calls customFunction only while nothing is cached,
 * stores that result, and returns a copy of it on every later call whatever the arguments or HTML
 * flag.
 */
using MireTra.Native.Branding;
using System;
using System.Xml.Linq;

namespace MireTra.Native.Net.Functions.Base
{
    public abstract class FAHTTP_OnceFunction : FAHTTP_Function
    {
        // private

        // protected
        protected abstract XDocument customFunction(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args);

        // public
        public FAHTTP_OnceFunction(String sName) : base(sName, FAFunctionType.Once)
        {
            
        }

        public override XDocument execute(Boolean bHTML, ref FATaskHandler_Flavour_Interface t, params Object[] args)
        {
            if (canRun())
            {
                setDocument(customFunction(bHTML, ref t, args));
            }
            return getDocument();
        }        
    }
}
