/*
 * Returns XML exports of new, empty tasks built from the names passed in, wrapped in a tasks
 * element under the result root. With no names, one task with the localized blank-task name is
 * exported. No task handler is required, because the tasks are constructed directly.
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
    public class FAHTTPFunc_getBlankTaskTemplate : FAHTTP_Conditional_Cached_Function
    {
        /// <summary>
        /// 60 goes to the FAHTTP_Conditional_Cached_Function constructor together with the
        /// function's name.
        /// </summary>
        public FAHTTPFunc_getBlankTaskTemplate()
        : base( LANG.http_func_get_blank_task_template, 60 ){

            setRequiresInArgs(true);
            setRequiresTaskHandler(false);
        }

        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args )
        {
            // args[0] must be a string array; the names inside it become the task names.
            return getBlankTaskTemplate( (string[])args[0] );
        }

        private XDocument getBlankTaskTemplate( params string[] args )
        {

            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower( LANG.http_noun_result ) );
            String sName = Languages.getText( LANG.http_func_get_blank_task );

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );

            XElement xmlTasks = new XElement( Languages.getTextLower( LANG.func_noun_tasks ) );
            
            // Null or empty input falls back to one default name, so the reply always holds at
            // least one task.
            if ( args == null || args.Length == 0 )
            {
                args = new string[] { Languages.getText( LANG.func_noun_blank_task ) };
            }
            
            foreach ( String sArg in args )
            {
                // Each task is exported to XML before cleanUp is called on it, so the captured
                // element reflects the task as freshly built.
                FATask tTemp = new FATask( sArg );
                xmlTasks.Add( tTemp.exportToXML() );
                tTemp.cleanUp();
            }

            xmlRoot.Add( xmlTasks );
            xml.Add( xmlRoot );
            return xml;
        }
    }
}
