/*
 * Runs a subclass's work repeatedly on a BackgroundWorker thread, pacing it by a next-work time
 * and letting it stop after a run of idle passes. It also keeps several other pieces of state: its
 * own variables through the FAVariableDB base, a separate store of variables to apply to files, a
 * log, an impatience counter and an error list. The constructors that take a name and log base
 * build the log and then wire the worker. start launches workerWrapper, which calls the
 * overridable workingWhileLoop until cancellation, an error or sleep, and workerEnd then flags a
 * restart when files are still waiting. Subclasses must override setThreadName and
 * workingWhileLoop, since the base versions throw, and usually hasFiles and isUpdated, which
 * return fixed values. An exception in the loop is caught, logged and added to the error list,
 * which start then checks.
 */
using System;
using System.Threading;
using System.Xml.Linq;
using System.ComponentModel;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Native.Error;
using MireTra.Native.Variables;

namespace MireTra.Native.Inheretance
{
    public class FAImpatient_Error_Background_Log_Variable : FAVariableDB
    {
        #region Globals

        /// <summary>
        /// Number of idle loop passes allowed before the worker stops. Each idle pass sleeps at
        /// least iMilliWait, so with a hypothetical 100 ms wait the worker stops after about ten
        /// minutes without files.
        /// </summary>
        private const int iSleepMax = 6000;

        protected BackgroundWorker   bgWork;
        /// <summary>
        /// Pause after every loop pass, and the base for the work interval worked out in
        /// setNextWorkTime.
        /// </summary>
        protected int                iMilliWait = Agnostic.Branding.MireTra_Flavour_Detail.getBaseMilliWait();

        /// <summary>
        /// Set when the worker thread begins its loop and cleared in workerEnd or in the catch
        /// block; start will not launch again while it is set.
        /// </summary>
        private bool                bWorkerRuning = false;
        private bool                bRestart = false;
        private bool                bThreadNameSet = false;
        /// <summary>
        /// True from the moment start calls RunWorkerAsync until workerWrapper begins on the worker
        /// thread, so a second start in that gap only logs that it is already started.
        /// </summary>
        private bool                bStarting = false;
        /// <summary>
        /// Starts true, is cleared by wakeUp and is set again only through goToSleep.
        /// </summary>
        private bool                bSleep = true;
        /// <summary>
        /// When false, the loop never counts down to sleep and workerEnd never flags a restart.
        /// </summary>
        private bool                bSleepable = true;

        /// <summary>
        /// Idle passes left before sleep; countSheep counts it down and wakeUp resets it to
        /// iSleepMax.
        /// </summary>
        private int                 iSleepIn = iSleepMax;

        private FALog               flog;
        /// <summary>
        /// Variables to copy onto files, kept apart from the variables this object holds through
        /// its base class.
        /// </summary>
        private FAVariableDB      dbApplied = new FAVariableDB();

        /// <summary>
        /// Earliest UTC time at which the next workingWhileLoop call may run.
        /// </summary>
        private DateTime            dtNextWork = DateTime.UtcNow;

        private FAImpatience fimpatience = new FAImpatience();
        private FAError ferror = new FAError();

        #endregion
        
        #region Construct

        /// <summary>
        /// Builds the log from a name, a log base folder and a type before wiring the worker.
        /// </summary>
        public FAImpatient_Error_Background_Log_Variable(
            string      sName
          , string      sLogBase
          , string      sType)
        { 
            setLog(sName, sLogBase, sType); 
            initFAImpatient_Error_Background_Log_ImportExport();
        }

        /// <summary>
        /// Reads the name and process folder from child elements of e named by the lower-cased
        /// language nouns. Both elements must exist, since Element returns null for a missing one
        /// and .Value on null throws. The type is lower-cased as well, which matters for
        /// goToSleep's comparison with the lower-cased input noun.
        /// </summary>
        public FAImpatient_Error_Background_Log_Variable(
            XElement    e
          , string      sType)
        {
            setLog(  e.Element(Languages.getTextLower(LANG.func_noun_name)).Value
                   , e.Element(Languages.getTextLower(LANG.func_noun_proc_folder)).Value
                   , Languages.getTextLower(sType));
            initFAImpatient_Error_Background_Log_ImportExport();
        }

        /// <summary>
        /// Leaves the log unset; setLog must be called before any logging member is used, and
        /// isLogInitialised reports whether it has been.
        /// </summary>
        public FAImpatient_Error_Background_Log_Variable()
        {
            initFAImpatient_Error_Background_Log_ImportExport();
        }

        /// <summary>
        /// Creates a fresh BackgroundWorker with cancellation enabled, runs workerWrapper on it and
        /// calls workerEnd when it completes. Calling this again replaces bgWork, so a worker still
        /// running is no longer reached through it.
        /// </summary>
        public void initFAImpatient_Error_Background_Log_ImportExport()
        {
            bgWork = new BackgroundWorker();
            bgWork.WorkerReportsProgress = true;
            bgWork.WorkerSupportsCancellation = true;
            bgWork.DoWork += new DoWorkEventHandler(workerWrapper);
            bgWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerEnd);
        }

        #endregion

        #region Background thread queue control functions

        /// <summary>
        /// Only requests cancellation; the loop notices it at its next cancelPending check, so the
        /// worker may still be busy when this returns. Logging disabled here is enabled again by
        /// the next start.
        /// </summary>
        public virtual void stop(bool bDisableLogging = false)
        {
            if (bDisableLogging)
                flog.disable();
            bgWork.CancelAsync();
        }

        public virtual bool start()
        {
            // bStarting stays set until workerWrapper begins, so a call made in that gap takes the
            // Already started branch.
            if (!bStarting)
            {
                // A recorded error blocks a new start; the trivial lines below log which of the
                // three conditions refused it.
                if (!isRunning() && !isError() && !bgWork.IsBusy)
                {
                    bStarting = true;
                    bgWork.RunWorkerAsync();
                }
                else
                {
                    trivial(LANG.ipo_log_already_started_or_error);
                    trivial("running: " + isRunning().ToString());
                    trivial("error: " + isError().ToString());
                    trivial("busy: " + bgWork.IsBusy.ToString());
                }
                // Re-enables a log disabled by stop(true), even when no new worker was launched.
                if (flog.isDisabled())
                    flog.enable();
            }
            else
                information("Already started.");
            
            // True means no error is recorded, not that a worker was launched.
            return !isError();
        }

        public virtual void stopAndWait()
        {
            // Blocks the caller, polling every 50 ms, until the worker is no longer busy.
            stop(false);
            while (bgWork.IsBusy)
                Thread.Sleep(50);
        }

        #endregion

        #region General status getters (and setters)

        public bool isStarting()
        { return bStarting; }

        public bool isLogInitialised()
        { return flog != null; }

        protected void setSleepable(bool s)
        { bSleepable = s; }

        protected bool isSleepable()
        { return bSleepable; }

        /// <summary>
        /// Runs when the worker completes, whether by cancellation, sleep or a caught exception.
        /// Waiting files with no error set the restart flag that isRestartNeeded reports, and
        /// clearing the running flag lets start launch again.
        /// </summary>
        private void workerEnd(object sender, RunWorkerCompletedEventArgs e)
        {
            if (  isSleepable()
               && hasFiles()
               && !isError())
                setToRestart();
            bWorkerRuning = false;
            if (isLogInitialised())
                information(LANG.log_worker_end);
            threadNameUnset();
        }

        public bool isRunning()
        { return bWorkerRuning; }

        public bool isRestartNeeded()
        { return bRestart; }

        private void setToRestart()
        { bRestart = true; }

        private void resetRestart()
        { bRestart = false; }

        #endregion

        #region Inheritable variables into file functions

        /// <summary>
        /// Returns the variables in dbApplied, not those held by this object's base store.
        /// </summary>
        public FAVariable[] getAllVariablesToApply()
        { return dbApplied.getAllVariables(); }

        /// <summary>
        /// Copies every applied variable onto f: with bOverwriteVariables each one goes through
        /// setVariable, otherwise through addVariable.
        /// </summary>
        public void applyAllApplicableVariablesToFile(  ref Files.FAFileType     f
                                                      , bool                    bOverwriteVariables)
        {
            FAVariable[] v = getAllVariablesToApply();
            if (bOverwriteVariables)
                foreach (FAVariable x in v)
                    f.setVariable(x);
            else
                foreach (FAVariable x in v)
                    f.addVariable(x);
        }

        public void importAllApplicableVariablesFromXML(XElement e)
        { dbApplied.importAllVariablesFromXML(e); }

        public int getAppliedVariableCount()
        { return dbApplied.getVariableCount(); }

        public void clearAppliedVariables()
        { dbApplied.clearVariables(); }

        public void setAppliedVariable(FAVariable v)
        { setAppliedVariable(v.getName(), v.getValue(), v.getType()); }

        public void setAppliedVariable(string sName, string sValue, FAVariableType vType)
        { dbApplied.setVariable<string>(sName, sValue, vType); }

        public void addAppliedVariable(FAVariable v)
        { addAppliedVariable(v.getName(), v.getValue(), v.getType()); }

        public void addAppliedVariable(string sName, string sValue, FAVariableType vType)
        { dbApplied.addVariable<string>(sName, sValue, vType); }

        #endregion

        #region Initialise Log and apply settings

        protected void setLogDaily()
        { 
            // Reads the clean-log-daily setting from this object's own variables, not from
            // dbApplied, and passes it to the log.
            bool b = getVariableSafe(  LANG.func_var_bool_clean_log_daily
                                     , FAVariableType.BOOL).getValueAsBool();
            flog.setDaily(b);
        }

        protected void setCacheWipe()
        {
            FAVariable v = getVariableByName(LANG.func_var_bool_clean_cache_daily);
            // Defaults to wiping the cache when the clean-cache-daily variable is absent.
            bool b = true;
            if (v != null)
                b = v.getValueAsBool();
            flog.setCacheWipe(b);
        }

        public void setLog(string sName, string sLogBase, string sType)
        {
            // Ensures a trailing backslash before the join; for example, a base of C:\work becomes
            // C:\work\ followed by the language's log noun and a closing backslash.
            if (!sLogBase.EndsWith("\\"))
                sLogBase += "\\";
            flog = new FALog(sName
                             , sLogBase + Languages.getText(LANG.func_noun_log) + "\\"
                             , sType);
        }

        public virtual void setLoggingPriorityLevel(Agnostic.Logging.LogPriority p)
        { flog.setMinimumLoggingLevel(p); }

        public Agnostic.Logging.LogPriority getLoggingPriorityLevel()
        { return flog.getMinimumLoggingLevel(); }

        #endregion

        #region Background worker while loops

        /// <summary>
        /// Setting e.Cancel marks the run as cancelled in the completed event, and the true result
        /// lets the loop leave.
        /// </summary>
        protected virtual bool cancelPending(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the never noun when sleep is off, the asleep adjective once the countdown
        /// reaches zero, and otherwise the number of passes left.
        /// </summary>
        public string sleepingIn()
        {
            if (!isSleepable())
                return Languages.getText(LANG.func_noun_never);
            if (iSleepIn <= 0)
                return Languages.getText(LANG.func_adjective_asleep);
            return iSleepIn.ToString();
        }

        /// <summary>
        /// Counts one idle pass and returns true once the countdown reaches zero; for example, from
        /// 1 it drops to 0 and returns true. The loop's short-circuit reaches it only while
        /// isGoingToSleep is true.
        /// </summary>
        protected bool countSheep()
        {
            iSleepIn--;
            if (iSleepIn < -2)
                return true;
            return iSleepIn <= 0;
        }

        public bool isGoingToSleep()
        { return isSleepable() && bSleep; }

        protected void goToSleep()
        {
            // A log type equal to the lower-cased input noun leaves the flag unchanged here.
            if (getType() != Languages.getTextLower(LANG.func_noun_input))
                bSleep = true;
        }

        /// <summary>
        /// wakeUp resets the idle countdown first, so the started worker gets the full iSleepMax
        /// passes.
        /// </summary>
        public void wakeUpAndStart()
        {
            wakeUp();
            start();
        }

        protected void wakeUp()
        {
            setSleepTimer();
            bSleep = false;
        }

        private void setSleepTimer()
        { iSleepIn = iSleepMax; }

        private void resetWorkTimer()
        { dtNextWork = DateTime.UtcNow; }

        private bool isTimeForWork()
        { return dtNextWork <= DateTime.UtcNow; }

        private void setNextWorkTime()
        { 
            // The wait drops to a tenth of iMilliWait when isUpdated is true, with a floor of 100
            // ms. For example, 5000 gives 500, while 500 gives 50, which is raised to 100.
            int iWait = !isUpdated() ? iMilliWait : iMilliWait/10;
            if (iWait < 100)
                iWait = 100;
            dtNextWork = DateTime.UtcNow.AddMilliseconds(iWait);
        }

        protected bool   isThreadNameSet()
        { return bThreadNameSet; }

        protected void threadNameSet()
        { bThreadNameSet = true; }

        protected void threadNameUnset()
        { bThreadNameSet = false; }

        /// <summary>
        /// Called at the start of every worker run inside the try block, so a subclass that does
        /// not override it ends the run through the catch block.
        /// </summary>
        public virtual void setThreadName()
        { throw new FAError_UnimplementedInheretedFunction(); }

        /// <summary>
        /// The base reports no updates, so setNextWorkTime uses the full iMilliWait.
        /// </summary>
        public virtual bool isUpdated()
        { return false; }

        /// <summary>
        /// On each pass, the loop runs the work when its time has come, then sleeps iMilliWait
        /// unless cancellation is pending. It then either wakes up because files are waiting or
        /// counts an idle pass.
        /// </summary>
        private void workerWrapper(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Hands over from bStarting to bWorkerRuning, so start's guards keep refusing a
                // second launch.
                bStarting = false;
                bWorkerRuning = true;
                resetRestart();
                setThreadName();
                setSleepTimer();
                resetWorkTimer();
                if (isLogInitialised())
                    information(LANG.ipo_worker_thread_started);
                while (!cancelPending(sender, e) && !isError())
                {
                    if (isTimeForWork())
                    {
                        workingWhileLoop(sender, e);
                        setNextWorkTime();
                    }
                    if (!cancelPending(sender, e))
                        Thread.Sleep(iMilliWait);
                    // && binds tighter than ||, so the loop breaks when the sleep countdown runs
                    // out or when cancellation is pending. Waiting files reset the countdown on
                    // every pass.
                    if (isSleepable() && hasFiles())
                        wakeUp();
                    else if (isGoingToSleep() && countSheep() || cancelPending(sender, e))
                        break;
                }
            }
            catch (Exception err)
            {
                // Records the exception in the error list that isError reads, so start refuses to
                // launch again and workerEnd sets no restart flag.
                string stack = err.StackTrace;
                error(LANG.io_log_error_1p, err.Message);
                development(LANG.io_log_error_stack_1p, stack);
                addError(err);
                unlockAllLists();
                bStarting = false;
                bWorkerRuning = false;
            }
        }

        protected virtual void unlockAllLists()
        { throw new FAError_UnimplementedInheretedFunction(); }

        protected virtual void workingWhileLoop(object sender, DoWorkEventArgs e)
        { throw new FAError_UnimplementedInheretedFunction(); }

        /// <summary>
        /// The base assumes files are always waiting. That keeps a sleepable worker awake and makes
        /// workerEnd flag a restart after any run that ends with no error.
        /// </summary>
        protected virtual bool hasFiles()
        { return true; }

        #endregion

        #region Impatient 

        /// <summary>
        /// Logs the new impatience level after raising it.
        /// </summary>
        public void growImpatient()
        { 
            fimpatience.growImpatient(); 
            trivial(LANG.ipo_log_grow_impatient_1p, getImpatience().ToString()); 
        }

        public int getImpatience()
        { return fimpatience.getImpatience(); }

        public void calmDown()
        { 
            trivial(LANG.ipo_log_calming_down); 
            fimpatience.calmDown();
        }

        #endregion

        #region Error

        /// <summary>
        /// Every error member delegates to the one FAError created with this object.
        /// </summary>
        public bool isError()                                  { return ferror.isError(); }
        public int getErrorCount()                             { return ferror.getErrorCount(); }
        public void clearErrors()                              { ferror.clearErrors(); }
        public void addError(Exception e)                      { ferror.addError(e); }
        public Exception removeError(int i)                    { return ferror.removeError(i); }      
        public Exception getError(int i)                       { return ferror.getError(i); }
        public string getErrorMessage(int i)                   { return ferror.getErrorMessage(i); }
        public string getErrorTrace(int i)                     { return ferror.getErrorTrace(i); }
        public string getInnerErrorMessage(int i)              { return ferror.getInnerErrorMessage(i); }
        public string getInnerErrorTrace(int i)                { return ferror.getInnerErrorTrace(i); }

        #endregion

        #region Logging 

        /// <summary>
        /// The logging members call flog directly, so all of them need the log set by a constructor
        /// or by setLog.
        /// </summary>
        protected void log(Agnostic.Logging.LogPriority lp, DateTime timestamp, string message)
        { flog.log(lp, timestamp, message); }

        public void trivial(string message, params string[] paramVar)
        { flog.trivial(message, paramVar); }

        public void appendLogLines(Agnostic.Logging.FALogLine[] lines)
        { flog.appendLogLines(lines); }

        public void information(string message, params string[] paramVar)
        { flog.information(message, paramVar); }

        public void important(string message, params string[] paramVar)
        { flog.important(message, paramVar); }

        public void warning(string message, params string[] paramVar)
        { flog.warning(message, paramVar); }

        public void error(string message, params string[] paramVar)
        { flog.error(message, paramVar); }

        public void development(string message, params string[] paramVar)
        { flog.development(message, paramVar); }

        public XElement getLog(int iLinesFromBottom = -1, params Agnostic.Logging.LogPriority[] importance)
        { return flog.getLog(iLinesFromBottom, importance); }

        public string getID()                                  { return flog.getID(); }
        protected void setID(string id)                        { flog.setID(id); }
        public void setType(string type)                       { flog.setType(type); }
        public string getType()                                { return flog.getType(); }
        public string getTimeStampFormat()                     { return flog.getTimeStampFormat(); }
        public void setTimeStampFormat(string sFormat)         { flog.setTimeStampFormat(sFormat); }

        #endregion
    }
}
