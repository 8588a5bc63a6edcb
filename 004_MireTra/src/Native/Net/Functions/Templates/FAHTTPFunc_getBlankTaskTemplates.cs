/*
 * Produces a numbered series of task templates through the task handler. A base name, a count and
 * an optional flag yield tasks named base_001, base_002 and so on, each exported to XML under a
 * tasks element. With fewer than two arguments, a single default blank task is exported instead.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Native;
using MireTra.Native.Branding;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;
using MireTra.Native.Tasks;

namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_getBlankTaskTemplates : FAHTTP_Conditional_Cached_Function
    {
        public FAHTTPFunc_getBlankTaskTemplates() 
        : base( LANG.http_func_get_multi_blank_task_templates, 60 ){

            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }

        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            return getBlankTaskTemplates( ref t, (string[])args[0] );
        }

        private XDocument getBlankTaskTemplates( ref FATaskHandler_Flavour_Interface ti, params string[] args )
        {

            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower( LANG.http_noun_result ) );
            String sName = Languages.getText( LANG.http_func_get_multi_blank_task_templates );

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );

            XElement xmlTasks = new XElement( Languages.getTextLower( LANG.func_noun_tasks ) );
            
            // args[0] is the base name, args[1] the count and args[2] an optional flag passed on
            // as bIsCurrent. int.Parse and bool.Parse throw on text they cannot read, such as a
            // non-numeric count.
            if ( args != null && args.Length > 1 )
            {
                int nCount = int.Parse( args[1] );
                bool bIsCurrent = false;
                if ( args.Length > 2 )
                {
                    bIsCurrent = bool.Parse( args[2] );
                }

                // The suffix width is one more than the number of characters typed for the count.
                // For example, "12" gives width 3, so suffixes run "001" to "012". A count of 0 or
                // below runs no iterations and leaves the tasks element empty.
                int nCountLength = args[1].Length+1;

                for( int i = 1; i <= nCount; i++ )
                {
                    String sSuffix = i.ToString( "D" + nCountLength );
                    // The handler receives the full name, the bare suffix and the flag; each
                    // export is taken before cleanUp.
                    FATask tTemp = ti.getTaskTemplateWithSuffix( args[0]+"_"+sSuffix, sSuffix, bIsCurrent );
                    xmlTasks.Add( tTemp.exportToXML() );
                    tTemp.cleanUp();
                }
                
            }
            else
            {
                // This fallback task is exported without a cleanUp call, unlike those in the loop.
                xmlTasks.Add( new FATask( Languages.getText( LANG.func_noun_blank_task ) ).exportToXML() );
            }

            xmlRoot.Add( xmlTasks );
            xml.Add( xmlRoot );
            return xml;
        }
    }
}
