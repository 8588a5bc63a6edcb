/*
 * Deletes the tasks named in the request from the task handler. It replies with one task element
 * per name, saying whether that task was deleted. Input arguments and a task handler are required.
 * args[0] carries the names as an object array.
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
    public class FAHTTPFunc_deleteConfig : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_deleteConfig() : 
            base(LANG.http_func_config_delete)
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower(LANG.http_noun_result) );

            args = (Object[])args[0];
            // Each element of the inner array is cast to String as the loop runs, so a non-string
            // element throws InvalidCastException part way through, after earlier names were
            // already handled.
            foreach( String foo in args )
            {
                       
                // A non-null return from deleteTaskByName counts as deleted and null as not
                // deleted. Both branches build the same element shape and differ only in the verb
                // text.
                if ( t.deleteTaskByName( foo, true ) != null )
                { 
                    xmlRoot.Add( new XElement( Languages.getText(LANG.func_noun_task), 
                        new XAttribute( Languages.getTextLowerNoSpace( LANG.func_noun_task_name ), foo ),
                        Languages.getText(LANG.func_verb_deleted) )
                    );
                }
                else
                {
                    xmlRoot.Add( new XElement( Languages.getText(LANG.func_noun_task),
                        new XAttribute( Languages.getTextLowerNoSpace( LANG.func_noun_task_name ), foo ),
                        Languages.getText(LANG.func_verb_deleted_not) )
                    );
                }
            }

            xml.Add( xmlRoot );
            return xml;
        }
    }
}
