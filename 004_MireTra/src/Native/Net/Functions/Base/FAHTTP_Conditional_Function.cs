/*
 * Caches the XML document a subclass builds and returns it until a rebuild is needed. A rebuild
 * happens when canRun() allows it and the call's arguments differ from the cached ones, when
 * nothing is cached yet, or when the HTML flag differs from the previous call. Subclasses supply
 * customFunction. execute decides whether to call it and always returns the stored document.
 */
using System;
using System.Xml.Linq;
using MireTra.Native.Branding;
using MireTra.Native.Net.Functions;


namespace MireTra.Native.Net.Functions.Base
{
    public abstract class FAHTTP_Conditional_Function : FAHTTP_Function
    {
        /// <summary>
        /// Arguments the cached document was built from; argsDiffer compares them on the next call.
        /// </summary>
        private Object[] lastArgs;
        /// <summary>
        /// Output form of the previous call; it is updated on every call, whether or not a rebuild
        /// happened.
        /// </summary>
        private bool bLastHTML;

        protected abstract XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args );

        public FAHTTP_Conditional_Function( String sName ) 
        : base( sName, FAFunctionType.ConditionalCached )
        {}

        private bool htmlDiffers( bool bNew )
        {
            return !( bNew == bLastHTML );
        }

        public override XDocument execute( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args )
        {
            Object[] inArgs = new Object[0];
            // With two or more arguments, the first is taken as the inner argument array. For
            // example, { new string[]{"a"}, request } compares only {"a"}. Otherwise the whole
            // args array is compared.
            if ( args != null && args.Length > 1 )
            {
                inArgs = (Object[])args[0];
            }

            // && binds tighter than ||, so a missing cache or a changed HTML flag forces a rebuild
            // even when canRun() is false.
            if ( canRun() && FAHTTP_Conditional_Cached_Function.argsDiffer( inArgs.Length == 0 ? args : inArgs, lastArgs ) 
                || ( isCacheNull() || htmlDiffers( bHTML ) ) )
            {
                setDocument( customFunction( bHTML, ref t, args ) );
                // The last arguments are those the cached document was built for
                lastArgs = inArgs.Length == 0 ? args : inArgs;
            }

            bLastHTML = bHTML;
            return getDocument();
        }
    }
}
