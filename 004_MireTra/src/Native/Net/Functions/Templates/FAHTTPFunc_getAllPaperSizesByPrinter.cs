/*
 * Lists, for each printer name passed in, every paper size name that FAPrintFunctions reports for
 * that printer. It derives from FAHTTP_Conditional_Cached_Function and passes 10 as the second
 * constructor argument. So a call may be answered from the stored document instead of querying the
 * printers again.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Printing;
using MireTra.Native;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getAllPaperSizesByPrinter : FAHTTP_Conditional_Cached_Function
    {
        public FAHTTPFunc_getAllPaperSizesByPrinter() : 
            base( LANG.http_func_get_paper_sizes_by_printer, 10 )
        {
            setRequiresInArgs( true );
        }
        protected override XDocument customFunction( bool bHTML, ref Branding.FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            // args[0] must be a string array of printer names; any other type makes the cast
            // throw.
            String[] printers = (String[])args[0];
            // Communicate with a printer and see what paper sizes it supports and deliver that specific
            // list of what the printer reports that it supports

            // Create output XML document
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower(LANG.http_noun_result) );
            String sName = getFriendlyName();

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );


            // Result shape: a result root with a name attribute, then one printer element per name
            // holding one size element per reported paper size. For example, {"P1"} reporting
            // {"A4","Letter"} gives one printer element with two size children.
            foreach ( String n in printers )
            {
                // All printer paper sizes
                XElement eRoot = new XElement(Languages.getTextLower(LANG.func_noun_printer), 
                    new XAttribute(Languages.getTextLower(LANG.func_noun_name), n));
                // Printers are queried one call each, in argument order, every time customFunction
                // actually runs.
                String[] sPaperSizes = FAPrintFunctions.getAllPaperSizeNames(n);
                foreach ( String sPaperSize in sPaperSizes )
                {
                    eRoot.Add(new XElement(Languages.getTextLower(LANG.func_noun_size), sPaperSize ) );
                }
                xmlRoot.Add(eRoot);
            }

            // Return xml
            xml.Add( xmlRoot );
            return xml;
        }
    }
}
