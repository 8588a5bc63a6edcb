/*
 * Moves files through a three-stage pipeline. Files are placed in a prepare list, and the
 * background worker loop shifts them all to a process list and then one at a time to a post list,
 * where fileOut hands them back to the caller. Separate counters for normal, bad, batch and total
 * files are raised by fileIn and lowered by subtractFileCounts. Those counters, not the list
 * sizes, decide whether the stage may trigger, is full, keeps waking or goes to sleep. Each list
 * has a boolean lock flag that a mover checks and sets before touching it. Configuration (name,
 * folders, polling, file limit, file matches, triggers, variables) is read from and written to
 * XML, and the export is cached while normal files are in flight.
 */
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Inheretance;
using MireTra.Native.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using System.Threading;

namespace MireTra.Native.IPOs
{
    /// <summary>
    /// The worker loop, logging, error handling and variable storage used throughout (iMilliWait,
    /// wakeUp, setVariable, information and so on) are inherited from the base class, since none of
    /// them is defined here.
    /// </summary>
    public class FAIPO : FAImpatient_Error_Background_Log_Variable, MireTra.Agnostic.ImportExport.FAImportExport
    {
        /// <summary>
        /// sName identifies the stage in every log line and in thread names; sIOSource is stored
        /// and exported but not otherwise read in this class.
        /// </summary>
        private string sName;
        private string sProcessFolder;
        private string sIOSource;
        /// <summary>
        /// These counters are maintained by fileIn and subtractFileCounts rather than derived from
        /// the lists. iTotalFileCount counts every file, while iFileCount, iBadFileCount and
        /// iBatchFileCount split it by kind, so the total equals the sum of the three as long as
        /// both methods classify a file the same way.
        /// </summary>
        protected int iTotalFileCount;
        protected int iFileCount;
        protected int iBadFileCount;
        protected int iBatchFileCount;
        /// <summary>
        /// With the default of int.MaxValue, neither isFull nor isTriggered stops on the limit
        /// until setFileLimit lowers it.
        /// </summary>
        private int iConcurrentFileLimit = int.MaxValue;
        /// <summary>
        /// These are the three stage lists; files flow from prepare to process to post, and every
        /// access goes through the private ref helpers further down.
        /// </summary>
        private List<FAFileType> qPrepareFile;
        private List<FAFileType> qProcessFile;
        private List<FAFileType> qPostFile;
        /// <summary>
        /// These are plain boolean flags, not monitors. A mover checks that each list it needs is
        /// unlocked, sets the flags, works, then clears them; a caller that finds a flag set gets
        /// false, null or an empty array and has to try again later.
        /// </summary>
        private bool bPrepareLocked;
        private bool bProcessLocked;
        private bool bPostLocked;
        private bool bBadLocked;
        /// <summary>
        /// faFileMatcher is evaluated by fileMatch and faTrigger by isTriggered; both are created
        /// in initIPO, so nothing may touch them before it runs.
        /// </summary>
        private FAGroupedFileMatcher faFileMatcher;
        private FAGroupedTriggerMatcher faTrigger;
        /// <summary>
        /// bUpdated is set by the worker after each file reaches the post list and cleared by
        /// resetUpdated.
        /// </summary>
        private bool bUpdated;
        private bool bReserved;
        /// <summary>
        /// While sTaskName stays empty, setThreadName does nothing.
        /// </summary>
        private string sTaskName = "";
        /// <summary>
        /// The base receives the processing folder with a trailing backslash already added, e.g.
        /// "D:\ipo" becomes "D:\ipo\", matching what setPendingFolder stores here. addFileMatch has
        /// to follow initIPO, which creates faFileMatcher. The default group-0 match requires the
        /// failed variable to differ from "true", which is exactly the value finalFailBadFiles
        /// writes.
        /// </summary>
        protected FAIPO(string name, string io, string sProcFolder, string type, int iFileLimit = int.MaxValue) : base(name, (sProcFolder.EndsWith("\\") ? sProcFolder : sProcFolder + "\\"), Languages.getText(type))
        {
            setName(name);
            setPendingFolder(sProcFolder);
            setIPOSource(io);
            setFileLimit(iFileLimit);
            initIPO();
            information(LANG.io_log_created_2p, getType(), getName());
            addFileMatch(new FAVariableMatch[1]{ new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.NOT_EQUAL, FAGroupLogic.AND) });
            // These defaults say batch order is not expected, applicable variables overwrite a
            // file's own values, and logs and cache are cleaned daily.
            setVariable(new FAVariable(LANG.func_var_batch_order_expected, false));
            setVariable(new FAVariable(LANG.func_var_bool_overwrite_applicable_variables, true));
            setVariable(new FAVariable(LANG.func_var_bool_clean_log_daily, true));
            setVariable(new FAVariable(LANG.func_var_bool_clean_cache_daily, true));

            setLogDaily();
            setCacheWipe();
        }

        /// <summary>
        /// initIPO has to run before importFromXML because the import writes into the matchers it
        /// creates. Unlike the other constructor, no default file match or default variables are
        /// set here beyond what the import reads.
        /// </summary>
        public FAIPO(XElement n, string type) : base(n, type)
        {
            initIPO();
            importFromXML(n);
            setLogDaily();
            setCacheWipe();
        }

        /// <summary>
        /// Creates empty matchers and lists and clears every lock flag; calling it again would
        /// discard any queued files and all matches.
        /// </summary>
        private void initIPO()
        {
            this.faFileMatcher = new FAGroupedFileMatcher();
            this.faTrigger = new FAGroupedTriggerMatcher();
            this.qPrepareFile = new List<FAFileType>();
            this.qProcessFile = new List<FAFileType>();
            this.qPostFile = new List<FAFileType>();
            this.bPrepareLocked = this.bProcessLocked = this.bPostLocked = this.bBadLocked = false;
        }

        public void setTaskName(string taskName)
        {
            sTaskName = taskName;
        }

        public string getTaskName()
        {
            return sTaskName;
        }

        /// <summary>
        /// The name, processing folder, source and file limit elements are read through .Value
        /// directly, so a missing one throws NullReferenceException. Reserved, polling and task
        /// name are optional. The file limit and polling go through int.Parse, which throws
        /// FormatException on non-numeric text. A stored polling value of 10 or less becomes 50
        /// through setPollingInterval.
        /// </summary>
        public virtual void importFromXML(XElement n)
        {
            setName(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_name)).Value);
            var reserved = n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_reserved));
            setReserved(reserved != null ? FATypeConversionFunctions.stringToBool(reserved.Value.ToString()) : false);
            setPendingFolder(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_proc_folder)).Value);
            setIPOSource(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_source)).Value);
            var polling = n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_polling));

            if (polling != null)
            {
                setPollingInterval(int.Parse(polling.Value));
            }

            var taskName = n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_task_name));

            if (taskName != null)
            {
                setTaskName(taskName.Value);
            }

            setFileLimit(int.Parse(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_file_limit)).Value));
            // Missing file-match or trigger elements are tolerated, because both import helpers
            // return early on null and leave the current matches in place.
            importAllFileMatches(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_file_matches)));
            importAllTriggers(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_triggers)));
            importAllVariablesFromXML(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_variables)));
            importAllApplicableVariablesFromXML(n.Element(Languages.getTextLowerNoSpace(LANG.func_noun_applied_variables)));
        }

        /// <summary>
        /// This holds the last XML built by exportToXML, which reuses it only while exportCached
        /// holds.
        /// </summary>
        private XElement cachedConfig;

        /// <summary>
        /// Returns true only when a cached export exists and at least one normal (non-bad,
        /// non-batch) file is counted; with 0 normal files it is always false, so exportToXML
        /// rebuilds.
        /// </summary>
        public bool exportCached()
        {
            return (getCachedXML() != null && getFileCount() > 0);
        }

        protected virtual void setCachedXML(XElement c)
        {
            cachedConfig = c;
        }

        public virtual XElement getCachedXML()
        {
            return cachedConfig;
        }
        /// <summary>
        /// Rebuilds and caches the XML unless exportCached holds. Example: an export with 0 files
        /// builds and caches it; after fileIn counts 2 normal files, the next export returns that
        /// same element even if settings changed; once fileOut brings the count back to 0, it
        /// rebuilds. The root element is named by getType(), while the type child holds the runtime
        /// class name, so a subclass exports its own class name.
        /// </summary>
        public virtual XElement exportToXML()
        {

            if (!exportCached())
            {
                setCachedXML(new XElement(getType().ToLower(),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_type), GetType().Name),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_name), getName()),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_proc_folder), getBaseProcessingFolder()),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_source), getIPOSource()),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_polling), getPollingInterval().ToString()),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_order), FATypeConversionFunctions.boolToString(orderExpected())),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_reserved), FATypeConversionFunctions.boolToString(isReserved())),
                                   new XElement(faFileMatcher.exportToXML()),
                                   new XElement(faTrigger.exportToXML()),
                                   new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_file_limit), getFileLimit().ToString()),
                                   exportVariablesToXML(),
                                   exportApplicableVariablesToXML()
                                   ));
            }

            return getCachedXML();
        }

        /// <summary>
        /// Adds one case-insensitive extension match per entry to group 0, each joined with OR
        /// logic; repeated entries in sExt are added again.
        /// </summary>
        public void populateFileTypesAccepted(string[] sExt)
        {
            foreach (string s in sExt)
            {
                addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_extension, s, FAVariableType.STRING), FAMatchLogic.EQUALS_CASE_INSENSITIVE, FAGroupLogic.OR));
            }
        }

        public void setOrderExpected(bool b)
        {
            setVariable(new FAVariable(LANG.func_var_batch_order_expected, b));
        }

        /// <summary>
        /// The value is read back through getVariableSafe as a BOOL, the same variable
        /// setOrderExpected writes and the constructor defaults to false.
        /// </summary>
        public bool orderExpected()
        {
            return getVariableSafe(LANG.func_var_batch_order_expected, FAVariableType.BOOL).getValueAsBool();

        }
        public void setReserved(bool b)
        {
            bReserved = b;
        }

        public bool isReserved()
        {
            return bReserved;
        }

        /// <summary>
        /// Values of 10 ms or less are replaced by 50, e.g. 5 gives 50, 10 gives 50 and 11 gives
        /// 11. The result goes into the inherited iMilliWait.
        /// </summary>
        public void setPollingInterval(int i)
        {
            iMilliWait = (i > 10) ? i : 50;
        }

        public int getPollingInterval()
        {
            return iMilliWait;
        }

        /// <summary>
        /// The thread is renamed only if it has no name yet, so an existing name is never
        /// overwritten. The name-set flag is raised either way, so the check is not repeated.
        /// Example: task "Nightly", class FAIPO and name "In" give "T: Nightly--FAIPO : In".
        /// </summary>
        public override void setThreadName()
        {
            if (!isThreadNameSet() && getTaskName() != "")
            {
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = "T: " + getTaskName() + "--" + this.GetType().Name + " : " + getName();
                }
                threadNameSet();
            }
        }

        /// <summary>
        /// Clears all four flags regardless of which caller set them.
        /// </summary>
        protected override void unlockAllLists()
        {
            unlockBadFiles();
            unlockPostFiles();
            unlockPrepareFiles();
            unlockProcessFiles();
        }

        /// <summary>
        /// A null element leaves the existing triggers untouched.
        /// </summary>
        public void importAllTriggers(XElement e)
        {
            if (e == null)
            {
                return;
            }

            faTrigger.importFromXML(e);
        }

        public void importAllFileMatches(XElement e)
        {
            if (e == null)
            {
                return;
            }

            faFileMatcher.importFromXML(e);
        }
        /// <summary>
        /// Writes one child per variable returned by getAllVariables.
        /// </summary>
        protected virtual XElement exportVariablesToXML()
        {
            var x = new XElement(Languages.getTextLower(LANG.func_noun_variables));
            var v = getAllVariables();

            foreach (var y in v)
            {
                x.Add(y.exportToXML());
            }

            return x;
        }

        /// <summary>
        /// Always returns the element, which is empty when there is nothing to apply.
        /// </summary>
        protected virtual XElement exportApplicableVariablesToXML()
        {
            var x = new XElement(Languages.getTextLowerNoSpace(LANG.func_noun_applied_variables));
            var v = getAllVariablesToApply();
            if (v.Length > 0)
            {
                foreach (var y in v)
                {
                    x.Add(y.exportToXML());
                }
            }
            return x;
        }

        public string getName()
        {
            return sName;
        }

        protected void setName(string name)
        {
            sName = name;
        }

        protected void setIPOSource(string io)
        {
            sIOSource = io;
        }

        protected string getIPOSource()
        {
            return sIOSource;
        }

        /// <summary>
        /// Stores the base processing folder returned by getBaseProcessingFolder and appends a
        /// backslash when missing, so the folder getters below can simply concatenate. A null
        /// argument throws on EndsWith.
        /// </summary>
        protected void setPendingFolder(string pend)
        {
            if (!pend.EndsWith("\\"))
            {
                pend += "\\";
            }

            sProcessFolder = pend;
        }

        public int getFileLimit()
        {
            return iConcurrentFileLimit;
        }

        public void setFileLimit(int l)
        {
            iConcurrentFileLimit = l;
        }

        protected string getBaseProcessingFolder()
        {
            return sProcessFolder;
        }

        /// <summary>
        /// Subfolder paths append localized text and a backslash to the base, e.g. base "D:\ipo\"
        /// with text T gives "D:\ipo\T\".
        /// </summary>
        protected string getPendingFolder()
        {
            return getBaseProcessingFolder() + Languages.getText(LANG.func_noun_temp) + "\\";
        }

        protected string getLogFolder()
        {
            return getBaseProcessingFolder() + Languages.getText(LANG.func_noun_log) + "\\";
        }

        protected string getServiceFolder()
        {
            return getBaseProcessingFolder() + Languages.getTextLower(LANG.func_noun_srv) + "\\";
        }

        /// <summary>
        /// The service in and out folders nest one level below the service folder, e.g.
        /// base\srv-text\in-text\.
        /// </summary>
        protected string getServiceFolderIn()
        {
            return getServiceFolder() + Languages.getTextLower(LANG.func_adjective_in) + "\\";
        }

        protected string getServiceFolderOut()
        {
            return getServiceFolder() + Languages.getTextLower(LANG.func_adjective_out) + "\\";
        }

        /// <summary>
        /// Each of these returns a snapshot array; the list itself is not changed.
        /// </summary>
        protected FAFileType[] getAllPrepareFiles()
        {
            return getAllFiles(ref qPrepareFile);
        }

        protected FAFileType[] getAllProcessFiles()
        {
            return getAllFiles(ref qProcessFile);
        }

        protected FAFileType[] getAllPostFiles()
        {
            return getAllFiles(ref qPostFile);
        }

        /// <summary>
        /// Any exception during the copy yields an empty array instead of propagating.
        /// </summary>
        private FAFileType[] getAllFiles(ref List<FAFileType> l)
        {
            try
            {
                return l.ToArray();
            }
            catch
            {
                return new FAFileType[0];
            }
        }

        /// <summary>
        /// Each of these returns everything in the stage and leaves that list empty.
        /// </summary>
        protected FAFileType[] removeAllPrepareFiles()
        {
            return removeAllFiles(ref qPrepareFile);
        }

        protected FAFileType[] removeAllProcessFiles()
        {
            return removeAllFiles(ref qProcessFile);
        }

        protected FAFileType[] removeAllPostFiles()
        {
            return removeAllFiles(ref qPostFile);
        }

        /// <summary>
        /// Takes the snapshot before clearing so the caller still receives the files. A failure
        /// returns an empty array, and if ToArray succeeded but Clear failed, the files stay in the
        /// list.
        /// </summary>
        private FAFileType[] removeAllFiles(ref List<FAFileType> l)
        {
            try
            {
                FAFileType[] f = l.ToArray();
                clearFiles(ref l);

                return f;
            }
            catch
            {
                return new FAFileType[0];
            }
        }

        protected FAFileType getFirstPrepareFile()
        {
            return getPrepareFile(0);
        }

        protected FAFileType getFirstProcessFile()
        {
            return getProcessFile(0);
        }

        protected FAFileType getFirstPostFile()
        {
            return getPostFile(0);
        }

        /// <summary>
        /// On an empty list the index becomes -1, which getFile turns into null.
        /// </summary>
        protected FAFileType getLastPrepareFile()
        {
            return getPrepareFile(getPrepareFileCount() - 1);
        }

        protected FAFileType getLastProcessFile()
        {
            return getProcessFile(getProcessFileCount() - 1);
        }

        protected FAFileType getLastPostFile()
        {
            return getPostFile(getPostFileCount() - 1);
        }

        protected FAFileType getPrepareFile(int i)
        {
            return getFile(ref qPrepareFile, i);
        }

        protected FAFileType getProcessFile(int i)
        {
            return getFile(ref qProcessFile, i);
        }

        protected FAFileType getPostFile(int i)
        {
            return getFile(ref qPostFile, i);
        }

        /// <summary>
        /// An out-of-range index and any exception both give null, so callers of the getFirst,
        /// getLast and get helpers must check for null.
        /// </summary>
        private FAFileType getFile(ref List<FAFileType> l, int i)
        {
            try
            {
                if (i > -1 && i < l.Count)
                {
                    return l[i];
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// With bUnique, each file is checked against the list as it grows, so a file repeated
        /// within fFile is added once. Example: list [A] with fFile [A,B,B] gives [A,B] and returns
        /// 2. bFirstList (true only from addPrepareFile) logs entry or duplicate into the file's
        /// own log. Without bUnique, everything is appended unchecked. Returns the list's new size,
        /// or 0 for a null list.
        /// </summary>
        private int addFile(ref List<FAFileType> l, bool bUnique, bool bFirstList, params FAFileType[] fFile)
        {
            if (l == null)
            {
                return 0;
            }

            if (bUnique)
            {
                for (int i = 0; i < fFile.Length; i++)
                {
                    if (!l.Contains(fFile[i]))
                    {
                        if (bFirstList)
                        {
                            fFile[i].information(LANG.file_log_entered_IO_2p, getName(), getType());                            
                        }
                        l.Add(fFile[i]);
                    }
                    else if (bFirstList)
                    {
                        fFile[i].information(LANG.file_log_duplicate_in_IO_2p, getName(), getType());
                    }
                }
            }
            else
            {
                l.AddRange(fFile);
            }

            return l.Count;
        }

        /// <summary>
        /// bEvacuating is true only while evacuateFiles is draining the lists.
        /// </summary>
        private bool bEvacuating = false;

        public bool isEvacuating()
        {
            return bEvacuating;
        }

        /// <summary>
        /// Drains post, then process, then prepare into one array in that order, with bEvacuating
        /// raised meanwhile. Lock flags and counters are not touched, so the counters still include
        /// these files until subtractFileCounts runs.
        /// </summary>
        public  FAFileType[] evacuateFiles()
        {
            List<FAFileType> tempArray = new List<FAFileType>();
            bEvacuating = true;

            tempArray.AddRange(removeAllPostFiles());
            tempArray.AddRange(removeAllProcessFiles());
            tempArray.AddRange(removeAllPrepareFiles());

            bEvacuating = false;

            return tempArray.ToArray();
        }

        /// <summary>
        /// Each file inherits this stage's logging level and records this stage's name as its
        /// last-stage variable before being added with entry logging. Counters are not changed
        /// here; fileIn does that.
        /// </summary>
        protected int addPrepareFile(bool bUnique, params FAFileType[] aFiles)
        {
            FAStackLogger.testStack();

            for (int i = 0; i < aFiles.Length; i++)
            {
                aFiles[i].setMinimumLoggingLevel(getLoggingPriorityLevel()); //file log level
                aFiles[i].setVariable<string>(LANG.func_var_string_last_ipo, getName(), FAVariableType.STRING);
            }

            return addFile(ref qPrepareFile, bUnique, true, aFiles);
        }

        /// <summary>
        /// Unlike the prepare and post adders, this one applies no per-file setup and writes no
        /// entry log.
        /// </summary>
        protected int addProcessFile(bool bUnique, params FAFileType[] aFiles)
        {
            return addFile(ref qProcessFile, bUnique, false, aFiles);
        }

        /// <summary>
        /// Before queuing, each file receives the applicable variables, using the overwrite flag
        /// from getVariableOverride for that file with true as the default.
        /// </summary>
        protected int addPostFile(bool bUnique, params FAFileType[] fFile)
        {

            for (int i = 0; i < fFile.Length; i++)
            {
                applyAllApplicableVariablesToFile(ref fFile[i], getVariableOverride(LANG.func_var_bool_overwrite_applicable_variables, fFile[i], true));
                //we have to do this to avoid unnecessary errors that we'll trap outside of the file
                bool bBadFile = false;
                bool bBatchFile = false;

                // If asking whether the file is bad or batch throws, the file is treated as bad
                // and the message and stack are logged on this stage.
                try
                {
                    bBadFile = fFile[i].isBadFile();
                    bBatchFile = fFile[i].isBatchFile();
                }
                catch(Exception ex)
                {
                    bBadFile = true;
                    error(LANG.dev_log_message_1p, ex.Message);
                    development(LANG.dev_log_stack_1p, ex.StackTrace);
                }

                if (bBadFile || bBatchFile)  //prevent bad files from holding open streams
                {
                    ((FAMetaFile)fFile[i]).disposeFormattedStream();
                }
            }
            // The post list is only filled after every file has been prepared, so the one add
            // covers the whole batch.
            return addFile(ref qPostFile, bUnique, false, fFile);
        }

        /// <summary>
        /// On an empty list these return null and remove nothing.
        /// </summary>
        protected FAFileType removeFirstPrepareFile()
        {
            return removePrepareFileAt(0);
        }

        protected FAFileType removeFirstProcessFile()
        {
            return removeProcessFileAt(0);
        }

        protected FAFileType removeFirstPostFile()
        {
            return removePostFileAt(0);
        }

        protected FAFileType removeLastPrepareFile()
        {
            return removePrepareFileAt(getPrepareFileCount() - 1);
        }

        protected FAFileType removeLastProcessFile()
        {
            return removeProcessFileAt(getProcessFileCount() - 1);
        }

        protected FAFileType removeLastPostFile()
        {
            return removePostFileAt(getPostFileCount() - 1);
        }

        protected FAFileType removePrepareFileAt(int i)
        {
            return removeFile(ref qPrepareFile, i);
        }

        protected FAFileType removeProcessFileAt(int i)
        {
            return removeFile(ref qProcessFile, i);
        }

        protected FAFileType removePostFileAt(int i)
        {
            return removeFile(ref qPostFile, i);
        }

        /// <summary>
        /// The file is removed only when getFile found one, so an out-of-range index returns null
        /// and leaves the list unchanged.
        /// </summary>
        private FAFileType removeFile(ref List<FAFileType> l, int iIndex)
        {
            try
            {
                FAFileType f = getFile(ref l, iIndex);

                if (f != null)
                {
                    l.RemoveAt(iIndex);
                }

                return f;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// These report list sizes, which can differ from the counters while files wait outside the
        /// lists.
        /// </summary>
        public int getPrepareFileCount()
        {
            return getFileCount(ref qPrepareFile);
        }

        public int getProcessFileCount()
        {
            return getFileCount(ref qProcessFile);
        }

        public int getPostFileCount()
        {
            return getFileCount(ref qPostFile);
        }

        /// <summary>
        /// This is the list size. The public getFileCount() with no arguments returns the
        /// normal-file counter instead.
        /// </summary>
        private int getFileCount(ref List<FAFileType> l)
        {
            return l.Count;
        }

        public int getTotalFileCount()
        {
            return iTotalFileCount;
        }

        public int getBadFileCount()
        {
            return iBadFileCount;
        }

        public int getBatchFileCount()
        {
            return iBatchFileCount;
        }

        //Can ONLY be files, NON bad nor batch files
        public int getFileCount()
        {
            return iFileCount;
        }

        /// <summary>
        /// These adders apply no checks, so a negative argument lowers the counter.
        /// </summary>
        public void addToTotalFileCount(int i)
        {
            iTotalFileCount += i;
        }

        public void addToBadFileCount(int i)
        {
            iBadFileCount += i;
        }

        public void addToBatchFileCount(int i)
        {
            iBatchFileCount += i;
        }

        //Can ONLY be added to with normal files, NON bad nor batch files
        public void addToFileCount(int i)
        {
            iFileCount += i;
        }

        /// <summary>
        /// There is no floor, so iFileCount can go below zero.
        /// </summary>
        public void subtractFromFileCount(int i)
        {
            iFileCount -= i;
        }

        protected bool prepareFilesContain(FAFileType f)
        {
            return filesContain(ref qPrepareFile, f);
        }

        protected bool processFilesContain(FAFileType f)
        {
            return filesContain(ref qProcessFile, f);
        }

        /// <summary>
        /// Reads the process list, exactly as processFilesContain does.
        /// </summary>
        protected bool proFilesContain(FAFileType f)
        {
            return filesContain(ref qProcessFile, f);
        }

        private bool filesContain(ref List<FAFileType> l, FAFileType f)
        {
            return l.Contains(f);
        }

        protected void clearPrepareFiles()
        {
            clearFiles(ref qPrepareFile);
        }

        protected void clearProcessFiles()
        {
            clearFiles(ref qProcessFile);
        }

        protected void clearPostFiles()
        {
            clearFiles(ref qPostFile);
        }

        private void clearFiles(ref List<FAFileType> l)
        {
            l.Clear();
        }

        protected bool isBadFilesLocked()
        {
            return bBadLocked;
        }

        protected bool isPrepareFilesLocked()
        {
            return bPrepareLocked;
        }

        protected bool isProcessFilesLocked()
        {
            return bProcessLocked;
        }

        protected bool isPostFilesLocked()
        {
            return bPostLocked;
        }

        /// <summary>
        /// Locking only sets the flag; it does not check whether it was already set, so callers
        /// test the matching is…Locked method first.
        /// </summary>
        protected void lockBadFiles()
        {
            setLock(ref bBadLocked, true);
        }

        protected void lockPrepareFiles()
        {
            setLock(ref bPrepareLocked, true);
        }

        protected void lockProcessFiles()
        {
            setLock(ref bProcessLocked, true);
        }

        protected void lockPostFiles()
        {
            setLock(ref bPostLocked, true);
        }

        protected void unlockBadFiles()
        {
            setLock(ref bBadLocked, false);
        }

        protected void unlockPrepareFiles()
        {
            setLock(ref bPrepareLocked, false);
        }

        protected void unlockProcessFiles()
        {
            setLock(ref bProcessLocked, false);
        }

        protected void unlockPostFiles()
        {
            setLock(ref bPostLocked, false);
        }

        /// <summary>
        /// Writes through ref so one helper can serve all four flag fields.
        /// </summary>
        private void setLock(ref bool bType, bool bLock)
        {
            bType = bLock;
        }

        /// <summary>
        /// Marks every file failed, which makes it fail the constructor's default match. If post is
        /// free, the files are queued uniquely there and null is returned. If post is locked, the
        /// files stay marked but unqueued and are returned so the caller can try again. Counters
        /// are not changed.
        /// </summary>
        protected FAFileType[] finalFailBadFiles(params FAFileType[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                files[i].setVariable(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL));//mark the file failed
            }

            if (!isPostFilesLocked())
            {
                lockPostFiles();
                addPostFile(true, files);
                unlockPostFiles();

                return null;
            }

            return files;
        }

        /// <summary>
        /// Returns true when both flags were free and the move ran, even if prepare was empty;
        /// false means nothing moved. The unique add keeps files already in process from appearing
        /// twice.
        /// </summary>
        protected bool moveAllFromPrepareToProcess()
        {
            bool b = false;

            if (!isPrepareFilesLocked() && !isProcessFilesLocked())
            {
                lockPrepareFiles();
                lockProcessFiles();
                addProcessFile(true, removeAllPrepareFiles());
                unlockProcessFiles();
                unlockPrepareFiles();

                b = true;
            }

            return b;
        }

        /// <summary>
        /// Going through addPostFile means each moved file gets the applicable variables and, if
        /// bad or batch, its formatted stream disposed.
        /// </summary>
        protected bool moveAllFromProcessToPost()
        {
            bool b = false;

            if (!isProcessFilesLocked() && !isPostFilesLocked())
            {
                lockProcessFiles();
                lockPostFiles();
                addPostFile(true, removeAllProcessFiles());
                unlockPostFiles();
                unlockProcessFiles();

                b = true;
            }

            return b;
        }

        /// <summary>
        /// This path skips the process stage entirely and otherwise behaves like the other two
        /// movers.
        /// </summary>
        protected bool moveAllFromPrepareToPost()
        {
            bool b = false;

            if (!isPrepareFilesLocked() && !isPostFilesLocked())
            {
                lockPrepareFiles();
                lockPostFiles();
                addPostFile(true, removeAllPrepareFiles());
                unlockPostFiles();
                unlockPrepareFiles();

                b = true;
            }

            return b;
        }

        public override bool isUpdated()
        {
            return bUpdated;
        }

        //1 read prepare > process
        //2 read process > post
        //3 read post and move all into type io
        protected void setUpdated(bool u)
        {
            bUpdated = u;
        }

        /// <summary>
        /// Callers that poll isUpdated clear it here after consuming the change.
        /// </summary>
        public void resetUpdated()
        {
            setUpdated(false);
        }

        /// <summary>
        /// Removing before adding in group 0 makes the given matches replace earlier ones rather
        /// than accumulate.
        /// </summary>
        public void setFileMatch(params FAVariableMatch[] faM)
        {
            removeFileMatch(faM);
            addFileMatch(faM);
        }

        /// <summary>
        /// The same replacement applies to the trigger group at iIndex.
        /// </summary>
        public void setTrigger(int iIndex, params FAVariableMatch[] faM)
        {
            removeTrigger(iIndex, faM);
            addTrigger(iIndex, faM);
        }

        public XElement exportTriggersToXML()
        {
            return faTrigger.exportToXML();
        }

        public void removeTrigger(int iIndex, string sVarName)
        {
            faTrigger.removeMatch(iIndex, sVarName);
        }

        public void removeTrigger(int iIndex, params FAVariableMatch[] faM)
        {
            faTrigger.removeMatch(iIndex, faM);
        }

        public void addBlankTriggers()
        {
            faTrigger.addBlankTriggers();
        }

        public void deleteAllTriggers()
        {
            faTrigger.clearMatches();
        }

        public void addTriggerGroup(FATriggerMatcher v)
        {
            faTrigger.addMatcher(v);
        }

        /// <summary>
        /// Each added match is logged at information level, whereas file matches are logged at
        /// trivial level.
        /// </summary>
        public void addTrigger(int iIndex, params FAVariableMatch[] faM)
        {
            faTrigger.addMatch(iIndex, faM);

            foreach (FAVariableMatch f in faM)
            {
                information(LANG.ipo_log_trigger_added_6p, f.getName(), f.getVariable().getTypeAsString(), f.getVariable().getValue(), f.getLogicAsString(), f.getGroupLogicAsString(), iIndex.ToString());
            }
        }

        /// <summary>
        /// Does the same as deleteAllTriggers.
        /// </summary>
        public void clearAllFileTriggers()
        {
            faTrigger.clearMatches();
        }

        public void clearFileTriggerGroup(int iIndex)
        {
            faTrigger.clearMatches(iIndex);
        }

        /// <summary>
        /// Refuses to trigger once the total count, which includes bad and batch files, reaches the
        /// file limit, without consulting the trigger matcher; e.g. limit 5 with 5 total returns
        /// false. isFull ignores batch files instead.
        /// </summary>
        public bool isTriggered(FileInfo[] f, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            if (getFileLimit() <= getTotalFileCount())
            {
                return false; //cant trigger
            }
            return faTrigger.isTriggered(f, ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }

        public bool isTriggered(string[] f, ref List<FALogLine> lTriggerLogs, ref long lEsimtatesSecondsUntilTrigger)
        {
            if (getFileLimit() <= getTotalFileCount())
            {
                return false; //cant trigger
            }
            return faTrigger.isTriggered(f, ref lTriggerLogs, ref lEsimtatesSecondsUntilTrigger);
        }

        public bool isTriggered(string sPath, bool bRecursion, ref List<FALogLine> lTriggerLogs, ref long lEstimatedSecondsUntilTrigger)
        {
            if (getFileLimit() <= getTotalFileCount())
            {
                return false; //cant trigger
            }
            return faTrigger.isTriggered(sPath, bRecursion, ref lTriggerLogs, ref lEstimatedSecondsUntilTrigger);
        }

        public void keepTriggering()
        {
            faTrigger.keepTriggering();
        }

        public void stopTriggering()
        {
            faTrigger.stopTriggering();
        }

        public bool isKeepTriggering()
        {
            return faTrigger.isKeepTriggering();
        }

        public int getNonEmptyTriggerCount()
        {
            return faTrigger.getNonEmptyTriggerCount();
        }

        public int getTriggerCount()
        {
            return faTrigger.getMatcherCount();
        }

        /// <summary>
        /// Without a group index, removal and addition act on group 0.
        /// </summary>
        public void removeFileMatch(string sVarName)
        {
            faFileMatcher.removeMatch(0, sVarName);
        }

        public void removeFileMatch(int iGroupIndex, string sVarName)
        {
            faFileMatcher.removeMatch(iGroupIndex, sVarName);
        }

        public void removeFileMatch(params FAVariableMatch[] faM)
        {
            faFileMatcher.removeMatch(0, faM);
        }

        public void removeFileMatch(int iGroupIndex, params FAVariableMatch[] faM)
        {
            faFileMatcher.removeMatch(iGroupIndex, faM);
        }

        public void addFileMatchGroup(FAFileMatcher g)
        {
            faFileMatcher.addMatcher(g);
        }

        public void addFileMatch(params FAVariableMatch[] faM)
        {
            addFileMatch(0, faM);
        }

        public void addFileMatch(int iGroupIndex, params FAVariableMatch[] faM)
        {
            faFileMatcher.addMatch(iGroupIndex, faM);

            foreach (FAVariableMatch f in faM)
            {
                trivial(LANG.ipo_log_file_match_added_5p, f.getName(), f.getVariable().getTypeAsString(), f.getVariable().getValue(), f.getLogicAsString(), f.getGroupLogicAsString());
            }
        }

        public void clearAllFileMatches()
        {
            faFileMatcher.clearMatches();
        }

        public void clearFileMatchGroup(int i)
        {
            faFileMatcher.clearMatches(i);
        }

        /// <summary>
        /// Delegates to the grouped file matcher, passing lTriggerLogs through.
        /// </summary>
        public bool fileMatch(FAFileType f, ref List<FALogLine> lTriggerLogs)
        {
            return faFileMatcher.fileMatch(f, ref lTriggerLogs);
        }

        /// <summary>
        /// This is the normal counter plus the bad counter; batch files are excluded.
        /// </summary>
        public int getNonBatchFiles()
        {
            return getFileCount() + getBadFileCount();
        }

        /// <summary>
        /// Example: limit 10 with 7 normal, 2 bad, 4 batch and offset 1 gives 7+2+1 = 10, which is
        /// ≥ 10, so it is full. The offset lets a caller ask whether that many more would fill it.
        /// </summary>
        public bool isFull(int iOffset = 0)
        {
            return (getNonBatchFiles() + iOffset) >= getFileLimit();
        }

        /// <summary>
        /// Relies on the total counter, so files already drained by fileOut but not yet subtracted
        /// still count.
        /// </summary>
        protected override bool hasFiles()
        {
            return getTotalFileCount() > 0;
        }

        /// <summary>
        /// Declared new rather than override, so it runs only through an FAIPO-typed reference.
        /// Errors are cleared before start, and start's result is ignored.
        /// </summary>
        public new void restart()
        {
            trivial(LANG.ipo_restart_attempt_2p, getType(), getName());
            clearErrors();
            start();
            information(LANG.ipo_restarted_1p, getName());
        }

        /// <summary>
        /// The started message is logged after base.start whatever value it returns.
        /// </summary>
        public override bool start()
        {
            trivial(LANG.io_log_start_attempt_2p, getType(), getName());

            bool b = base.start();
            
            information(LANG.io_log_start_1p, getName());
            
            return b;
        }

        /// <summary>
        /// The parameter is not passed on; base.stop() runs with its own default.
        /// </summary>
        public override void stop(bool bDisableLogging = false)
        {
            trivial(LANG.io_log_stop_attempt_async_2p, getType(), getName());

            base.stop();
        }

        public override void stopAndWait()
        {
            information(LANG.io_log_stopwait_attempt_2p, getType(), getName());
            base.stopAndWait();
            information(LANG.io_log_stop_1p, getName());
        }

        /// <summary>
        /// Each pass first tries to move every prepare file into process; if either flag is set,
        /// they stay in prepare until a later pass. Files then move to post one at a time, with
        /// cancellation re-checked between files. While a flag is held, the loop logs busy and
        /// spins until the flag clears or cancellation is requested.
        /// </summary>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                moveAllFromPrepareToProcess();

                while (getProcessFileCount() > 0 && !cancelPending(sender, e))
                {
                    trivial(LANG.ipo_files_waiting_work_1p, getProcessFileCount().ToString());

                    if (!isProcessFilesLocked() && !isPostFilesLocked())
                    {
                        lockProcessFiles();
                        lockPostFiles();

                        FAFileType f = getFirstProcessFile();

                        // If removal throws, the file is replaced by an FABadFile built from its
                        // variables, carrying the exception message and stack. Its count moves
                        // from normal to bad, with the total unchanged.
                        try
                        {
                            removeFirstProcessFile();
                            information(LANG.ipo_move_file_to_post_1p, (string)f);
                        }
                        catch (Exception ex)
                        {
                            f = new FABadFile(f.exportVariables());
                            ((FABadFile)f).setFailureReason(ex.Message);
                            ((FABadFile)f).setFailureReasonDev(ex.StackTrace);
                            ((FABadFile)f).setWithCorrespondingFile(false);
                            addToBadFileCount(1);
                            subtractFromFileCount(1);
                        }
                        finally
                        {
                            addPostFile(true, f);
                            unlockPostFiles();
                            unlockProcessFiles();

                            setUpdated(true);
                        }
                    }
                    else
                    {
                        information(LANG.ipo_busy);
                    }
                }

                // Files still counted, including ones waiting in post for fileOut, keep the worker
                // awake; fileOut is what sends it to sleep.
                if (getTotalFileCount() > 0)
                {
                    wakeUp();
                }
            }
            catch(Exception ex)
            {
                String ts = ex.StackTrace;
                throw;
            }
        }

        /// <summary>
        /// Only updates counters and wakes the worker; it does not put files into any list. A file
        /// that is both bad and batch counts as bad. Example: 1 bad and 2 normal files give bad+1,
        /// file+2 and total+3. Empty input changes nothing and does not wake the worker.
        /// </summary>
        public virtual void fileIn(params FAFileType[] f)
        {
            MireTra.Agnostic.Proc.FAStackLogger.testStack();
            
            foreach (FAFileType ff in f)
            {
                trivial(LANG.io_log_file_added_3p, ff.getID(), getType(), getName());
                if (ff.isBadFile())
                {
                    iBadFileCount++;
                }
                else if (ff.isBatchFile())
                {
                    iBatchFileCount++;
                }
                else
                {
                    iFileCount++;
                }
            }

            if (f.Length > 0)
            {
                information(LANG.io_log_files_added_3p, f.Length.ToString(), getType(), getName());
                iTotalFileCount += f.Length;
                wakeUpAndStart();
            }
        }

        /// <summary>
        /// Mirrors fileIn, with bad checked before batch so a file leaves the counter it is now
        /// classed under. A file turned into an FABadFile by the worker already had its count moved
        /// to bad, so it is subtracted from bad here.
        /// </summary>
        public virtual void subtractFileCounts(params FAFileType[] f)
        {
            if (f.Length > 0)
            {
                try
                {
                    foreach (FAFileType ff in f)
                    {
                        information(LANG.ipo_log_file_id_1p, ff.getID());
                        if (ff.isBadFile())
                        {
                            iBadFileCount--;
                            // When the bad count drops below zero, the exception still lets the
                            // finally subtract the full length from the total, but the removal
                            // message is skipped.
                            if(iBadFileCount < 0)
                            {
                                //should never occur
                                throw new Exception("Bad file count less than 0?!");
                            }
                        }
                        else if (ff.isBatchFile())
                        {
                            iBatchFileCount--;
                        }
                        else
                        {
                            iFileCount--;
                        }
                    }
                }
                finally
                {
                    iTotalFileCount -= f.Length;
                }
                information(LANG.io_log_files_removed_3p, f.Length.ToString(), getType(), getName());
            }
        }

        /// <summary>
        /// Drains post under its flag, subtracts the drained files from the counters, and sends the
        /// worker to sleep once the total reaches 0. When post is locked, it returns an empty array
        /// and neither counters nor sleep state change.
        /// </summary>
        public virtual FAFileType[] fileOut()
        {
            FAFileType[] f = new FAFileType[0];

            if (!isPostFilesLocked())
            {
                lockPostFiles();
                f = removeAllPostFiles();
                unlockPostFiles();

                if (f.Length > 0)
                {
                    subtractFileCounts(f);
                }
                
                if (getTotalFileCount() == 0)
                {
                    goToSleep();
                }
            }

            return f;
        }

        /// <summary>
        /// Returns the stage name, so logs and string formatting show the name.
        /// </summary>
        public override string ToString()
        {
            return getName();
        }
    }
}
