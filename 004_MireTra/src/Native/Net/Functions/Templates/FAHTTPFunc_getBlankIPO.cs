/*
 * Builds blank IPO exports for the names passed in. First it pulls out the first argument that
 * FAIPOExporter does not accept as a valid IPO, and hands that value to every export as a second
 * argument. Caching follows FAHTTP_Conditional_Function, so the document is rebuilt when the
 * arguments or the HTML flag change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native;
using MireTra.Native.Branding;
using MireTra.Native.ImportExport;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getBlankIPO : FAHTTP_Conditional_Function
    {
        public FAHTTPFunc_getBlankIPO() : 
            base( LANG.http_func_get_blank_IPO )
        {
            setRequiresInArgs( true );
        }
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            return getBlankIPO( (String[])args[0] );
        }


        private XDocument getBlankIPO( params String[] args )
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower( LANG.http_noun_result ) );
            String sName = Languages.getText( LANG.http_func_get_blank_IPO );

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );

            String sPassed = "";
            // Working copy, so an argument can be removed while args itself is still being
            // iterated.
            List<String> lsArgs = new List<String>(args);
            foreach ( String n in args )
            {
                // Only the first invalid argument is taken out, because of the break. For example,
                // {"A","x","B"} with "x" invalid gives sPassed "x" and exports for "A" and "B". If
                // all are valid, sPassed keeps its initial value and every name is exported.
                if ( !FAIPOExporter.isValidIPO( n ) )
                {
                    lsArgs.Remove( n );
                    sPassed = n;
                    break;
                }
            }

            
            foreach( String n in lsArgs.ToArray() )
            {
                // Each exporter result is appended to the root in the order the names remain in
                // the list.
                xmlRoot.Add( FAIPOExporter.exportBlankIPO( n, sPassed ) );
            }


            xml.Add( xmlRoot );

            return xml;
        }


    }
}
