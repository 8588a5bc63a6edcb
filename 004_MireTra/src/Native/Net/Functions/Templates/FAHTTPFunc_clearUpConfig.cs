/*
 * Clears up the tasks named in the request through the task handler and reports, per name, whether
 * clean-up succeeded. The constructor declares that input arguments and a task handler are
 * required. customFunction expects args[0] to hold the task names as a string array.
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


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_clearUpConfig : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_clearUpConfig() : 
            base( LANG.http_func_config_clean )
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args ) 
        {
            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( Languages.getTextLower( LANG.http_noun_result ) );

           
            // args[0] must be a string array or this cast throws InvalidCastException; assigning
            // it back to args works because string[] converts to object[].
            args = (String[])args[0];
            foreach ( String sTaskName in args )
            {
                bool isClean = t.clearUpTaskByName( sTaskName );

                // One task element per name, in request order, with the name as an attribute and
                // the localized cleaned or not-cleaned verb as text; a repeated name gives one
                // element each time.
                xmlRoot.Add( new XElement( Languages.getText(LANG.func_noun_task),
                    new XAttribute( Languages.getTextLowerNoSpace( LANG.func_noun_task_name ), sTaskName ),
                    isClean ? Languages.getText(LANG.func_verb_cleaned) : Languages.getText(LANG.func_verb_cleaned_not) )
                );
            }

            xml.Add( xmlRoot );
            return xml;
        }
    }
}
