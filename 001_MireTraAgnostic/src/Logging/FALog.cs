/*
 * Writes log lines as XML elements appended to a plain .log file, and pairs that file with an .xml
 * shell. The shell's DTD declares an external entity pointing at the .log file, so parsing the
 * shell with DTD processing pulls every line in as children of its log element. initFALog is
 * reached from the constructors after the ID is set; it fixes the paths and creates the parent
 * folder and the shell before any line is written. Every write goes through addLogLine, which
 * filters by priority and sends lines below the minimum level to a .cache file when caching is on.
 * While another write or a read copy is under way, addLogLine queues lines in lDelayedLog, and the
 * next direct write drains that queue first. Daily archiving and the size limit are checked on
 * each direct write, and getLog reads through "_reading" copies of the files instead of the live
 * ones.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.ID;
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic.Logging
{
    /// <summary>
    /// Each instance's files share one stem: base C:\logs with type svc gives C:\logs\svc\ followed
    /// by the ID after FAFormatter.makeFileSystemSafe. The shell adds .xml to that stem, the lines
    /// file adds .log, and lines kept below the minimum level go to the stem plus .cache.
    /// </summary>
    public class FALog
    {
        /// <summary>
        /// Static, so one limit covers the cache files of every instance; cacheMaintenance deletes
        /// a cache file once it grows past this many bytes (10,000,000 by default).
        /// </summary>
        private static long lCachedLogSize = 10 * 1000 * 1000;
        private string sID;
        private string sTimeStampFormat = "G";
        private string sLogPath = "";
        private string sBasePath = "";
        /// <summary>
        /// Replaced by setType in initFALog; the language lookup only supplies a value until then.
        /// </summary>
        private string sFAType = Languages.getText(LANG.func_noun_file);
        private XmlWriterSettings xWriterSettings = new XmlWriterSettings();
        private string sReadingLinesPath ="";
        private string sReadingBasePath = "";
        /// <summary>
        /// bWritingToLog marks a write or shell creation in progress and bCopyingReadingLog a read
        /// copy; addLogLine queues new lines instead of writing while either is set.
        /// </summary>
        private bool bCopyingReadingLog = false;
        /// <summary>
        /// Compared with bCopyingReadingLog in deleteReadingLog, which deletes the reading copies
        /// only when the two differ.
        /// </summary>
        private bool bReadingReadingLog = false;
        private bool bWritingToLog = false;
        /// <summary>
        /// Counts consecutive failures to delete the reading copies; reset to 0 after a successful
        /// delete, and from the third failure on a different error text is logged.
        /// </summary>
        private int iDeleteRetries = 0;
        /// <summary>
        /// Last line written directly; addLogLine drops a TRIVIAL line whose message equals this
        /// one's, so a repeated trivial message is recorded once in a row.
        /// </summary>
        private FALogLine lLastLog = null;
        /// <summary>
        /// Lines waiting to be written; the queue also serves as the lock object for the
        /// check-and-claim of bWritingToLog in addLogLine.
        /// </summary>
        private Queue<FALogLine> lDelayedLog = new Queue<FALogLine>();
        /// <summary>
        /// Set around queue access; while set, removeAllDelayedLogLines hands back an empty array
        /// and leaves the queued lines for a later drain.
        /// </summary>
        private bool bDelayLock = false;
        private bool bLoggingEnabled = true;
        private bool bDailyLog = false;
        /// <summary>
        /// Day of month (UTC) of the last write, set by checkOldLog and dailyLogCleanup; only the
        /// day number is compared, not month or year.
        /// </summary>
        private int iLastDay = -1;
        private bool bCacheLog = true;
        /// <summary>
        /// When true, a daily rollover also deletes the cache file.
        /// </summary>
        private bool bCacheWipe = true;
        /// <summary>
        /// Exception from the previous failed write attempt; a second failure with the same message
        /// is rethrown by addLogLine instead of retried.
        /// </summary>
        private Exception bigEx = null;
        /// <summary>
        /// Lines whose priority compares below this are dropped when caching is off and go to the
        /// cache file when caching is on.
        /// </summary>
        private LogPriority lMinimumLoggingLevel = LogPriority.IMPORTANT;
        private string sServiceName = "MireTra";
        private bool bPerLogLineStack = true;
        /// <summary>
        /// -1 means no limit; maxSizeLogMaintenance checks the file only when the value is 0 or
        /// more.
        /// </summary>
        private long lMaxLogSize = -1;
        private bool bCacheLocked = false;

        public FALog(string id, string sBasePath, string sType)  
        { 
            // Prefixes the type unless the ID already carries it: ID "7" with type "svc" becomes
            // "svc_7", while "svc_7" stays as it is.
            setID((id.StartsWith(sType + "_")?id:sType+"_"+id));
            initFALog(sBasePath, sType); 
        }
        public FALog(string sBasePath, string sType) 
        { 
            // A new FAID gives the log an ID of its own under the given base path.
            setID(sType + "_" + new FAID().ToString());
            initFALog(sBasePath, sType); 
        }
        public FALog(XElement e, string sType = "") { importFromXML(e, sType); }
        /// <summary>
        /// Places the log in a special folder keyed by the service name and starts it disabled, so
        /// nothing is written until enable() or setLoggingEnabled(true) is called.
        /// </summary>
        public FALog(string sType)
        {
            setID(sType + "_" + new FAID().ToString());
            initFALog(
                FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName(),new string[] { Languages.getText(LANG.func_noun_example), sType }), sType);
            setLoggingEnabled(false);
            setServiceName(MireTra_Flavour_Detail.getServiceName());
        }



        /// <summary>
        /// Collects the ID, path and file type from the variable child elements, a later element
        /// overriding an earlier one with the same name, and initialises only when all three are
        /// non-empty. A non-empty sOverrideType replaces the type read from XML. When a value is
        /// missing, FAError_ParamCannotBeEmpty is thrown for the first missing one in the order ID,
        /// path, type.
        /// </summary>
        private void importFromXML(XElement e, string sOverrideType = "")
        {
            // An override type equal to the variable noun, in any case, returns at once and leaves
            // the ID and paths unset.
            if (sOverrideType != "" && sOverrideType.ToLower() == Languages.getTextLower(LANG.func_noun_variable)) return;
            string sID = "";
            string sPath = "";
            string sType = "";

            try
            {
                foreach (XElement x in e.Elements(Languages.getTextLower(LANG.func_noun_variable)))
                {
                    if (x != null)
                    {
                        FAVariable v = new FAVariable(x);
                        if (v.getName() == LANG.func_var_log_id) sID = v.getValue();
                        if (v.getName() == LANG.func_var_log_path) sPath = v.getValue();
                        if (v.getName() == LANG.func_var_file_type) sType = v.getValue();
                    }
                }
                if (sOverrideType != "") sType = sOverrideType;
                if (sID.Length > 0 && sPath.Length > 0 && sType.Length > 0)
                {
                    setID(sID);
                    initFALog(sPath, sType);
                }
                else
                {
                    if (sID.Length == 0) throw new FAError_ParamCannotBeEmpty(Languages.getTextLower(LANG.func_noun_id));
                    if (sPath.Length == 0) throw new FAError_ParamCannotBeEmpty(Languages.getTextLower(LANG.func_noun_path));
                    if (sType.Length == 0 && sOverrideType == "") throw new FAError_ParamCannotBeEmpty(Languages.getTextLower(LANG.func_noun_type));
                }
            }
            catch (Exception f) { throw f; }
        }
         /// <summary>
         /// The ID must already be set, because setLogPathBase appends it to the path. The folder
         /// is created before the shell so that the shell file can be written into it.
         /// </summary>
         private void initFALog(string sBasePath, string sType)
        {
            setType(sType);
            // The trailing backslash keeps the type a subfolder: "C:\logs" and type "svc" give
            // "C:\logs\svc\".
            if (!sBasePath.EndsWith(@"\")) sBasePath += @"\";
            setLogPathBase(sBasePath + sType + @"\");
            createBasePath(getLogBasePath());
            // Does nothing when the shell already exists; otherwise the new shell's entity points
            // at this instance's .log path.
            createFullyFormedXMLLogShell(getXmlShellLogPath(), getLogLinesPath());
            xWriterSettings.Indent = true;
            xWriterSettings.CloseOutput = true;
            xWriterSettings.NewLineChars = "\r\n";
            xWriterSettings.NewLineHandling = NewLineHandling.Replace;
            // Taking the day from the existing .log file's last write lets a restart on a later
            // day still trigger the daily archive.
            checkOldLog();
        }

        public LogPriority getMinimumLoggingLevel() { return lMinimumLoggingLevel; }
        /// <summary>
        /// A change is recorded at DEVELOPMENT priority, and that line passes through the new
        /// minimum like any other; setting the same level again logs nothing.
        /// </summary>
        public void setMinimumLoggingLevel(LogPriority p) { 
            if (lMinimumLoggingLevel != p) 
            {
                lMinimumLoggingLevel = p;
                development(
                    LANG.log_priority_changed_1p, 
                    FATypeConversionFunctions.enumValueNameToString(p)
                );
            }
        }
        public void enableStack() { bPerLogLineStack = true; }
        public void disableStack() { bPerLogLineStack = false; }
        public bool stackEnabled() { return bPerLogLineStack; }
        public long getMaxLogSize() { return lMaxLogSize; }
        public void setMaxLogSize(long s) { lMaxLogSize = s; }
        /// <summary>
        /// With a limit set, an existing .log larger than the limit is deleted outright, not
        /// archived. The note about it is queued rather than written, because addLogLine calls this
        /// while it holds the write flag; the note then lands in the new file during the same
        /// pass's drain.
        /// </summary>
        public void maxSizeLogMaintenance()
        {
            if (getMaxLogSize() > -1)
            {
                FileInfo fiLog = new FileInfo(getLogLinesPath());
                if (fiLog.Exists)
                {
                    FAStackLogger.testStack();
                    if (fiLog.Length > getMaxLogSize())
                    {
                        fiLog.Delete();
                        delayLogLine(new FALogLine(LogPriority.DEVELOPMENT, Languages.getTextFormatted(LANG.dev_log_mem_max_delete_1p, getMaxLogSize().ToString())));
                    }
                }
            }
        }

        public static long getCachedLogSizeLimit() { return lCachedLogSize; }
        public static void setCachedLogSizeLimit(long l) { lCachedLogSize = l; }
        public bool isDelayedLocked() { return bDelayLock; }
        public void lockDelayed() { bDelayLock = true; }
        public void unlockDelayed() { bDelayLock = false; }
        public void setDaily(bool b) { bDailyLog = b; }
        public bool getDaily() { return bDailyLog; }
        public void setType(string t) { sFAType = t; }
        public string getType() { return sFAType; }
        public bool isCachingLog() { return bCacheLog; }
        public void setCachingLog(bool c) { bCacheLog = c; }
        public void setCacheWipe(bool b) { bCacheWipe = b; }
        public void setLoggingEnabled(bool b) { bLoggingEnabled = b; }
        public bool isDisabled() { return !bLoggingEnabled; }
        public void disable() { bLoggingEnabled = false; }
        public void enable() { bLoggingEnabled = true; }
        /// <summary>
        /// Disabling first stops addLogLine from writing again while the .log, the shell and the
        /// cache file are deleted.
        /// </summary>
        public void disableAndCleanUp()  
        { 
            FAStackLogger.testStack();
            disable(); 
            FAFileFunctions.deleteFile(getLogLinesPath());
            FAFileFunctions.deleteFile(getXmlShellLogPath());
            deleteCache(false);
        }
        /// <summary>
        /// Creates the parent of sB; for a log this is the type folder, since sB ends in the ID
        /// stem rather than a folder. Each pass climbs to the highest missing folder whose own
        /// parent exists, creates it, and restarts from the target. With only A existing and target
        /// A\B\C, it creates A\B, then A\B\C, then stops.
        /// </summary>
        protected void createBasePath(string sB)
        {
            DirectoryInfo check = new DirectoryInfo(sB);
            string parent = check.Parent.FullName;
            check = new DirectoryInfo(parent);
            // Set so that concurrent addLogLine calls queue their lines while folders are created.
            bWritingToLog = true;
            while (!check.Exists)
            {
                if (!check.Parent.Exists) check = check.Parent;
                else
                {
                    check.Create();
                    check = new DirectoryInfo(parent);
                }
            }
            bWritingToLog = false;
        }
        /// <summary>
        /// Writes one line as an element named after the priority, carrying ID, timestamp (in the
        /// configured format) and importance attributes, with the message as text. A CRLF follows
        /// so each line sits on its own row of the .log. The file holds these fragments with no
        /// root, and the shell pulls them in through its entity.
        /// </summary>
        private XmlTextWriter buildTextWriterLine(XmlTextWriter tw, FALogLine ll)
        {
            tw.WriteStartElement(Enum.GetName(typeof(LogPriority), ll.getLogPriority()));
            tw.WriteAttributeString(Languages.getText(LANG.func_noun_id), getID());
            tw.WriteAttributeString(Languages.getText(LANG.func_noun_datetime_stamp), ll.getTimeStamp().ToString(getTimeStampFormat()));
            tw.WriteAttributeString(Languages.getText(LANG.func_noun_log_importance), ll.getLogPriority().ToString());
            tw.WriteString(ll.getMessage());
            tw.WriteEndElement();
            tw.WriteString("\r\n");
            return tw;
        }
        private void checkOldLog() {
            FileInfo check = new FileInfo(getLogLinesPath());
            if (check.Exists) iLastDay = check.LastWriteTimeUtc.Day;
            else iLastDay = DateTime.UtcNow.Day;
        }
        /// <summary>
        /// Runs only with daily logging on and once the UTC day number has changed. The .log is
        /// renamed by replacing ".log" in its path with "_arch_" plus the local short date, slashes
        /// turned into dashes, so svc_1.log becomes svc_1_arch_&lt;date&gt;.log. That name then
        /// goes through FAFileFunctions.getUniqueName, and the next write starts a fresh .log.
        /// </summary>
        private void dailyLogCleanup()
        {
            if (getDaily() && iLastDay != DateTime.UtcNow.Day)
            {
                FAStackLogger.testStack();
                // Updated before the move, so a failed move is reported once and not retried on
                // every write that day.
                iLastDay = DateTime.UtcNow.Day;
                FileInfo check = new FileInfo(getLogLinesPath());
                string sNewLog = "_arch_" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".log";
                sNewLog = getLogLinesPath().Replace(".log", sNewLog);
                sNewLog = FAFileFunctions.getUniqueName(sNewLog, "");
                if (check.Exists)
                {
                    try
                    {
                        check.Attributes = FileAttributes.Normal;
                        check.MoveTo(sNewLog);
                    }
                    catch (Exception ee)
                    {
                        // A failed move is queued as an error plus a DEVELOPMENT stack line
                        // instead of being thrown, so writing carries on into the existing .log.
                        delayLogLine(new FALogLine(LogPriority.ERROR, Languages.getTextFormatted(LANG.log_daily_failed_1p, ee.Message)));
                        delayLogLine(new FALogLine(LogPriority.DEVELOPMENT, Languages.getTextFormatted(LANG.dev_log_stack_1p, ee.StackTrace)));
                    }
                }
                if (bCacheWipe) deleteCache(false);
                // addLogLine is re-entered here while the write flag is held, so this line is
                // queued and written by the drain that follows.
                information(LANG.log_daily_cleanup);
            }
        }
        /// <summary>
        /// Snapshots and clears the queue under its lock. When the delay flag is already set, it
        /// returns an empty array and the lines stay queued for a later drain.
        /// </summary>
        private FALogLine[] removeAllDelayedLogLines()
        {
            if (!isDelayedLocked())
            {
                lockDelayed();
                FALogLine[] fa;
                lock (lDelayedLog) { fa = lDelayedLog.ToArray(); lDelayedLog.Clear(); }
                unlockDelayed();
                return fa;
            }
            return new FALogLine[] { };
        }
        /// <summary>
        /// Opens the file for appending on each call, which creates it if absent, and writes at
        /// most one line. A DirectoryNotFoundException while opening disables the log and returns
        /// quietly. One raised while writing disables the log and is rethrown, wrapped with the
        /// path. Any other exception propagates to addLogLine's retry loop.
        /// </summary>
        private void writeLogLine(string sLogPath, FALogLine ll)
        {
            StreamWriter sw = null;
            try
            {
                try
                {
                    sw = System.IO.File.AppendText(sLogPath);
                    XmlTextWriter tw = null;
                    try
                    {
                        try
                        {
                            sw.AutoFlush = true;
                            tw = new XmlTextWriter(sw);
                            tw.Indentation = 4;
                            if (stackEnabled()) FAStackLogger.testStack();
                            // A null line writes nothing, but the file has still been opened, and
                            // created if it was missing.
                            if (ll != null) tw = buildTextWriterLine(tw, ll);
                            sw.Flush();
                            tw.Close();
                        }
                        catch (DirectoryNotFoundException dir)
                        {
                            disable();
                            throw new Exception(dir.Message + " innner (" + sLogPath + ")", dir);
                        }
                        catch { throw; }
                    }
                    finally { if (tw != null) tw.Close(); }
                }
                catch (DirectoryNotFoundException)
                {
                    disable();
                }
                catch { throw; }
            }
            finally { if (sw != null) sw.Close(); }
        }
        /// <summary>
        /// Marks the line as delayed and queues it; if Enqueue throws, flushDelayed drains the
        /// queue through addLogLine and the enqueue is tried again.
        /// </summary>
        private void delayLogLine(FALogLine ll)
        {
            ll.setDelayed();
            lockDelayed();
            lock (lDelayedLog)
            {
                try { lDelayedLog.Enqueue(ll); }
                catch { flushDelayed(); lDelayedLog.Enqueue(ll); }
            }
            unlockDelayed();
        }

        /// <summary>
        /// Does nothing while the cache is marked locked; with bLogDeletion true, a DEVELOPMENT
        /// line records the deletion.
        /// </summary>
        public void deleteCache(bool bLogDeletion = false)
        {
            if (!isCacheLocked())
            {
                try
                {
                    lockCache();
                    FAStackLogger.testStack();
                    FAFileFunctions.deleteFile(getCachedLogPath());
                    if (bLogDeletion) development(LANG.log_cache_deleted);
                }
                finally { unlockCache(); }
            }
        }
        /// <summary>
        /// Called before each line when caching is on; deletes the cache file once it exceeds the
        /// static limit, e.g. past 10,000,000 bytes with the default.
        /// </summary>
        private void cacheMaintenance()
        {
            FileInfo check = new FileInfo(getCachedLogPath());
            if (check.Exists)
            {
                FAStackLogger.testStack();
                if (check.Length > getCachedLogSizeLimit()) deleteCache(false);
            }
        }
        private bool isCacheLocked() { return bCacheLocked; }
        private void lockCache() { bCacheLocked = false; }
        private void unlockCache() { bCacheLocked = false; }
        /// <summary>
        /// Filters the line, then either queues it or writes it along with everything already
        /// queued. A null line acts as a flush: it passes the duplicate and priority checks and
        /// just drains the queue. With caching on, no priority is dropped here; lines below the
        /// minimum are routed to the cache file instead.
        /// </summary>
        private void addLogLine(FALogLine ll)
        {
            if (isDisabled()) return;
            if (ll != null && lLastLog != null && ll.getLogPriority() == LogPriority.TRIVIAL && lLastLog.getMessage() == ll.getMessage()) return;
            if (isCachingLog()) cacheMaintenance();
            else
                if (ll != null && ll.getLogPriority() < lMinimumLoggingLevel)
                    return;

            bool bQueue;
            lock (lDelayedLog)
            {
                // Checking and claiming the write flag under one lock keeps two threads from both
                // taking the write path.
                bQueue = bWritingToLog || bCopyingReadingLog;
                if (!bQueue) bWritingToLog = true;
            }
            if (bQueue)
            {
                // A queued line waits for the next direct write or flush; a null flush request
                // adds nothing.
                if (ll != null) delayLogLine(ll);
            }
            else
            {
                // Rollover and size checks run before the drain, so queued lines land in the
                // current file.
                dailyLogCleanup();
                maxSizeLogMaintenance();
                int i = 3;
                bool bad = false;
                // i starts at 3 and is pre-decremented, so there are at most two attempts (i = 2,
                // then 1); "bad" becomes true on success and ends the loop.
                while (--i > 0 && !bad)
                {
                    try
                    {
                        FALogLine[] fa = removeAllDelayedLogLines();
                        if (fa.Length > 0)
                        {
                            foreach (FALogLine f in fa)
                            {
                                // Queued lines are routed by the same rule as the new line but are
                                // not dropped, even those below the minimum when caching is off.
                                if (isCachingLog() && f.getLogPriority() < lMinimumLoggingLevel) writeLogLine(getCachedLogPath(), f);
                                else writeLogLine(getLogLinesPath(), f);
                            }
                        }
                        if (ll != null && isCachingLog() && ll.getLogPriority() < lMinimumLoggingLevel) writeLogLine(getCachedLogPath(), ll);
                        else if (ll != null) writeLogLine(getLogLinesPath(), ll);
                        bad = true;
                    }
                    catch (Exception e)
                    {
                        // A second failure with the same message as the last one queues the line,
                        // clears bigEx and rethrows.
                        if (bigEx != null && e.Message == bigEx.Message) { if (ll != null) delayLogLine(ll); bigEx = null; throw e; }
                        // A first failure is remembered, and the loop pauses 50 ms before
                        // retrying.
                        bigEx = e; Thread.Sleep(50);
                    }
                    finally
                    {
                        // Runs after every attempt. A failed attempt queues the line; a success
                        // clears bigEx and records the line for the duplicate check. The write
                        // flag is released either way.
                        if (!bad) { if (ll != null) delayLogLine(ll); }
                        else { bigEx = null; if (ll != null) lLastLog = ll; }
                        bWritingToLog = false;
                    }
                }
            }
        }
        /// <summary>
        /// Writes a DOCTYPE declaring an external entity whose SYSTEM literal is the lines file
        /// path. Under it comes a root element named by getProgramLogTag, holding a created
        /// timestamp in local time and a log element that contains only a reference to that entity.
        /// An existing file is left untouched, so its created stamp and lines path stay as first
        /// written.
        /// </summary>
        private void createFullyFormedXMLLogShell(string sPath, string sLogFileName)  
        {
            if (System.IO.File.Exists(sPath)) return;
            bWritingToLog = true;                                                           // lock file writing
            string declaration = "\n"                                                       // build xml log document
                + "<!DOCTYPE logfile [\n"
                            + "<!ENTITY "
                            + MireTra.Agnostic.Lang.Languages.getText(MireTra.Agnostic.Lang.LANG.func_noun_logvar)
                            + "\n SYSTEM \"";
            // The path goes into the SYSTEM literal unescaped.
            declaration += sLogFileName;
            declaration += "\">\n]>";
            // Uses xWriterSettings as they stand at the moment of the call.
            XmlWriter writer = XmlWriter.Create(sPath, xWriterSettings);
            writer.WriteStartDocument();
            writer.WriteRaw(declaration);
            writer.WriteStartElement(getProgramLogTag());
                writer.WriteStartElement(MireTra.Agnostic.Lang.Languages.getText(MireTra.Agnostic.Lang.LANG.func_noun_created));
                    writer.WriteString(DateTime.Now.ToString(getTimeStampFormat()));
                writer.WriteEndElement();
                writer.WriteStartElement(MireTra.Agnostic.Lang.Languages.getText(MireTra.Agnostic.Lang.LANG.func_noun_log));
                    writer.WriteEntityRef(MireTra.Agnostic.Lang.Languages.getText(MireTra.Agnostic.Lang.LANG.func_noun_logvar));
                writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
            bWritingToLog = false;
        }
        public void setServiceName(string s) { sServiceName = s; }
        public string getServiceName() { return sServiceName; }
        /// <summary>
        /// Spaces become underscores so that the service name plus the log word forms a valid
        /// element name, for example "MireTra Log" becomes "MireTra_Log".
        /// </summary>
        public string getProgramLogTag() { return makeXMLSafe(getServiceName() + " " + Languages.getText(LANG.func_noun_log)); }
        private static string makeXMLSafe(string s)
        {
            return s.Replace(" ", "_");
        }
        /// <summary>
        /// Passes null args, which skips formatting.
        /// </summary>
        public void log(LogPriority lp, DateTime timestamp, string message) { log(lp, timestamp, message, null); }
        /// <summary>
        /// The message is first passed through Languages.getText, so callers pass LANG keys, as the
        /// level helpers do. string.Format fills {0}-style placeholders only when arguments are
        /// given; without them, a message with literal braces is left untouched.
        /// </summary>
        public void log(LogPriority lp, DateTime timestamp, string message, params string[] args)
        {
            message = Languages.getText(message);
            if (args != null && args.Length > 0) message = string.Format(message, args);
            addLogLine(new FALogLine(lp, timestamp, message));
        }
        /// <summary>
        /// Runs the write path with no new line, which only drains the queue; nothing is written
        /// while the log is disabled or another write holds the flag.
        /// </summary>
        private void flushDelayed() { addLogLine(null); }
        /// <summary>
        /// Lines are queued as given, skipping the duplicate and minimum-level checks, then
        /// flushed. On the drain they are routed between .log and cache but not dropped.
        /// </summary>
        public void appendLogLines(params FALogLine[] lines)
        {
            lockDelayed();
            foreach (FALogLine l in lines) 
                lock (lDelayedLog) lDelayedLog.Enqueue(l);
            unlockDelayed();
            flushDelayed();
        }
        public void trivial(string message) { log(LogPriority.TRIVIAL, DateTime.Now, message); }
        public void trivial(string message, params string[] args) { log(LogPriority.TRIVIAL, DateTime.Now, message, args); }
        public void information(string message) { log(LogPriority.INFORMATION, DateTime.Now, message); }
        public void information(string message, params string[] args) { log(LogPriority.INFORMATION, DateTime.Now, message, args); }
        public void important(string message) { log(LogPriority.IMPORTANT, DateTime.Now, message); }
        public void important(string message, params string[] args) { log(LogPriority.IMPORTANT, DateTime.Now, message, args); }
        public void warning(string message) { log(LogPriority.WARNING, DateTime.Now, message); }
        public void warning(string message, params string[] args) { log(LogPriority.WARNING, DateTime.Now, message, args); }
        public void error(string message) { log(LogPriority.ERROR, DateTime.Now, message); }
        public void error(string message, params string[] args) { log(LogPriority.ERROR, DateTime.Now, message, args); }
        /// <summary>
        /// Only a params overload exists; with no arguments, args is empty and formatting is
        /// skipped.
        /// </summary>
        public void development(string message, params string[] args) { log(LogPriority.DEVELOPMENT, DateTime.Now, message, args); }
        /// <summary>
        /// Rebuilds a line from its importance and timestamp attributes and its text. Any failure,
        /// such as a missing attribute or an unparseable value, yields null, which getLogLines
        /// skips.
        /// </summary>
        public static FALogLine importLineFromXML(XElement x)
        {
            FALogLine fa = null;
            try
            {
                if (x != null)
                {
                    XAttribute a = x.Attribute(Languages.getTextLower(LANG.func_noun_log_importance));
                    LogPriority lb = (LogPriority)FATypeConversionFunctions.stringValueToEnum(a.Value, typeof(LogPriority));
                    XAttribute c = x.Attribute(Languages.getTextLower(LANG.func_noun_datetime_stamp));
                    DateTime dd = DateTime.Parse(c.Value);
                    string s = x.Value;
                    fa = new FALogLine(lb, dd, s);
                }
            }
            catch { }
            return fa;
        }
        /// <summary>
        /// Parses every element of getLog's result; the cast holds because getLog adds only
        /// elements.
        /// </summary>
        public FALogLine[] getLogLines()
        {
            XElement l = getLog();
            Queue<FALogLine> ll = new Queue<FALogLine>();
            for (XNode n = l.FirstNode; n != null; n = n.NextNode)
            {
                FALogLine line = importLineFromXML((XElement)n);
                if (line != null) ll.Enqueue(line);
            }
            return ll.ToArray();
        }

        public string getID() { return sID; }
        public void setID(string id) { sID = id; }
        public string getTimeStampFormat() { return sTimeStampFormat; }
        public void setTimeStampFormat(string sFormat) { sTimeStampFormat = sFormat; }
        public string getXmlShellLogPath() { return sLogPath + @".xml"; }
        public string getLogLinesPath() { return sLogPath + @".log"; }
        public string getCachedLogPath() { return sLogPath + @".cache"; }
        public string getLogBasePath() { return sLogPath; }
        public void setLogPathBase(string sLog)
        {
            if (sLog.EndsWith(@"\")) sLog = sLog + FAFormatter.makeFileSystemSafe(getID());
            sLogPath = sLog;
        }
        public string getBasePath() { return sBasePath; }
        public void setBasePath(string p) { sBasePath = p; }

        /// <summary>
        /// Reads the lines through the reading copies. With priorities given, an XPath union of
        /// child names is built: priorities A and B give "./A ./B ", then "./A | ./B", and a
        /// priority listed twice still yields each element once. iLinesFromBottom keeps only the
        /// last N lines: 10 lines with N = 3 give the elements at indexes 7 to 9, while -1 or an N
        /// above the count returns all.
        /// </summary>
        public XElement getLog(int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            // Makes concurrent addLogLine calls queue while the copy is taken.
            bCopyingReadingLog = true;
            copyLogForReading();
            // DTD parsing and a resolver must be on, or the entity holding the lines is not expanded.
            XmlReader reader = XmlReader.Create(sReadingBasePath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Parse, XmlResolver = new XmlUrlResolver() });
            XDocument d = null;
            try
            {
                // If parsing fails, the reader is closed and the exception rethrown, leaving the
                // reading copies on disk.
                d = XDocument.Load(reader);
            }
            catch (Exception e)
            {
                reader.Close();
                throw e;
            }

            string sXpath = "";
            List<XElement> le = null;
            XElement xep = null;
            try { xep = d.Element(getProgramLogTag()) ?? d.Root; }
            catch { xep = d.Root; }  // some existing logs don't seem to have the name of the program being logged.
            xep = xep.Element(Languages.getText(LANG.func_noun_log));
            if (importance.Length > 0)
            {
                foreach (LogPriority p in importance)
                {
                    switch (p)
                    {
                        case LogPriority.TRIVIAL: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.TRIVIAL) + " "; break;
                        case LogPriority.WARNING: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.WARNING) + " "; break;
                        case LogPriority.INFORMATION: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.INFORMATION) + " "; break;
                        case LogPriority.IMPORTANT: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.IMPORTANT) + " "; break;
                        case LogPriority.ERROR: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.ERROR) + " "; break;
                        case LogPriority.DEVELOPMENT: sXpath += "./" + FATypeConversionFunctions.enumValueNameToString(LogPriority.DEVELOPMENT) + " "; break;
                    }
                }
                sXpath = sXpath.Trim().Replace(" ", " | ");
                le = new List<XElement>(xep.XPathSelectElements(sXpath));
            }
            else le = new List<XElement>(xep.Elements());
            int begin = 0, top = le.Count;
            if (iLinesFromBottom != -1 && iLinesFromBottom <= le.Count) begin = top - iLinesFromBottom;
            XElement lx = new XElement(Languages.getText(LANG.func_noun_log));
            for (; begin < top; begin++) lx.Add(le[begin]);
            // Closed before deleteReadingLog so the reading files are not held open.
            reader.Close();

            deleteReadingLog();
            bCopyingReadingLog = false;
            return lx;
        }

        #region reading log
        /// <summary>
        /// Waits, polling every 50 ms, until no write holds the flag. It then builds
        /// "&lt;stem&gt;_reading.xml" and "&lt;stem&gt;_reading.log" beside the originals and
        /// copies the lines into the second, or creates it empty when no .log exists yet. Last, it
        /// builds a shell for that copy.
        /// </summary>
        private void copyLogForReading()
        {
            while (bWritingToLog) Thread.Sleep(50);
            bCopyingReadingLog = true;
            sReadingBasePath = System.IO.Path.GetDirectoryName(getXmlShellLogPath());
            if (!sReadingBasePath.EndsWith(@"\")) sReadingBasePath += @"\";
            sReadingBasePath = sReadingBasePath
                + System.IO.Path.GetFileNameWithoutExtension(getXmlShellLogPath())
                + "_reading"
                + System.IO.Path.GetExtension(getXmlShellLogPath());
            sReadingLinesPath = System.IO.Path.GetDirectoryName(getLogLinesPath());
            if (!sReadingLinesPath.EndsWith(@"\")) sReadingLinesPath += @"\";
            sReadingLinesPath = sReadingLinesPath
                + System.IO.Path.GetFileNameWithoutExtension(getLogLinesPath())
                + "_reading"
                + System.IO.Path.GetExtension(getLogLinesPath());
            // The old copy is removed first because File.Copy without overwrite throws when the
            // target exists.
            if (System.IO.File.Exists(sReadingLinesPath)) System.IO.File.Delete(sReadingLinesPath);
            if (System.IO.File.Exists(getLogLinesPath())) System.IO.File.Copy(getLogLinesPath(), sReadingLinesPath);
            else FAFileFunctions.setTextContent(sReadingLinesPath, "");
            // The reading shell's entity points at the copy, so the parser never opens the live
            // .log. A reading shell left from an earlier read is reused as it is, and it already
            // names this same copy path.
            createFullyFormedXMLLogShell(sReadingBasePath, sReadingLinesPath);
            bCopyingReadingLog = false;
        }
        /// <summary>
        /// Deletes both reading files only while bReadingReadingLog and bCopyingReadingLog differ;
        /// on success it clears the paths and the retry count and returns true. A failed delete
        /// logs an error through this same log, and from the third consecutive failure a different
        /// text is used.
        /// </summary>
        private bool deleteReadingLog()
        {
            if (bReadingReadingLog != bCopyingReadingLog)
            {
                try
                {
                    if (System.IO.File.Exists(sReadingBasePath)) System.IO.File.Delete(sReadingBasePath);
                    if (System.IO.File.Exists(sReadingLinesPath)) System.IO.File.Delete(sReadingLinesPath);
                    iDeleteRetries = 0;
                    sReadingBasePath = "";
                    sReadingLinesPath = "";
                    return true;
                }
                catch
                {
                    if (++iDeleteRetries < 3) error(LANG.err_reading_log_not_deleted_retry, sReadingBasePath);
                    else error(LANG.err_reading_log_not_deleted, sReadingBasePath);
                }
            }
            return false;
        }
        #endregion
    }
}
