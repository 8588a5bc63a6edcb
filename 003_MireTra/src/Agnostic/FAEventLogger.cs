using System;
using System.Diagnostics;

namespace MireTra.Agnostic
{
    /// <summary>
    /// The class that will wrap the event logger for writing events to
    /// the system Event Log
    /// </summary>
    public class FAEventLogger
    {

        public FAEventLogger(String appName)
        {
            // sAppName is static. A new instance with another name changes the source for all
            // instances, but an EventLog already created keeps its old source.
            FAEventLogger.sAppName = appName;
        }

        /// <summary>
        /// Tries to initiate the event log.
        /// 
        /// We're 64-bit whereas Event Logs are 32-bit and Stupid Microsoft has the entire thing so badly sorted out
        /// that libraries have no standard approach so what we're saying is that we want to avoid the registry as much as possible
        /// so check if the event source is there by using their EventSource method which either tells us that it is or isn't there.
        /// If it isn't "there" then create it, otherwise accept that is it there.
        /// </summary>
        public void initEventLog()
        {
            // Created once per process, because log is static.
            if (log == null)
	        {
                // create and register the event source if it doesn't already exist
                if (!System.Diagnostics.EventLog.SourceExists(FAEventLogger.sAppName))
                {
                    // Creating an event source needs administrator rights, and SourceExists can
                    // throw a SecurityException without them when it must search logs it can't
                    // read. A new source is registered under sAppName + "_Log".
                    System.Diagnostics.EventLog.CreateEventSource(FAEventLogger.sAppName, FAEventLogger.sAppName + "_Log");
                }

                // log storage
                log = new EventLog();

                // register our appname as the event source
                log.Source = FAEventLogger.sAppName;

                // this is always just Application which is default so we don't need to specify
                log.Log = "";
            }
        }

		/// <summary>
		/// base method to write one of the three types of event and abstract it 
		/// away from the two wrapper methods that are externally available
		/// </summary>
		/// <param name="sLogMessage"></param>
		/// <param name="evt"></param>
		private void writeEntry(String sLogMessage, EventLogEntryType evt)
		{
			if (log != null)
			{
				log.WriteEntry(sLogMessage, evt);
			}
			else
			{
                // The log is created lazily on the first write, so the first entry is where
                // missing rights show up.
                initEventLog();
                log.WriteEntry(sLogMessage, evt);
			}
		}


        /// <summary>
        /// do an information level message
        /// </summary>
        /// <param name="sLogMessage"></param>
		public void information(string sLogMessage)
		{
			this.writeEntry(sLogMessage, EventLogEntryType.Information);
		}

        /// <summary>
        /// do a warning level message
        /// </summary>
        /// <param name="sLogMessage"></param>
		public void warning(string sLogMessage)
		{
			this.writeEntry(sLogMessage, EventLogEntryType.Warning);
		}

        /// <summary>
        /// do an error level message
        /// </summary>
        /// <param name="sLogMessage"></param>
        public void error(string sLogMessage)
		{
			this.writeEntry(sLogMessage, EventLogEntryType.Error);
		}

        #region Private and Static Members

        /// <summary>
        /// Last registered app on the system
        /// </summary>
        private static String sAppName = "";

        private static System.Diagnostics.EventLog log = null;

        #endregion

    }
}
