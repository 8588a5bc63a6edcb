/*
 * Writes messages to the Windows event log under a source named after the application. The name
 * and the EventLog object are static, so all instances share them: each constructor overwrites the
 * name, and the first write builds the log object with the name current at that moment.
 */
using System.Diagnostics;

using MireTra.Agnostic.Env;
using MireTra.Agnostic.File;

using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Error;

namespace MireTra.Agnostic
{
    public class FAEventLogger
    {
        private static string sAppName = "";
        private static EventLog log = null;

        public FAEventLogger(string appName)
        {
            sAppName = appName;
        }

        public void initEventLog()
        {
            if (null == log)
            {
                // Registers the source on first use, so "MyApp" gets the log "MyApp_Log". Creating
                // a source usually needs administrative rights. Once log is set, later calls do
                // nothing.
                if (!EventLog.SourceExists(sAppName))
                    EventLog.CreateEventSource(sAppName, sAppName + "_Log");

                log = new EventLog();
                log.Source = sAppName;
                log.Log = "";
            }
        }

        private void writeEntry(string sLogMessage, EventLogEntryType evt)
        {
            // Initialising here lets callers log without calling initEventLog first.
            if (null == log)
                initEventLog();

            if (null != log)
            {
                log.WriteEntry(sLogMessage, evt);
            }
        }

        public void information(string sLogMessage)
        {
            writeEntry(sLogMessage, EventLogEntryType.Information);
        }

        public void warning(string sLogMessage)
        {
            writeEntry(sLogMessage, EventLogEntryType.Warning);
        }

        public void error(string sLogMessage)
        {
            writeEntry(sLogMessage, EventLogEntryType.Error);
        }
    }
}
