/*
 * Answers with a small XML document whose root is named by the localized, lower-cased busy
 * adjective. The root holds one result element carrying this function's description.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_busy : FAHTTP_OnceFunction
    {
        public FAHTTPFunc_busy() 
        : base( LANG.http_func_busy ){}

        /// <summary>
        /// Builds a new document on each call; bHTML, the task handler and args are not read here.
        /// </summary>
        protected override XDocument customFunction( bool bHTML, ref Branding.FATaskHandler_Flavour_Interface t, params object[] args )
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower(LANG.func_adjective_busy) );
            String sName = getFriendlyName();

            xmlRoot.Add( new XElement( Languages.getText( LANG.http_noun_result ), getDescription() ) );
            
            xml.Add( xmlRoot );
            return xml;
        }
    }
}
