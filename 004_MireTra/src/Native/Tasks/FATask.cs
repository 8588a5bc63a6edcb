/*
 * Runs one named task as a background worker that moves files from an input handler, through an
 * optional process handler, to an output handler, and keeps its own processing folder, log, on/off
 * window, memory budget and XML configuration. start() starts the worker and the three handlers,
 * then each workingWhileLoop pass handles exactly one state in priority order: waiting for the
 * handlers to run, deletion, stopping, purge, the six-hourly save, normal file movement inside the
 * on/off window, or idling. Input files go through escrow handlers that keep batch members back
 * until their batch is reported ready. Files a handler refuses stay in lToProcesses or lToOutputs
 * and are offered again on the next pass. Input file sizes raise lCurrentFileMemoryUsage, memory
 * released by outputs lowers it, and each pass hands the remainder to the inputs as their
 * allocation.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.IPOs;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.IPOs.Processes;
using MireTra.Native.Inheretance;
using MireTra.Native.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using MireTra.Agnostic.ImportExport;
using MireTra.Agnostic;

namespace MireTra.Native.Tasks
{
    /// <summary>
    /// The worker loop, logging calls (information, trivial, warning, important, development), the
    /// variable store and base start/stop are used here but are not declared in this class. The
    /// class adds the pipeline, its flags and persistence on top of them.
    /// </summary>
    public class FATask : MireTra.Native.Inheretance.FABackground_Variable, FAImportExportCustom
    {
        private string sTaskName;
        /// <summary>
        /// The three handlers start as empty defaults. setInput, setOutput and setProcess replace
        /// them, and importFromXML fills them in place.
        /// </summary>
        private MireTra.Native.IPOs.Inputs.FAInputHandler oInputs = new FAInputHandler();
        private MireTra.Native.IPOs.Outputs.FAOutputHandler oOutputs = new FAOutputHandler();
        private MireTra.Native.IPOs.Processes.FAProcessHandler oProcesses = new FAProcessHandler();
        /// <summary>
        /// Task folder path. Once set by setPendingFolder it ends with a backslash, so the pending,
        /// log and config paths, which append a word with no separator, become subfolders of it.
        /// </summary>
        private string sProcessFolder;
        private bool bReserved = false;
        /// <summary>
        /// Bad IPO counts as last seen by healthCheck. Errors are logged only when a handler's
        /// count differs from these. restartBad* resets them to 0, so any IPO that is still bad is
        /// reported again.
        /// </summary>
        private int iBadCountInputs = 0;
        private int iBadCountOutputs = 0;
        private int iBadCountProcesses = 0;
        /// <summary>
        /// Set when the worker start is requested and cleared on a completed stop or on a failed
        /// start. isTaskStarted also requires bRunningIPOs, which is set only once the loop sees
        /// every IPO running.
        /// </summary>
        private bool bStarted = false;
        private bool bCleanUp = false;
        private bool bDeleteTask = false;
        private bool bPurge = false;
        /// <summary>
        /// bSetToStop, bSetToStart, bPurge, bDeleteTask and bSaveTime are requests that
        /// workingWhileLoop acts on during a later pass, not states that are already reached.
        /// </summary>
        private bool bSetToStop = false;
        private bool bSetToStart = false;
        private bool bRunningIPOs = false;
        private bool bDeleted = false;
        private bool bIgnoringStop = false;
        private bool bSaveTime = false;
        /// <summary>
        /// Default window: on at 00:04, off at 23:59, on a placeholder date. Only the time of day
        /// is ever compared, so with these defaults isOffTime reports off from 23:59 up to 00:04.
        /// </summary>
        private DateTime dtOn = new DateTime(1, 1, 1, 0, 4, 0);
        private DateTime dtOff = new DateTime(1, 1, 1, 23, 59, 0);
        /// <summary>
        /// Starts at construction time, so the first automatic save falls more than six hours after
        /// the task object is created.
        /// </summary>
        private DateTime dtLastSaveTime = DateTime.UtcNow;
        /// <summary>
        /// Two separate escrows, one for the input-to-process hop and one for the hop into the
        /// outputs, so batch members held at one stage are never released at the other.
        /// </summary>
        private FABatchEscrow_Handler oToProcessBatchHandler = new FABatchEscrow_Handler();
        private FABatchEscrow_Handler oToOutputBatchHandler = new FABatchEscrow_Handler();
        private List<MireTra.Native.IPOs.FAIPO_Limiter> lIPOLimits = new List<FAIPO_Limiter>();
        /// <summary>
        /// Default budget of 128,000,000, in the same unit as FAFileType.getLongFileSize, which is
        /// summed into lCurrentFileMemoryUsage.
        /// </summary>
        private ulong lTotalFileMemoryLimit = 128000000;
        private ulong lCurrentFileMemoryUsage = 0;
        /// <summary>
        /// Files that a handler's fileIn handed back. They are kept here and placed ahead of newly
        /// arrived files on the next attempt.
        /// </summary>
        private List<FAFileType> lToOutputs = new List<FAFileType>();
        private List<FAFileType> lToProcesses = new List<FAFileType>();
        private bool bErrored = false;

        /// <summary>
        /// initTask must run first. It sets the name and the task folder, and the getLogFolder path
        /// given to each handler's initLog depends on that folder.
        /// </summary>
        public FATask(string sName)
            : base(MireTra_Flavour_Detail.getBaseMilliWait())
        {
            initTask(sName);
            oInputs.initLog(getLogFolder());
            oProcesses.initLog(getLogFolder());
            oOutputs.initLog(getLogFolder());
        }

        /// <summary>
        /// When bSolo is set, leftover folders for this name are removed first. Only after that
        /// does bRenameIfExists check for an existing folder, so a solo task can keep its name. The
        /// removal's log lines are collected here because the task log does not exist until
        /// initTask runs.
        /// </summary>
        public FATask(string sName, MireTra.Native.IPOs.Inputs.FAInputHandler i, MireTra.Native.IPOs.Processes.FAProcessHandler p, MireTra.Native.IPOs.Outputs.FAOutputHandler o, bool bRenameIfExists = false, bool bSolo = false, bool bIsReserved = false)
            : base(MireTra_Flavour_Detail.getBaseMilliWait())
        {
            List<FALogLine> lExtraTaskRemovalLog = new List<FALogLine>();

            if (bSolo == true)
            {
                lExtraTaskRemovalLog.AddRange(removeExtraTaskIfExists(sName));
            }

            if (bRenameIfExists == true)
            {
                sName = renameTaskIfExists(sName);
            }

            // An IOException while creating the folder or log is retried once, after 10 ms, and
            // only when bIsReserved is set. The rename check is repeated before the retry, and a
            // second failure propagates to the caller. Without bIsReserved the exception
            // propagates at once.
            try
            {
                initTask(sName);
            }
            catch (System.IO.IOException)
            {
                if (bIsReserved == true)
                {
                    System.Threading.Thread.Sleep(10);

                    if (bRenameIfExists == true)
                    {
                        sName = renameTaskIfExists(sName);
                    }

                    initTask(sName);
                }
                else
                {
                    throw;
                }
            }

            // A null handler argument keeps the default empty handler, so a task can be built with
            // only some stages.
            if (i != null)
            {
                setInput(i);
            }

            if (o != null)
            {
                setOutput(o);
            }

            if (p != null)
            {
                setProcess(p);
            }

            // Warnings gathered by removeExtraTaskIfExists are written into the input handler's
            // log, since the task's own log was not yet open when they occurred.
            oInputs.initLog(getLogFolder(), lExtraTaskRemovalLog.ToArray());
            oProcesses.initLog(getLogFolder());
            oOutputs.initLog(getLogFolder());
        }

        /// <summary>
        /// With a non-empty old name, the import compares it with the name stored in the XML and
        /// keeps or changes the task name accordingly. An empty or null old name imports under the
        /// stored name. Unlike the two-argument import path alone, this constructor also opens the
        /// handlers' logs afterwards.
        /// </summary>
        public FATask(XElement x, string sOldTaskName)
            : base(MireTra_Flavour_Detail.getBaseMilliWait())
        {
            if (sOldTaskName != null && sOldTaskName != "")
            {
                importFromXML(x, sOldTaskName);
                information(LANG.task_log_loading_1p, sOldTaskName);
                information(LANG.task_log_loaded_1p, sOldTaskName);
            }
            else
            {
                importFromXML(x);
            }

            oInputs.initLog(getLogFolder());
            oProcesses.initLog(getLogFolder());
            oOutputs.initLog(getLogFolder());
        }

        /// <summary>
        /// Imports the configuration but, unlike the other constructors, does not call initLog on
        /// the three handlers.
        /// </summary>
        public FATask(XElement x)
            : base(MireTra_Flavour_Detail.getBaseMilliWait())
        {
            importFromXML(x);
        }

        /// <summary>
        /// Element names are the lower-cased words of the current language, so importFromXML can
        /// only read a file written under the same language. On and off times are written in the
        /// unpadded H:M form. A reserved task writes only these header elements, with no input,
        /// process or output lists.
        /// </summary>
        public XElement exportToXML()
        {
            XName mTask = Languages.getTextLower(LANG.func_noun_task);
            XElement oData = new XElement(mTask, new XElement(Languages.getTextLower(LANG.func_noun_name), getName()),
                                                new XElement(Languages.getTextLower(LANG.func_noun_proc_folder), getBaseFolder()),
                                                new XElement(Languages.getTextLower(LANG.func_noun_reserved), isReserved().ToString()),
                                                new XElement(Languages.getTextLower(LANG.func_adjective_on), getOnTimeAsString()),
                                                new XElement(Languages.getTextLower(LANG.func_adjective_off), getOffTimeAsString()),
                                                new XElement(Languages.getTextLower(LANG.func_adjective_daily), getDailyLog().ToString()),
                                                new XElement(Languages.getTextLower(LANG.func_noun_log_importance), MireTra.Agnostic.FATypeConversionFunctions.enumValueNameToString(getLoggingPriorityLevel())));
            if (!isReserved())
            {
                oData.Add(exportInputsToXML());
                oData.Add(exportProcessesToXML());
                oData.Add(exportOutputsToXML());
            }

            return oData;
        }

        /// <summary>
        /// Writes the configuration to a .spc file. A reserved task returns an empty task element
        /// and writes nothing. The IPOs are stopped and waited for but not restarted here; the save
        /// branch of workingWhileLoop restarts them. An empty sPath writes into the config folder,
        /// creating it if needed. Any other path gets a trailing backslash, so "D:\out" becomes
        /// "D:\out\" followed by the config word and ".spc".
        /// </summary>
        public XElement exportToXML(string sPath) //for export
        {
            if (isReserved() == true)
            {
                return new XElement(Languages.getTextLower(LANG.func_noun_task));
            }

            stopAndWaitIPOs(false);
            information(LANG.task_log_exporting);
            XElement oData = exportToXML();
            XDocument oXML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), oData);

            if (sPath == "")
            {
                if (!Directory.Exists(getConfigFolder() + "\\"))
                {
                    Directory.CreateDirectory(getConfigFolder() + "\\");
                }

                sPath = getConfigFolder() + "\\" + Languages.getTextLower(LANG.func_noun_config) + ".spc";
            }
            else
            {
                if (!sPath.EndsWith("\\"))
                {
                    sPath = sPath + "\\";
                }

                sPath = sPath + Languages.getTextLower(LANG.func_noun_config) + ".spc";
            }

            oXML.Save(sPath);
            information(LANG.task_log_exported);
            return oData;
        }

        public void importFromXML(XElement n)
        {
            importFromXML(n, "");
        }

        /// <summary>
        /// The reserved element must be present, because its Value is read without a null check. A
        /// reserved task is rejected with FAError_TaskImportReserved before anything is changed.
        /// The task is then marked unreserved and re-initialised under the stored or old name,
        /// which creates its folder and log.
        /// </summary>
        public void importFromXML(XElement n, string sOldTaskName) //for import
        {
            XElement xReserved = n.Element(Languages.getTextLower(LANG.func_noun_reserved));
            bool bTaskReserved = MireTra.Agnostic.FATypeConversionFunctions.stringToBool(xReserved.Value.ToString());

            if (bTaskReserved == true)
            {
                throw new FAError_TaskImportReserved();
            }

            setReserved(false);

            // If a child element literally named "task" exists, every following read uses it
            // instead of n. The reserved check above has already been made on the outer element.
            XElement xOldStyleTask = n.Element("task");

            if (xOldStyleTask != null)
            {
                n = xOldStyleTask; //for backwards export compatability
            }

            string mName = Languages.getTextLower(LANG.func_noun_name);
            XElement xName = n.Element(mName);

            // When the stored name differs from sOldTaskName, or no old name was given, the stored
            // name wins and the change is logged. Otherwise the task keeps the old name, which
            // equals the stored one.
            if (sOldTaskName == "" || sOldTaskName != xName.Value)
            {
                initTask(xName.Value);
                information(LANG.task_log_name_change_2p, sOldTaskName, xName.Value);
            }
            else
            {
                initTask(sOldTaskName);
            }

            information(LANG.task_log_loading_1p, xName.Value);

            XElement xOn = n.Element(Languages.getTextLower(LANG.func_adjective_on));

            // Missing on and off elements fall back to 00:04 and 23:59, the same values as the
            // field defaults.
            setOnTime(xOn != null ? xOn.Value : "00:04");

            XElement xOff = n.Element(Languages.getTextLower(LANG.func_adjective_off));

            setOffTime(xOff != null ? xOff.Value : "23:59");

            XElement xImpLevel = n.Element(Languages.getTextLower(LANG.func_noun_log_importance));
            XElement xDailyLog = n.Element(Languages.getTextLower(LANG.func_adjective_daily));

            // A missing daily element leaves the current setting unchanged. A value that
            // bool.Parse rejects, such as "yes", turns the daily log off.
            if (xDailyLog != null)
            {
                try
                {
                    setDailyLog(bool.Parse(xDailyLog.Value));
                }
                catch
                {
                    setDailyLog(false);
                }
            }

            // Each handler receives the task name before it imports its own section.
            oInputs.setTaskName(getName());
            oInputs.importFromXML(n.Element(Languages.getTextLower(LANG.func_noun_inputs)));
            oProcesses.setTaskName(getName());
            oProcesses.importFromXML(n.Element(Languages.getTextLower(LANG.func_noun_processes)));
            oOutputs.setTaskName(getName());
            oOutputs.importFromXML(n.Element(Languages.getTextLower(LANG.func_noun_outputs)));

            // Applied after the handlers are imported, so the override below also pushes the level
            // onto the IPOs that were just loaded.
            if (xImpLevel != null)
            {
                setLoggingPriorityLevel((LogPriority)MireTra.Agnostic.FATypeConversionFunctions.stringValueToEnum(xImpLevel.Value, typeof(LogPriority)));
            }

            information(LANG.task_log_loaded_1p, xName.Value);
        }

        //task error flagging
        public void setErrored()
        {
            // Cleared by processTaskType each time the task starts or starts only its worker.
            bErrored = true;
        }

        public void resetErrored()
        {
            bErrored = false;
        }

        public bool isErrored()
        {
            return bErrored;
        }

        //override to set thread name
        public override void setThreadName()
        {
            if (!isThreadNameSet())
            {
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = this.GetType().Name + " : " + getName();
                }

                threadNameSet();
            }
        }

        //thread count for logging
        public int getTotalThreadCount()
        {
            // Adds a fixed 3 to the combined IPO count of the three handlers.
            return getInputHandler().getIPOCount() + getProcessHandler().getIPOCount() + getOutputHandler().getIPOCount() + 3;
        }

        //daily check up
        protected void dailyCheck()
        {
            MireTra.Native.Tasks.FATaskHandler.dailyCheck(); //static method does not need instantiating

            if (FATaskHandler.prepper() == true)
            {
                addPrepperOutput();
            }
            else
            {
                removePrepperOutput();
            }
        }

        private void addPrepperOutput()
        {
            // Only one prepper is added. Repeated calls while the state is unchanged do nothing
            // and log nothing.
            if (getOutputHandler().hasPrepper() == false)
            {
                important(LANG.is_not_licenced);
                getOutputHandler().addPepper(new FAOutput_Prepper(this));
            }
        }

        private void removePrepperOutput()
        {
            // The prepper is kept while prepperCommand() reports true, even after prepper() turns
            // false.
            if (getOutputHandler().hasPrepper() == true && getOutputHandler().prepperCommand() == false)
            {
                important(LANG.is_licenced);
                getOutputHandler().remPrepper();
            }
        }

        /// <summary>
        /// The level is set on the task and on all three handlers, so a single call changes logging
        /// for the whole task.
        /// </summary>
        public override void setLoggingPriorityLevel(LogPriority p)
        {
            base.setLoggingPriorityLevel(p);
            oInputs.setLoggingPriorityLevel(p);
            oOutputs.setLoggingPriorityLevel(p);
            oProcesses.setLoggingPriorityLevel(p);
        }

        public void setTotalMemoryLimit(ulong m)
        {
            lTotalFileMemoryLimit = m;
        }

        public ulong getTotalMemoryLimit()
        {
            return lTotalFileMemoryLimit;
        }

        public ulong getCurrentMemoryUsage()
        {
            return lCurrentFileMemoryUsage;
        }

        /// <summary>
        /// The comparison is strictly greater than, so usage equal to the limit does not count as
        /// over.
        /// </summary>
        public bool isTaskUsingMoreThanLimit()
        {
            return lCurrentFileMemoryUsage > lTotalFileMemoryLimit;
        }

        /// <summary>
        /// The comparison avoids unsigned underflow. For example, a limit of 128,000,000 and usage
        /// of 100,000,000 give 28,000,000, while any usage at or above the limit gives 0.
        /// </summary>
        public ulong getRemainingFreeMemory()
        {
            if (getCurrentMemoryUsage() < getTotalMemoryLimit())
            {
                return getTotalMemoryLimit() - getCurrentMemoryUsage();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// There are no bounds checks. Raises come from removeReadyInputFiles, and lowering comes
        /// from freeFileMemoryFromOutputs, which depends on the outputs reporting the released
        /// amount.
        /// </summary>
        public void fileMemUp(ulong m)
        {
            lCurrentFileMemoryUsage = lCurrentFileMemoryUsage + m;
        }

        public void fileMemDown(ulong m)
        {
            lCurrentFileMemoryUsage = lCurrentFileMemoryUsage - m;
        }

        //getters and setters
        public bool isIgnoringStop()
        {
            return bIgnoringStop;
        }

        protected void setIgnoringStop(bool s)
        {
            bIgnoringStop = s;
        }

        public bool isSetToPurge()
        {
            return bPurge;
        }

        public void setPurge(bool p)
        {
            bPurge = p;
        }

        /// <summary>
        /// Only raises the purge request, and the folder is deleted on a later worker pass. With
        /// bOnlyIfNoConfig set, nothing happens and false is returned when a file named config.spc
        /// exists in the config folder.
        /// </summary>
        public bool purgeProcessingFolder(bool bOnlyIfNoConfig)
        {
            if (bOnlyIfNoConfig == true)
            {
                FileInfo oConfig = new FileInfo(MireTra.Agnostic.File.FAFileFunctions.appendSubPaths(getConfigFolder(), "config.spc"));

                if (oConfig.Exists == true)
                {
                    return false;
                }
            }

            setPurge(true);
            return true;
        }

        /// <summary>
        /// Expects "H:M". Text that does not split into exactly two parts on ':' is ignored.
        /// Non-numeric parts throw from Int32.Parse, and an hour above 23 or a minute above 59
        /// throws from the DateTime constructor. Today's date is used, but only the time of day
        /// matters later; for example, "7:30" gives 07:30.
        /// </summary>
        public void setOnTime(string s)
        {
            string[] sOn = s.Split(Convert.ToChar(":"));
            if (sOn != null && sOn.Length == 2)
            {
                dtOn = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, Int32.Parse(sOn[0]), Int32.Parse(sOn[1]), 0);//seconds aren't needed
            }
        }

        /// <summary>
        /// startTaskOnly starts the worker without the IPOs, so even a stopped task gets a loop
        /// pass that reaches the delete branch. If the worker is already started, the flags alone
        /// take effect on its next pass.
        /// </summary>
        public void setForDeletion(bool bCleanUpOnDeletion)
        {
            setCleanUpOnDeletion(bCleanUpOnDeletion);
            setToDelete();
            startTaskOnly();
        }

        protected void setToDelete()
        {
            bDeleteTask = true;
        }

        protected void setCleanUpOnDeletion(bool d)
        {
            bCleanUp = d;
        }

        protected bool isSetToDelete()
        {
            return bDeleteTask;
        }

        protected bool getCleanUpOnDeletion()
        {
            return bCleanUp;
        }

        public DateTime getOnTime()
        {
            return dtOn;
        }

        public string getOnTimeAsString()
        {
            // Parts are not zero-padded, so 00:04 is written as "0:4", which setOnTime parses back
            // to the same time.
            return dtOn.Hour.ToString() + ":" + dtOn.Minute.ToString();
        }

        public void setOffTime(string s)
        {
            string[] sOff = s.Split(Convert.ToChar(":"));
            if (sOff != null && sOff.Length == 2)
            {
                dtOff = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, Int32.Parse(sOff[0]), Int32.Parse(sOff[1]), 0);//seconds aren't needed
            }
        }

        public DateTime getOffTime()
        {
            return dtOff;
        }

        public string getOffTimeAsString()
        {
            return dtOff.Hour.ToString() + ":" + dtOff.Minute.ToString();
        }

        /// <summary>
        /// Compares local wall-clock hour and minute. The off minute is inclusive and the on minute
        /// starts the working time. Equal on and off times mean the task is never off.
        /// </summary>
        public bool isOffTime()
        {
            bool bOff = false;
            int iHour = System.DateTime.Now.Hour;
            int iMinute = System.DateTime.Now.Minute;

            //off and on the same means the task is never off
            if (getOffTime().TimeOfDay == getOnTime().TimeOfDay)
            {
                bOff = false;
            }
            else if (getOffTime().TimeOfDay > getOnTime().TimeOfDay)
            {
                // Normal window, e.g. on 08:00 and off 18:00. At 18:00 bPastOff is true and at
                // 07:59 bBeforeOn is true, so both are off time, while 12:00 is working time.
                bool bPastOff = getOffTime().Hour < iHour || (getOffTime().Hour == iHour && getOffTime().Minute <= iMinute);
                bool bBeforeOn = getOnTime().Hour > iHour || (getOnTime().Hour == iHour && getOnTime().Minute > iMinute);

                if (bPastOff || bBeforeOn)
                {
                    bOff = true;
                }
            }
            else
            {
                // The window crosses midnight, e.g. on 22:00 and off 06:00. At 10:00 both flags
                // are true, so it is off time. At 23:00 bBeforeOn is false and at 03:00 bPastOff
                // is false, so both are working time.
                bool bPastOff = getOffTime().Hour < iHour || (getOffTime().Hour == iHour && getOffTime().Minute <= iMinute);
                bool bBeforeOn = getOnTime().Hour > iHour || (getOnTime().Hour == iHour && getOnTime().Minute > iMinute);

                if (bPastOff && bBeforeOn)
                {
                    bOff = true;
                }
            }
            return bOff;
        }

        private XElement exportInputsToXML()
        {
            information(LANG.task_log_exporting_inputs_1p, getInputHandler().getInputCount().ToString());
            return exportIPOToXML(getInputHandler(), Languages.getTextLower(LANG.func_noun_inputs));
        }

        private XElement exportProcessesToXML()
        {
            information(LANG.task_log_exporting_processes_1p, getProcessHandler().getProcessCount().ToString());
            return exportIPOToXML(getProcessHandler(), Languages.getTextLower(LANG.func_noun_processes));
        }

        private XElement exportOutputsToXML()
        {
            information(LANG.task_log_exporting_outputs_1p, getOutputHandler().getOutputCount().ToString());
            return exportIPOToXML(getOutputHandler(), Languages.getTextLower(LANG.func_noun_outputs));
        }

        /// <summary>
        /// Each IPO writes its own element, in index order, under a root named by sRoot. This order
        /// is the order importFromXML reads them back.
        /// </summary>
        private XElement exportIPOToXML(FAIPOHandler h, string sRoot)
        {
            XElement oIPOHandler = new XElement(sRoot);

            for (int i = 0; i < h.getIPOCount(); i++)
            {
                oIPOHandler.Add(h.getIPO(i).exportToXML());
            }

            return oIPOHandler;
        }

        /// <summary>
        /// Looks the name up across inputs, then processes, then outputs. Returns null when nothing
        /// matches.
        /// </summary>
        public XElement getIPOLog(string sIPOName, int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            FAIPO oIPO = getIPOByName(sIPOName);

            if (oIPO != null)
            {
                return oIPO.getLog(iLinesFromBottom, importance);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The input, output and process variants all use the same search across all three stages.
        /// If a name exists in more than one stage, the earliest stage's IPO is returned, whichever
        /// variant is called.
        /// </summary>
        public XElement getInputLog(string sInputName, int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            return getIPOLog(sInputName, iLinesFromBottom, importance);
        }

        public XElement getOutputLog(string sOutputName, int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            return getIPOLog(sOutputName, iLinesFromBottom, importance);
        }

        public XElement getProcessLog(string sProcessName, int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            return getIPOLog(sProcessName, iLinesFromBottom, importance);
        }

        /// <summary>
        /// Opens the named file from the log folder as a log-capable file. Any failure, such as a
        /// missing file, returns null instead of throwing.
        /// </summary>
        public XElement getFileLog(string sFileLog, int iLinesFromBottom = -1, params LogPriority[] importance)
        {
            try
            {
                FAFileType oLog = new FAFileType(sFileLog, "", getLogFolder(), true);
                return oLog.getLog(iLinesFromBottom, importance);
            }
            catch
            {
                return null;
            }
        }

        public string[] getAllIPONames()
        {
            List<string> tNames = new List<string>();
            tNames.AddRange(oInputs.getIPONames());
            tNames.AddRange(oProcesses.getIPONames());
            tNames.AddRange(oOutputs.getIPONames());
            return tNames.ToArray();
        }

        /// <summary>
        /// The first match wins in the order inputs, processes, outputs. Returns null when no stage
        /// has the name.
        /// </summary>
        public FAIPO getIPOByName(string sName)
        {
            FAInput oInput = oInputs.getInputByName(sName);

            if (oInput == null)
            {
                FAProcess oProcess = oProcesses.getProcessByName(sName);

                if (oProcess == null)
                {
                    return oOutputs.getOutputByName(sName);
                }

                return oProcess;
            }

            return oInput;
        }

        //removes old processing folders left by earlier tasks of the same name
        private FALogLine[] removeExtraTaskIfExists(string sName)
        {
            List<FALogLine> lLinesToLog = new List<FALogLine>();
            String sNewPath = MireTra.Agnostic.File.FAFileFunctions.appendSubPaths(getProcessingFolder(), sName);

            try
            {
                MireTra.Agnostic.File.FAFileFunctions.deleteSubFolders(sNewPath, false);

                for (int i = 1; i < 11; i++)
                {
                    try
                    {
                        DirectoryInfo oFullPathExists = new DirectoryInfo(MireTra.Agnostic.File.FAFileFunctions.getNextUniquePathIteration(sNewPath, i));

                        MireTra.Agnostic.File.FAFileFunctions.deleteSubFolders(oFullPathExists.FullName, false);
                    }
                    catch (Exception y)
                    {
                        lLinesToLog.Add(new FALogLine(LogPriority.WARNING, Languages.getTextFormatted(LANG.dev_log_message_1p, y.Message)));
                        lLinesToLog.Add(new FALogLine(LogPriority.DEVELOPMENT, Languages.getTextFormatted(LANG.dev_log_stack_1p, y.StackTrace)));
                    }
                }
            }
            catch (Exception e)
            {
                lLinesToLog.Add(new FALogLine(LogPriority.WARNING, Languages.getTextFormatted(LANG.dev_log_message_1p, e.Message)));
                lLinesToLog.Add(new FALogLine(LogPriority.DEVELOPMENT, Languages.getTextFormatted(LANG.dev_log_stack_1p, e.StackTrace)));
            }

            return lLinesToLog.ToArray();
        }

        /// <summary>
        /// Returns the name unchanged when no folder exists under it. Otherwise it returns the last
        /// folder name of the unique path that getUniquePath builds, which becomes the task's new
        /// name.
        /// </summary>
        private string renameTaskIfExists(string sName)
        {
            String sNewPath = MireTra.Agnostic.File.FAFileFunctions.appendSubPaths(getProcessingFolder(), sName);
            sNewPath = MireTra.Agnostic.File.FAFileFunctions.appendFolderSlashes(sNewPath);

            DirectoryInfo oFullPathExists = new DirectoryInfo(sNewPath);

            if (oFullPathExists.Exists == false)
            {
                return sName;
            }
            else
            {
                sNewPath = MireTra.Agnostic.File.FAFileFunctions.getUniquePath(sNewPath);
                DirectoryInfo oNew = new DirectoryInfo(sNewPath);
                return oNew.Name;
            }
        }

        //task setup
        private void initTask(string sName, bool bIsReserved = false)
        {
            if (sName == null || sName.Length == 0)
            {
                throw new FAError_ParamCannotBeEmpty(LANG.func_noun_task_name);
            }

            setName(sName);
            createProcessingFolder();
            initLog(getName(), getLogFolder(), Languages.getText(LANG.func_noun_task));
            information(LANG.task_log_created_1p, sName);
            information(LANG.task_log_proc_folder_1p, getBaseFolder());
            addIPOLimits();
        }

        //processing specifics

        public string getBaseFolder()
        {
            return sProcessFolder;
        }

        /// <summary>
        /// Pending, log and config paths are subfolders of the task folder. Only the pending one is
        /// created by createProcessingFolder, and exportToXML creates the config folder when it
        /// saves.
        /// </summary>
        public string getPendingFolder()
        {
            return sProcessFolder + Languages.getText(LANG.func_noun_temp);
        }

        public string getLogFolder()
        {
            return sProcessFolder + Languages.getText(LANG.func_noun_log);
        }

        public string getConfigFolder()
        {
            return sProcessFolder + Languages.getText(LANG.func_noun_config);
        }

        /// <summary>
        /// Sets the base task folder, not the pending subfolder, and adds a trailing backslash so
        /// the subfolder paths join correctly.
        /// </summary>
        private void setPendingFolder(string sProc)
        {
            sProcessFolder = sProc;

            if (!sProcessFolder.EndsWith("\\"))
            {
                sProcessFolder = sProcessFolder + "\\";
            }
        }

        /// <summary>
        /// Creates the service's special folder and its tasks subfolder when missing on every call,
        /// so the returned path exists even after a purge. CreateSubdirectory also succeeds when
        /// the folder is already there.
        /// </summary>
        public static string getProcessingFolder()
        {
            DirectoryInfo oThisPath = new DirectoryInfo(MireTra.Agnostic.File.FAFileFunctions.getSpecialFolder(MireTra_Flavour_Detail.getServiceName()));

            if (!oThisPath.Exists)
            {
                oThisPath.Create();
            }

            oThisPath = oThisPath.CreateSubdirectory(Languages.getText(LANG.func_noun_tasks));

            return oThisPath.ToString();
        }

        /// <summary>
        /// The task folder uses the file-system-safe form of the name, which can differ from
        /// getName(). Exceptions are rethrown to the caller.
        /// </summary>
        public void createProcessingFolder()
        {
            try
            {
                DirectoryInfo oThisPath = new DirectoryInfo(getProcessingFolder());

                string sTaskFolder = FAFormatter.makeFileSystemSafe(getName());

                oThisPath = oThisPath.CreateSubdirectory(sTaskFolder);
                setPendingFolder(oThisPath.ToString());
                oThisPath = oThisPath.CreateSubdirectory(Languages.getText(LANG.func_noun_temp));
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Recursively deletes the whole task folder, including its pending, log and config
        /// subfolders. Exceptions propagate; the delete and purge branches of workingWhileLoop
        /// swallow them.
        /// </summary>
        public void cleanUp()
        {
            try
            {
                DirectoryInfo oThisPath = new DirectoryInfo(getProcessingFolder() + "\\" + FAFormatter.makeFileSystemSafe(getName()));
                oThisPath.Delete(true);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //name
        public void setName(string n)
        {
            sTaskName = n;
        }

        public string getName()
        {
            return sTaskName;
        }

        //restarting IPOs
        public void restartBadIPOs()
        {
            restartBadInputs();
            restartBadProcesses();
            restartBadOutputs();
        }

        /// <summary>
        /// Every errored input is restarted by index, and the bad count is then reset to 0, so the
        /// next healthCheck logs again if any input still reports bad.
        /// </summary>
        public void restartBadInputs()
        {
            for (int i = 0; i < oInputs.getInputCount(); i++)
            {
                if (oInputs.getInput(i).isError())
                {
                    restartBadInput(i);
                }
            }

            iBadCountInputs = 0;
        }

        public void restartBadProcesses()
        {
            for (int i = 0; i < oProcesses.getProcessCount(); i++)
            {
                if (oProcesses.getProcess(i).isError())
                {
                    restartBadProcess(i);
                }
            }

            iBadCountProcesses = 0;
        }

        public void restartBadOutputs()
        {
            for (int i = 0; i < oOutputs.getOutputCount(); i++)
            {
                if (oOutputs.getOutput(i).isError())
                {
                    restartBadOutput(i);
                }
            }

            iBadCountOutputs = 0;
        }

        /// <summary>
        /// The restart is logged at trivial level before the call and at information level after
        /// it, so a restart that throws leaves only the attempt in the log.
        /// </summary>
        public void restartBadInput(int i)
        {
            trivial(LANG.task_log_ipo_restart_attempt_2p, Languages.getText(LANG.func_noun_input), oInputs.getInput(i).getName());
            oInputs.getInput(i).restart();
            information(LANG.task_log_ipo_restarted_2p, Languages.getText(LANG.func_noun_input), oInputs.getInput(i).getName());
        }

        public void restartBadProcess(int i)
        {
            trivial(LANG.task_log_ipo_restart_attempt_2p, Languages.getText(LANG.func_noun_process), oProcesses.getProcess(i).getName());
            oProcesses.getProcess(i).restart();
            information(LANG.task_log_ipo_restarted_2p, Languages.getText(LANG.func_noun_process), oProcesses.getProcess(i).getName());
        }

        public void restartBadOutput(int i)
        {
            trivial(LANG.task_log_ipo_restart_attempt_2p, Languages.getText(LANG.func_noun_output), oOutputs.getOutput(i).getName());
            oOutputs.getOutput(i).restart();
            information(LANG.task_log_ipo_restarted_2p, Languages.getText(LANG.func_noun_output), oOutputs.getOutput(i).getName());
        }

        public void serverToTaskInterface()
        {
            outputsToServer();
        }

        /// <summary>
        /// For each non-errored server batch output, its ready batch paths are moved into task
        /// variables, where getReadyServerOutFiles reads them. The output is then asked to delete
        /// the batches named in the deletion variables. bServerDeleteCommandIssued holds only the
        /// last such output's answer; enforceIPOLimits allows one server batch output.
        /// </summary>
        public void outputsToServer()
        {
            bool bServerDeleteCommandIssued = false;

            //process server outputs
            FAOutput[] oOutputs = getOutputHandler().getAllOutputs();

            foreach (FAOutput o in oOutputs)
            {
                if (!o.isError() && MireTra.Agnostic.FATypeConversionFunctions.typesMatch(o.GetType(), typeof(FAOutput_ServerBatch))) //output is ready
                {
                    FAVariable[] lFAServerBatchReadyVariables = ((FAOutput_ServerBatch)o).removeAllServerBatchPaths();

                    foreach (FAVariable v in lFAServerBatchReadyVariables)
                    {
                        addVariable(v);
                    }

                    bServerDeleteCommandIssued = ((FAOutput_ServerBatch)o).deleteServerBatches(getAllVariablesWithName(LANG.func_var_server_batch_path_deletion));
                }
            }

            // The deletion variables are removed only when no output is in error and the delete
            // was issued. Otherwise they stay and the deletion is retried on the next pass.
            if (getOutputHandler().getAllErrorOutputCount() == 0)
            {
                if (bServerDeleteCommandIssued == true)
                { 
                    //to ensure that nothing fails they all need deleting in one transaction to be exact
                    //this is why they are stored in an array because all need to pass previous deletion
                    deleteAllVariablesWithName(LANG.func_var_server_batch_path_deletion);
                }
            }
        }

        /// <summary>
        /// Each handler's detail is logged only when its bad count changes since the last check, so
        /// a persistent error is not logged on every pass. The process handler is null-checked
        /// here; the other two are not.
        /// </summary>
        public void healthCheck()
        {
            FAStackLogger.testStack();

            //special cases where inputs and outputs are not reporting what went wrong
            int iCurrentBadInputs = oInputs.getLastBadIPOCount();
            if (iCurrentBadInputs != iBadCountInputs)
            {
                iBadCountInputs = iCurrentBadInputs;
                healthCheckInputs();
            }

            int iCurrentBadOutputs = oOutputs.getLastBadIPOCount();
            if (iCurrentBadOutputs != iBadCountOutputs)
            {
                iBadCountOutputs = iCurrentBadOutputs;
                healthCheckOutputs();
            }

            if (oProcesses != null)
            {
                int iCurrentBadProcesses = oProcesses.getLastBadIPOCount();
                if (iCurrentBadProcesses != iBadCountProcesses)
                {
                    iBadCountProcesses = iCurrentBadProcesses;
                    healthCheckProcesses();
                }
            }
        }

        /// <summary>
        /// Every stored error message and stack trace of each input is logged. For a reserved task,
        /// errored inputs have their errors cleared after logging. If every input is in error, an
        /// error line is logged; with no inputs both counts are 0, which also matches.
        /// </summary>
        private void healthCheckInputs()
        {
            FAInput[] p = oInputs.getAllInputs();

            for (int i = 0; i < p.Length; i++)
            {
                for (int iErrorCount = 0; iErrorCount < p[i].getErrorCount(); iErrorCount++)
                {
                    warning(LANG.task_ipo_in_error_3p, p[i].getType(), p[i].getName(), p[i].getErrorMessage(iErrorCount));
                    development(LANG.task_ipo_in_error_stack_1p, p[i].getErrorTrace(iErrorCount));
                }
                if (isReserved() == true && p[i].isError())
                {
                    oInputs.clearErrorsFromIPO(i);
                }
            }

            if (oInputs.getInputCount() == oInputs.getAllErrorInputCount())
            {
                error(LANG.task_all_ipo_error_1p, Languages.getText(LANG.func_noun_inputs));
            }
        }

        /// <summary>
        /// Same logic as healthCheckInputs, applied to the process handler.
        /// </summary>
        private void healthCheckProcesses()
        {
            FAProcess[] p = oProcesses.getAllProcesses();

            for (int i = 0; i < p.Length; i++)
            {
                for (int iErrorCount = 0; iErrorCount < p[i].getErrorCount(); iErrorCount++)
                {
                    warning(LANG.task_ipo_in_error_3p, p[i].getType(), p[i].getName(), p[i].getErrorMessage(iErrorCount));
                    development(LANG.task_ipo_in_error_stack_1p, p[i].getErrorTrace(iErrorCount));
                }
                if (isReserved() == true && p[i].isError())
                {
                    oProcesses.clearErrorsFromIPO(i);
                }
            }

            if (oProcesses.getProcessCount() == oProcesses.getAllErrorProcessesCount())
            {
                error(LANG.task_all_ipo_error_1p, Languages.getText(LANG.func_noun_processes));
            }
        }

        /// <summary>
        /// Same logic as healthCheckInputs, applied to the output handler.
        /// </summary>
        private void healthCheckOutputs()
        {
            FAOutput[] p = oOutputs.getAllOutputs();

            for (int i = 0; i < p.Length; i++)
            {
                for (int iErrorCount = 0; iErrorCount < p[i].getErrorCount(); iErrorCount++)
                {
                    warning(LANG.task_ipo_in_error_3p, p[i].getType(), p[i].getName(), p[i].getErrorMessage(iErrorCount));
                    development(LANG.task_ipo_in_error_stack_1p, p[i].getErrorTrace(iErrorCount));
                }
                if (isReserved() == true && p[i].isError())
                {
                    oOutputs.clearErrorsFromIPO(i);
                }
            }

            if (oOutputs.getOutputCount() == oOutputs.getAllErrorOutputCount())
            {
                error(LANG.task_all_ipo_error_1p, Languages.getText(LANG.func_noun_outputs));
            }
        }

        //input handling
        public void setInput(FAInputHandler i)
        {
            oInputs = i;
            oInputs.setTaskName(getName());
            information(LANG.task_inputs_set_1p, oInputs.getInputCount().ToString());
            int iSize = oInputs.getInputCount();

            for (int x = 0; x < iSize; x++)
            {
                information(LANG.task_inputs_name_type_3p, x.ToString(), oInputs.getInput(x).getName(), oInputs.getInput(x).GetType().Name);
            }
        }

        public FAInputHandler getInputHandler()
        {
            return oInputs;
        }

        //output handling
        public void setOutput(FAOutputHandler o)
        {
            oOutputs = o;
            oOutputs.setTaskName(getName());
            information(LANG.task_outputs_set_1p, oOutputs.getOutputCount().ToString());
            int iSize = oOutputs.getOutputCount();

            for (int x = 0; x < iSize; x++)
            {
                information(LANG.task_outputs_name_type_3p, x.ToString(), oOutputs.getOutput(x).getName(), oOutputs.getOutput(x).GetType().Name);
            }
        }

        public FAOutputHandler getOutputHandler()
        {
            return oOutputs;
        }

        //process handling
        public void setProcess(FAProcessHandler p)
        {
            // A null handler is ignored and the current process handler is kept.
            if (p == null)
            {
                return;
            }

            oProcesses = p;
            oProcesses.setTaskName(getName());
            information(LANG.task_process_set_1p, oProcesses.getProcessCount().ToString());
            int iSize = oProcesses.getProcessCount();

            for (int x = 0; x < iSize; x++)
            {
                information(LANG.task_process_name_type_3p, x.ToString(), oProcesses.getProcess(x).getName(), oProcesses.getProcess(x).GetType().Name);
            }
        }

        public FAProcessHandler getProcessHandler()
        {
            return oProcesses;
        }

        //files
        public String[] getReadyServerOutFiles()
        {
            return MireTra.Native.Utility.FATypeConversionFunctions.convertVariableArrayToValueArray(getAllVariablesWithName(LANG.func_var_server_batch_path));
        }

        /// <summary>
        /// Moves a batch from ready to pending deletion. outputsToServer later passes the deletion
        /// variables to the server batch output and clears them once no output is in error.
        /// </summary>
        public void deleteReadyServerOutFile(string sBatch)
        {
            deleteVariableWithNameAndValue(LANG.func_var_server_batch_path, sBatch);
            addVariable(new FAVariable(LANG.func_var_server_batch_path_deletion, sBatch));
        }

        //batch handling
        public FAFileType[] processBatchEscrowTransaction(FAFileType[] files)
        {
            List<FAFileType> lReadyFiles = new List<FAFileType>(files.Length);//makes for efficient adding of files

            if (files != null && files.Length > 0)
            {
                trivial(LANG.task_log_proc_escrow_count_1p, files.Length.ToString());
            }

            foreach (FAFileType oFile in files)
            {
                if (oFile.isPartOfBatch()) //something has a parent batch
                {
                    oToProcessBatchHandler.addFilesToBatch(oFile);
                    trivial(LANG.task_log_proc_escrow_batch_file_1p, oFile.getID());
                }
                else //nothing there
                {
                    lReadyFiles.Add(oFile);
                    trivial(LANG.task_log_proc_escrow_non_batch_file_1p, oFile.getID());
                }
            }

            lReadyFiles.AddRange(oToProcessBatchHandler.getReadyBatches()); //get all ready batches and add to the ready files

            if (lReadyFiles.Count > 0)
            {
                trivial(LANG.task_log_proc_escrow_ready_count_1p, lReadyFiles.Count.ToString());
            }

            return lReadyFiles.ToArray();
        }

        /// <summary>
        /// Same as the process escrow but uses the separate output escrow, so batches held for
        /// output never mix with those held for processing.
        /// </summary>
        public FAFileType[] outputBatchEscrowTransaction(FAFileType[] files)
        {
            List<FAFileType> lReadyFiles = new List<FAFileType>(files.Length);//makes for efficient adding of files

            if (files != null && files.Length > 0)
            {
                trivial(LANG.task_log_out_escrow_count_1p, files.Length.ToString());
            }

            foreach (FAFileType oFile in files)
            {
                if (oFile.isPartOfBatch()) //something has a parent batch
                {
                    oToOutputBatchHandler.addFilesToBatch(oFile);
                    trivial(LANG.task_log_out_escrow_batch_file_1p, oFile.getID());
                }
                else //nothing there
                {
                    lReadyFiles.Add(oFile);
                    trivial(LANG.task_log_out_escrow_non_batch_file_1p, oFile.getID());
                }
            }

            lReadyFiles.AddRange(oToOutputBatchHandler.getReadyBatches()); //get all ready batches and add to the ready files

            if (lReadyFiles.Count > 0)
            {
                trivial(LANG.task_log_out_escrow_ready_count_1p, lReadyFiles.Count.ToString());
            }

            return lReadyFiles.ToArray();
        }

        //get the number of batches for each side
        public int getOutputEscrowBatchCount()
        {
            return oToOutputBatchHandler.getBatchCount();
        }

        public int[] getOutputEscrowBatchSizes()
        {
            return oToOutputBatchHandler.getBatchSizes();
        }

        public int getProcessEscrowBatchCount()
        {
            return oToProcessBatchHandler.getBatchCount();
        }

        public int[] getProcessEscrowBatchSizes()
        {
            return oToProcessBatchHandler.getBatchSizes();
        }

        //input processing
        private void moveFilesFromInputToProcess()
        {
            // Pulling from the inputs also adds their sizes to the memory usage. Newly released
            // files are appended after any delayed ones, so older files are offered first.
            lToProcesses.AddRange(processBatchEscrowTransaction(removeReadyInputFiles()));

            FAFileType[] oFiles = lToProcesses.ToArray();

            // The list is emptied before fileIn, so afterwards it holds only the files that the
            // process handler handed back this time.
            lToProcesses.Clear();

            foreach (FAFileType oFile in oFiles)
            {
                important(LANG.task_log_file_to_process_1p, oFile.getOriginalFileName());
            }

            //sent files back out if some failed to input - otherwise still delayed
            oFiles = oProcesses.fileIn(oFiles);

            if (oFiles != null && oFiles.Length > 0)
            {
                lToProcesses.AddRange(oFiles);

                warning(LANG.task_log_process_handler_busy);
            }
        }

        private void moveFilesFromProcessToOutput()
        {
            // Moves files from processes to outputs. tryToGetOriginalFileName is used here for
            // logging, where the input path uses getOriginalFileName.
            lToOutputs.AddRange(outputBatchEscrowTransaction(removeReadyProcessFiles()));

            FAFileType[] oFiles = lToOutputs.ToArray();

            lToOutputs.Clear();

            foreach (FAFileType oFile in oFiles)
            {
                important(LANG.task_log_file_to_output_1p, oFile.tryToGetOriginalFileName());
            }

            //sent files back out if some failed to input
            oFiles = oOutputs.fileIn(oFiles);

            if (oFiles != null && oFiles.Length > 0)
            {
                lToOutputs.AddRange(oFiles);

                warning(LANG.task_log_output_handler_busy);
            }
        }

        /// <summary>
        /// Used when the task has no processes. Input files go through the output escrow and, like
        /// process results, share lToOutputs as their delay list.
        /// </summary>
        private void moveFilesFromInputToOutput()
        {
            lToOutputs.AddRange(outputBatchEscrowTransaction(removeReadyInputFiles()));

            FAFileType[] oFiles = lToOutputs.ToArray();

            lToOutputs.Clear();

            foreach (FAFileType oFile in oFiles)
            {
                important(LANG.task_log_file_to_output_1p, oFile.tryToGetOriginalFileName());
            }

            //sent files back out if some failed to input
            oFiles = oOutputs.fileIn(oFiles);

            if (oFiles != null && oFiles.Length > 0)
            {
                lToOutputs.AddRange(oFiles);

                warning(LANG.task_log_output_handler_busy);
            }
        }

        private bool filesDelayedReadyForProcess()
        {
            return lToProcesses.Count > 0;
        }

        private bool filesDelayedReadyForOutput()
        {
            return lToOutputs.Count > 0;
        }

        private FAFileType[] removeReadyProcessFiles()
        {
            // The post-ready flag is reset only when files actually came out, so an empty fetch
            // leaves it set and the fetch is tried again on the next pass.
            if (oProcesses.isPostReady())
            {
                FAFileType[] oFiles = oProcesses.fileOut();

                if (oFiles.Length > 0)
                {
                    oProcesses.resetPostReady();

                    foreach (FAFileType oFile in oFiles)
                    {
                        important(LANG.task_log_file_from_process_1p, oFile.getOriginalFileName());
                    }
                }

                return oFiles;
            }

            return new FAFileType[0];
        }

        private FAFileType[] removeReadyInputFiles()
        {
            // Same as removeReadyProcessFiles, and also charges the files to the memory budget.
            // For example, files of 1,000 and 2,500 raise usage by 3,500. Files from processes are
            // not charged again.
            if (oInputs.isReady())
            {
                FAFileType[] oFiles = oInputs.fileOut();

                if (oFiles.Length > 0)
                {
                    oInputs.resetReady();

                    ulong lSize = 0;

                    foreach (FAFileType oFile in oFiles)
                    {
                        lSize = lSize + oFile.getLongFileSize();
                        important(LANG.task_log_file_from_input_1p, oFile.getOriginalFileName());
                    }

                    fileMemUp(lSize);
                }

                return oFiles;
            }

            return new FAFileType[0];
        }

        public void setRunning(bool b)
        {
            bRunningIPOs = b;
        }

        public bool isSetToStart()
        {
            return bSetToStart;
        }

        public void setToStart(bool b)
        {
            bSetToStart = b;
        }

        public bool isSetToStop()
        {
            return bSetToStop;
        }

        public void setToStop(bool b)
        {
            bSetToStop = b;
        }

        /// <summary>
        /// Lists each handler whose own thread is not stopped and each IPO still running, logging
        /// the count first and then each type name. The process handler is null-checked; the input
        /// and output handlers are not.
        /// </summary>
        private void logRunningIPOS()
        {
            List<string> lIPONames = new List<string>();

            if (getInputHandler().isStopped() == false)
            {
                lIPONames.Add(getInputHandler().GetType().FullName);
            }

            int iHandlers = getInputHandler().getIPOCount();

            for (int i = 0; i < iHandlers; i++)
            {
                if (getInputHandler().getIPO(i).isRunning() == true)
                {
                    lIPONames.Add(getInputHandler().getIPO(i).GetType().FullName);
                }
            }

            if (getProcessHandler() != null)
            {
                if (getProcessHandler().isStopped() == false)
                {
                    lIPONames.Add(getProcessHandler().GetType().FullName);
                }

                iHandlers = getProcessHandler().getIPOCount();

                for (int i = 0; i < iHandlers; i++)
                {
                    if (getProcessHandler().getIPO(i).isRunning() == true)
                    {
                        lIPONames.Add(getProcessHandler().getIPO(i).GetType().FullName);
                    }
                }
            }

            if (getOutputHandler().isStopped() == false)
            {
                lIPONames.Add(getOutputHandler().GetType().FullName);
            }

            iHandlers = getOutputHandler().getIPOCount();

            for (int i = 0; i < iHandlers; i++)
            {
                if (getOutputHandler().getIPO(i).isRunning() == true)
                {
                    lIPONames.Add(getOutputHandler().getIPO(i).GetType().FullName);
                }
            }

            information(LANG.task_ipos_still_running_1p, lIPONames.Count.ToString());

            foreach (string s in lIPONames.ToArray())
            {
                information(LANG.task_ipo_running_1p, s);
            }
        }

        /// <summary>
        /// Short-circuits, so outputs and processes are not asked while an input is still running.
        /// </summary>
        private bool allIPOsStopped()
        {
            return allInputsStopped() && allProcessesStopped() && allOutputsStopped();
        }

        private bool allInputsStopped()
        {
            return getInputHandler().areAllIPOsStopped();
        }

        private bool allProcessesStopped()
        {
            return getProcessHandler().areAllIPOsStopped();
        }

        private bool allOutputsStopped()
        {
            return getOutputHandler().areAllIPOsStopped();
        }

        private void setDeleted()
        {
            bDeleted = true;
        }

        public bool isDeleted()
        {
            return bDeleted;
        }

        /// <summary>
        /// A reserved task never saves automatically, even if the flag was set.
        /// </summary>
        private bool isSavingTime()
        {
            if (isReserved())
            {
                return false;
            }

            return bSaveTime;
        }

        private void resetSaveTimer()
        {
            bSaveTime = false;
        }

        private void saveTime()
        {
            bSaveTime = true;
        }

        private void updateLastSaveTime()
        {
            dtLastSaveTime = DateTime.UtcNow;
        }

        private DateTime getLastSaveTime()
        {
            return dtLastSaveTime;
        }

        /// <summary>
        /// Raises the save flag once more than six hours have passed since the last save. For
        /// example, a save at 00:00 UTC triggers on the first pass after 06:00 UTC. Because this
        /// runs at the end of every pass, including off time, the flag stays raised until the save
        /// branch runs.
        /// </summary>
        private void calculateSaveTime()
        {
            if (isReserved())
            {
                return;
            }

            TimeSpan oDiff;

            oDiff = new TimeSpan(DateTime.UtcNow.Ticks - getLastSaveTime().Ticks);

            if (oDiff.TotalHours > 6)
            {
                saveTime();
            }
        }

        public bool isTaskStarted()
        {
            return bStarted && bRunningIPOs;
        }

        //override the working while loop
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            trivial(LANG.task_log_working_loop);
            FAStackLogger.testStack();

            if (isSetToStart() == true)
            {
                // areIPOsRunning(true) also starts stopped handlers and wakes sleeping IPOs. Until
                // every IPO is running or asleep, each pass only logs which ones are still
                // running.
                if (areIPOsRunning(true) == true)
                {
                    setRunning(true);
                    setToStart(false);
                }
                else
                {
                    trivial(LANG.task_log_waiting_for_ipos);
                    logRunningIPOS();
                }
            }
            else if (isSetToDelete())
            {
                // Handler logging is disabled while stopping. A cleanup failure is ignored because
                // the folder may already be gone. base.stop(false) ends the worker, and the
                // deleted flag lets the owner see that the task is finished.
                disableStopAndWaitIPOs();
                setRunning(false);

                if (getCleanUpOnDeletion() == true)
                {
                    try
                    {
                        cleanUp();
                    }
                    catch (Exception)
                    {
                        //silent, already deleted.
                    }
                }

                base.stop(false);
                setDeleted();
            }
            else if (isSetToStop() == true)
            {
                trivial(LANG.task_log_stopping);

                // The worker is stopped only once every IPO has stopped. bStarted is cleared here,
                // so start() becomes possible again only after this.
                if (allIPOsStopped() == true)
                {
                    base.stop();
                    bStarted = false;
                    setToStop(false);
                    setRunning(false);
                    information(LANG.task_log_stop_1p, getName());
                }
                else
                {
                    logRunningIPOS();
                }
            }
            else if (isSetToPurge() == true)
            {
                // The flag is cleared before deleting, so a failing purge is not retried on every
                // pass. When the task was running, the IPOs are stopped and waited for before the
                // folder is deleted, then the memory allocation is refreshed, the IPOs are
                // restarted, and the start branch waits for them.
                setPurge(false);
                bool bWasStarted = bStarted;

                if (bStarted == true)
                {
                    setRunning(false);
                    disableStopAndWaitIPOs();
                }

                try
                {
                    cleanUp();
                }
                catch (Exception)
                {
                    //silent, already deleted.
                }

                if (bWasStarted == true)
                {
                    allocateMemoryToInputs();
                    startIPOs();
                    setToStart(true);
                }
            }
            else if (isSavingTime() == true)
            {
                // The IPOs are stopped before exporting. A failed export is logged as a warning,
                // and the IPOs are restarted either way. The last save time is updated even after
                // a failure, so the next attempt comes six hours later.
                resetSaveTimer();
                information(LANG.task_log_saver_stop);
                stopAndWaitIPOs(false);
                setRunning(false);

                try
                {
                    exportToXML("");
                }
                catch (Exception o)
                {
                    warning(LANG.task_log_saver_failed_1p, o.Message);
                    development(LANG.dev_log_stack_1p, o.StackTrace);
                }

                startIPOs();
                setToStart(true);
                updateLastSaveTime();
                information(LANG.task_log_saver_complete);
            }
            else if (isOffTime() == false)
            {
                //daily check for licensing and top up prepper if needed
                dailyCheck();

                healthCheck();

                //do this first to ensure previously restarted outputs are in correct order
                serverToTaskInterface();

                //restart outputs that get freezed due to random errors that are non deterministic
                restartBusySleepingOutputs();

                // Process results are moved to the outputs before new input files are handed to
                // the processes, so the pipeline drains from the end first.
                if (oProcesses.getProcessCount() > 0)
                {
                    restartBusySleepingProcesses();

                    //immediately move any ready process files to output before accepting new files from the previous process.
                    if (oProcesses.isPostReady() || filesDelayedReadyForOutput())
                    {
                        trivial(LANG.task_log_process_ready);
                        moveFilesFromProcessToOutput();
                    }
                }

                //process logic here 
                if (oInputs.isReady() || (oProcesses.getProcessCount() > 0 && filesDelayedReadyForProcess()) || (oProcesses.getProcessCount() == 0 && filesDelayedReadyForOutput()))
                {
                    trivial(LANG.task_log_input_ready);

                    if (oProcesses.getProcessCount() > 0)
                    {
                        moveFilesFromInputToProcess();
                    }
                    else
                    {
                        moveFilesFromInputToOutput();
                    }
                }

                //rebalance file memory
                freeFileMemoryFromOutputs();
                allocateMemoryToInputs();
            }
            else
            {
                // Outside the on/off window nothing moves, but the save timer below is still
                // checked.
                trivial(LANG.task_log_off_time);
                //do nothing
            }

            calculateSaveTime();
        }

        private void freeFileMemoryFromOutputs()
        {
            fileMemDown(oOutputs.releaseDeadFileMemory());
        }

        /// <summary>
        /// The inputs receive whatever part of the budget is left, which can be 0.
        /// </summary>
        private void allocateMemoryToInputs()
        {
            oInputs.setMemoryAllocation(getRemainingFreeMemory());
        }

        public void restartBusySleepingOutputs()
        {
            getOutputHandler().restartRequiredIPOs();
        }

        public void restartBusySleepingProcesses()
        {
            getProcessHandler().restartRequiredIPOs();
        }

        //overload start to ensure the IPOs are not started when the task is
        public void startTaskOnly()
        {
            setIgnoringStop(false);

            if (bStarted == true)
            {
                return;
            }

            bStarted = true;
            trivial(LANG.task_log_start_attempt_1p, getName());

            try
            {
                try
                {
                    processTaskType();
                }
                catch (FAError_Licence_Type_Missmatch s)
                {
                    if (isSetToDelete() == false)
                    {
                        throw s;
                    }
                }
                catch (Exception f)
                {
                    throw f;
                }

                base.start();
            }
            catch (FAError_BackgroundWorkerNotCancelled)
            {
                bStarted = false;
                throw new FAError_BackgroundWorkerNotCancelledTypeName(getType(), getName());
            }
            catch
            {
                bStarted = false;
                throw;
            }

            information(LANG.task_log_start_1p, getName());
        }

        /// <summary>
        /// Downstream handlers start before upstream ones, so the handlers that receive input files
        /// are already started when the inputs start.
        /// </summary>
        private void startIPOs()
        {
            oOutputs.start();
            oProcesses.start();
            oInputs.start();
        }

        /// <summary>
        /// Returns without doing anything while the task is started, has a start or stop pending,
        /// or its worker is not stopped. A validation failure such as an exceeded IPO limit aborts
        /// the start and clears bStarted. On success the loop's start branch then waits for the
        /// IPOs.
        /// </summary>
        public override void start()
        {
            information("started: " + bStarted + " setStop: " + isSetToStop() + " setStart:" + isSetToStart());
            setIgnoringStop(false);

            if (bStarted || isSetToStart() || isSetToStop() || !isStopped())
            {
                return;
            }

            bStarted = true;
            trivial(LANG.task_log_start_attempt_1p, getName());

            try
            {
                processTaskType();
                base.start();
                allocateMemoryToInputs();
                startIPOs();
                setToStart(true);
            }
            catch (FAError_BackgroundWorkerNotCancelled)
            {
                bStarted = false;
                throw new FAError_BackgroundWorkerNotCancelledTypeName(getType(), getName());
            }
            catch
            {
                bStarted = false;
                throw;
            }

            information(LANG.task_log_start_1p, getName());
        }

        //stopping overrides
        public void stopIPOs()
        {
            oInputs.stop(false);
            oProcesses.stop(false);
            oOutputs.stop(false);
        }

        /// <summary>
        /// Same as stopIPOs, but passes true to each handler's stop.
        /// </summary>
        public void stopAndDisableIPOs()
        {
            oInputs.stop(true);
            oProcesses.stop(true);
            oOutputs.stop(true);
        }

        /// <summary>
        /// Refuses to stop while any handler still holds files. In that case it sets the
        /// ignoring-stop flag, logs the abort and returns. Otherwise it requests the stop and stops
        /// the IPOs; the worker itself stops in a later loop pass once every IPO has stopped.
        /// </summary>
        public void stopIgnoreBusy()
        {
            information("stop setStop: " + isSetToStop() + " setStart:" + isSetToStart());

            if (isSetToStop() == true || isSetToStart() == true || bStarted != true || isStopped() == true)
            {
                return;
            }

            trivial(LANG.task_log_stop_attempt_1p, getName());

            if (getOutputHandler().getFileCount() > 0 || getProcessHandler().getFileCount() > 0 || getInputHandler().getFileCount() > 0)
            {
                setIgnoringStop(true);
                information(LANG.task_log_stop_aborted);
                return;
            }

            setToStop(true);
            stopIPOs();
        }

        public override void stop(bool bDisableIPOs = false)
        {
            information("stop setStop: " + isSetToStop() + " setStart:" + isSetToStart());

            // Ignored while a start or stop is pending, while the task is not started, or when the
            // worker is already stopped. Only the IPOs are stopped here; the worker's stop happens
            // in the loop.
            if (isSetToStop() == true || isSetToStart() == true || bStarted != true || isStopped() == true)
            {
                return;
            }

            setToStop(true);
            trivial(LANG.task_log_stop_attempt_1p, getName());

            if (bDisableIPOs == false)
            {
                stopIPOs();
            }
            else
            {
                stopAndDisableIPOs();
            }

            if (isStopped())
            {
                trivial(LANG.task_log_stopped);
            }
        }

        //stopping variable classes
        public void disableStopAndWaitIPOs()
        {
            stopAndWaitIPOs(true);
        }

        /// <summary>
        /// Stops and waits for the handlers in upstream order: inputs, then processes, then
        /// outputs.
        /// </summary>
        public void stopAndWaitIPOs(bool bDisableLogging = false)
        {
            oInputs.stopAndWait(bDisableLogging);
            oProcesses.stopAndWait(bDisableLogging);
            oOutputs.stopAndWait(bDisableLogging);
        }

        //checkers
        public bool areIPOsRunning(bool bWakeIfNot = false)
        {
            if (oInputs.isStopped())
            {
                oInputs.start();
            }

            if (oProcesses.isStopped())
            {
                oProcesses.start();
            }

            if (oOutputs.isStopped())
            {
                oOutputs.start();
            }

            bool a, b, c;
            a = oInputs.areAllIPOsRunningOrAsleep(bWakeIfNot);
            b = oOutputs.areAllIPOsRunningOrAsleep(bWakeIfNot);
            c = oProcesses.areAllIPOsRunningOrAsleep(bWakeIfNot);

            if (a == true && b == true) //process failure will deal with itself
            {
                return c;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True only when every handler and every IPO in it is stopped.
        /// </summary>
        public bool areIPOsStopped()
        {
            return oInputs.isStopped() && oInputs.areAllIPOsStopped() &&
            oOutputs.isStopped() && oOutputs.areAllIPOsStopped() &&
            oProcesses.isStopped() && oProcesses.areAllIPOsStopped();
        }

        //task locking
        public bool isReserved()
        {
            return bReserved;
        }

        public void setReserved(bool bRes)
        {
            bReserved = bRes;
        }

        /// <summary>
        /// At most one server batch input and one server batch output per task. Each initTask call
        /// appends both limiters again.
        /// </summary>
        public void addIPOLimits()
        {
            //some don't make sense to have more than one within a single task
            lIPOLimits.Add(new FAIPO_Limiter(typeof(FAInput_ServerBatch), 1));
            lIPOLimits.Add(new FAIPO_Limiter(typeof(FAOutput_ServerBatch), 1));
        }

        /// <summary>
        /// For each limiter, matching IPOs are counted across all three handlers, and the first
        /// limit exceeded throws. For example, two FAOutput_ServerBatch outputs give a count of 2,
        /// which is more than 1.
        /// </summary>
        public void enforceIPOLimits()
        {
            foreach (FAIPO_Limiter l in lIPOLimits.ToArray())
            {
                int iCurrentCount = 0;

                FAIPO[] oIPOs = oInputs.getIPOs();

                foreach (FAIPO na in oIPOs)
                {
                    if (l.isTypeMatch(na.GetType()))
                    {
                        iCurrentCount++;
                    }
                }

                oIPOs = oProcesses.getIPOs();

                foreach (FAIPO na in oIPOs)
                {
                    if (l.isTypeMatch(na.GetType()))
                    {
                        iCurrentCount++;
                    }
                }

                oIPOs = oOutputs.getIPOs();

                foreach (FAIPO na in oIPOs)
                {
                    if (l.isTypeMatch(na.GetType()))
                    {
                        iCurrentCount++;
                    }
                }

                if (iCurrentCount > l.getLimit())
                {
                    throw new FAError_IPOLimitExceeded(getName(), l.getIPOType());
                }
            }
        }

        //process types for licence validation and other verifications
        public void processTaskType()
        {
            resetErrored();
            validateTaskType();
        }

        /// <summary>
        /// Overrides can add checks, but they must call this base version to keep the IPO limits
        /// enforced.
        /// </summary>
        protected virtual void validateTaskType()
        {
            enforceIPOLimits();
        }
    }
}
