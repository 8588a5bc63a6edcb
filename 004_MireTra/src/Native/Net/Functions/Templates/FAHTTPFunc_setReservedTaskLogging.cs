/*
 * Sets the logging level of the task handler's reserved task from a level name in the request, and
 * replies with a report of the outcome. The name is converted to a LogPriority through
 * FATypeConversionFunctions; with no name given, ERROR is used. The report and root are added in a
 * finally block, so they reach the reply on every path through the try.
 */
using System;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Printing;
using MireTra.Agnostic.Proc;
using MireTra.Native;
using MireTra.Native.Branding;
using MireTra.Native.Net;
using MireTra.Native.Net.Functions;
using MireTra.Native.Net.Functions.Base;
using MireTra.Native.Net.Functions.Templates;
using MireTra.Native.Tasks;


namespace MireTra.Native.Net.Functions.Templates
{
    public class FAHTTPFunc_setReservedTaskLogging : FAHTTP_CriticalFunction
    {
        public FAHTTPFunc_setReservedTaskLogging() : 
            base( LANG.http_func_logging_task_reserved )
        {
            setRequiresInArgs(true);
            setRequiresTaskHandler(true);
        }
        protected override XDocument customFunction( bool bHTML, ref FATaskHandler_Flavour_Interface t, params object[] args )
        {
            // Test stack
            FAStackLogger.testStack();

            XDocument xml = new XDocument();
            XElement xmlRoot = new XElement( bHTML ? "body" : Languages.getTextLower(LANG.http_noun_result) );
            String sName = getFriendlyName();

            xmlRoot.Add( new XAttribute( Languages.getText( LANG.http_noun_name ), sName ) );

            // Any pending FARemoteService error is added ahead of the report, as the message
            // element built by FAHTTPFunc_getDetailedTaskStatus.
            if ( FARemoteService.getError() != "" )
            {
                xmlRoot.Add( FAHTTPFunc_getDetailedTaskStatus.getErrorMessage() );
            }

            String sTemp = "";
            try
            {
                String sNewLogLevel = "";
                // args[0] must be an object array. A failed cast here, or a non-string first
                // element, lands in the outer catch and reports the generic not-set message
                // without a level.
                args = (Object[])args[0];
                if ( args.Length > 0 )
                {
                    sNewLogLevel = (String)args[0];
                }
                else
                {
                    // An empty inner array, as in { new object[0] }, falls back to the ERROR level
                    // name.
                    sNewLogLevel = FATypeConversionFunctions.enumValueNameToString( LogPriority.ERROR );
                }

                // Conversion or setter failures are caught here instead, so the report names the
                // requested level and ends with the exception message.
                try
                {
                    t.setReservedTaskLogging( (LogPriority)FATypeConversionFunctions.stringValueToEnum( sNewLogLevel, typeof(LogPriority) ) );
                    sTemp = Languages.getTextFormatted( LANG.http_msg_logging_set, 
                        new String[] { sNewLogLevel } );
                }
                catch ( Exception e )
                {
                    sTemp = Languages.getTextFormatted( LANG.http_msg_logging_not_set_1p, 
                        new String[] { sNewLogLevel } );
                    sTemp += " " + e.Message;
                }

            }
            catch
            {
                sTemp = Languages.getTextFormatted( LANG.http_msg_logging_not_set, 
                    new String[] { } );
            }
            finally
            {
                // Runs after success or either catch, so the returned document carries the name
                // attribute and exactly one report element.
                xmlRoot.Add( new XElement( Languages.getTextLower(LANG.func_noun_report), sTemp ) );

                xml.Add( xmlRoot );
            }

            return xml;
        }
    }
}
