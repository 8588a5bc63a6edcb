/*
 * Lists the IPO types and texts that FAIPOExporter reports. Output is either an XHTML body with
 * one paragraph per entry, or XML elements carrying a type attribute. The conditional base
 * rebuilds whenever the HTML flag changes between calls, so switching output form never returns
 * the other form's cached document.
 */
using System;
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
    public class FAHTTPFunc_getIPONames : FAHTTP_Conditional_Function
    {
        public FAHTTPFunc_getIPONames() : 
            base(LANG.http_func_get_IPONames)
        {}
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            return getIPONames( bHTML );
        }


        private XDocument getIPONames( bool bXHTMLOutput )
        {
            XDocument xml = new XDocument();
            // The root name depends on the flag: "body" for XHTML, otherwise the localized result
            // noun.
            XElement xmlRoot = new XElement( bXHTMLOutput ? "body" : Languages.getTextLower( LANG.http_noun_result ) );
            String sName = Languages.getText( LANG.http_func_get_IPONames );

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );


            var oTuples = FAIPOExporter.getIPONames();
            foreach( Tuple<String, String> tup in oTuples )
            {
                if ( bXHTMLOutput )
                {
                    // Item1 and Item2 are joined with " - ", so ("T","Text") gives the paragraph
                    // "T - Text".
                    xmlRoot.Add( new XElement( "p", tup.Item1 + " - " + tup.Item2 ) );
                }
                else
                {
                    // XML form: Item1 goes into the type attribute and Item2 becomes the element
                    // text.
                    xmlRoot.Add( new XElement( Languages.getTextLower( LANG.http_noun_func ),
                        new XAttribute( Languages.getTextLower( LANG.func_noun_type ), tup.Item1 ),
                        tup.Item2 ) );
                }
            }


            xml.Add( xmlRoot );

            return xml;
        }


    }
}
