/*
 * Runs a repeating job on a BackgroundWorker. start launches workerWrapper on the worker thread,
 * which calls the subclass's workingWhileLoop whenever the next-work time has passed and pauses
 * iMilliWait milliseconds between passes. The loop ends on a cancellation requested through stop,
 * on an exception, or, for sleepable instances, after an idle countdown that goToSleep starts and
 * wakeUp resets. workerEnd then marks the object stopped and ready for another start. Subclasses
 * must override setThreadName and workingWhileLoop, because the base versions throw. An optional
 * FALog created by initLog receives messages, and FABackground_Variable adds its own variable
 * store and turns sleeping off.
 */
using System;
using System.ComponentModel;
using MireTra.Agnostic.Branding;

using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using System.Threading;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Error;


namespace MireTra
{
    namespace Native
    {
        namespace Inheretance
        {
            /// <summary>
            /// The flags and times below are plain fields. The caller's thread writes them through
            /// start, stop and the sleep controls, and the worker loop reads them at its next pass,
            /// so a change only takes effect when the loop comes back round.
            /// </summary>
            public class FABackground
            {
                /// <summary>
                /// Number of further passes allowed once sleep is requested. Each pass pauses
                /// iMilliWait, so a 500 ms wait keeps a sleepy worker alive for at least about 6001
                /// × 500 ms, roughly 50 minutes, before it exits.
                /// </summary>
                private
                    const int
                    iSleepMax = 6000;

                /// <summary>
                /// Pause between loop passes, and the gap added after each run of work. The
                /// constructor overwrites this initial value through setWait.
                /// </summary>
                private
                    int
                    iMilliWait = MireTra_Flavour_Detail.getBaseMilliWait();

                /// <summary>
                /// True when start may launch the worker. start clears it before RunWorkerAsync and
                /// workerEnd sets it again, so a second start while a run is still in progress is
                /// only logged and has no effect.
                /// </summary>
                private
                    bool
                    bRestartReady = true;

                /// <summary>
                /// When false, isGoingToSleep always reports false, so the loop can never exit
                /// through the sleep countdown.
                /// </summary>
                private
                    bool
                    bSleepable = true;

                /// <summary>
                /// Starts true, so a newly started sleepable worker counts toward sleep from its
                /// first pass unless wakeUp has cleared it.
                /// </summary>
                private
                    bool
                    bSleep = true;

                /// <summary>
                /// Countdown consumed by countSheep. Only wakeUp restores it; goToSleep and a new
                /// start leave it as it is.
                /// </summary>
                private
                    int
                    iSleepIn = iSleepMax;

                ////////
                ///////

                // Background worker

                ///////
                ////////

                // Background worker
                protected
                    BackgroundWorker
                    bgWork;
                /// <summary>
                /// Set true inside workerWrapper once the worker thread has begun, and false in
                /// workerEnd. Between start and that moment isStopped still reports true, even
                /// though isBusy already reports true.
                /// </summary>
                private
                    bool
                    bRunning = false;

                ////////
                ///////

                // Logging

                ///////
                ////////

                /// <summary>
                /// Task log - general process logging
                /// </summary>
                private
                    MireTra.Agnostic.Logging.FALog
                    faTaskLog;

                /// <summary>
                /// UTC moment at or after which the loop does work again. Using UTC keeps local
                /// clock changes such as daylight saving from shifting the schedule.
                /// </summary>
                private
                    System.DateTime
                    dtNextWork = System.DateTime.UtcNow;

                /// <summary>
                /// iWait becomes the pause between passes. The constructor wires workerWrapper as
                /// the DoWork handler and workerEnd as the completion handler, but does not start
                /// anything.
                /// </summary>
                public
                    FABackground
                    (
                        int
                        iWait
                    )
                {
                    setWait(iWait);

                    bgWork = new System.ComponentModel.BackgroundWorker();

                    bgWork.WorkerReportsProgress        = true;
                    // Cancellation support has to be on, because BackgroundWorker throws
                    // InvalidOperationException from CancelAsync otherwise, and stop relies on
                    // CancelAsync.
                    bgWork.WorkerSupportsCancellation   = true;

                    bgWork.DoWork += new System.ComponentModel.DoWorkEventHandler(     workerWrapper);
                    bgWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(workerEnd);
                }

                public
                    bool
                    isStopped()
                {
                    // Reads only bRunning, which changes on the worker thread and in workerEnd;
                    // isBusy reports the BackgroundWorker's own state instead.
                    return (!bRunning);
                }

                protected
                    void
                    setWait(
                            int
                            m
                            )
                {
                    iMilliWait = m;
                }

                protected
                    int
                    getWait()
                {
                    return iMilliWait;
                }

                private
                    bool
                    bThreadNameSet = false;

                protected
                    bool
                    isThreadNameSet()
                {
                    return bThreadNameSet;
                }

                /// <summary>
                /// Sets the flag to true, so isThreadNameSet reports that the name has been set.
                /// </summary>
                protected
                    void
                    threadNameSet()
                {
                    bThreadNameSet = true;
                }

                protected
                    void
                    threadNameUnset()
                {
                    bThreadNameSet = false;
                }

                /// <summary>
                /// Called first on every run. The base version throws, and workerWrapper catches
                /// that, logs it and ends the run before any work is done, so subclasses have to
                /// override this.
                /// </summary>
                virtual public
                    void
                    setThreadName()
                {
                        throw new FAError_UnimplementedInheretedFunction();
                }

                protected
                    bool
                    countSheep()
                {
                    // Post-decrement: the count is tested before it is lowered. Starting from
                    // 6000, the first call tests 6000 and returns false, and the 6001st
                    // consecutive call tests 0 and returns true. Later calls keep returning true
                    // as the count goes negative, until wakeUp resets it.
                    return ((iSleepIn--) <= 0);
                }

                protected
                    bool
                    isGoingToSleep()
                {
                    // The loop calls countSheep only when this returns true, because the &&
                    // short-circuits, so the countdown stays put while the worker is awake or not
                    // sleepable.
                    if (!isSleepable())
                    {
                        return false;
                    }

                    return bSleep;
                }

                protected
                    void
                    goToSleep()
                {
                    // Does not reset iSleepIn. If a previous sleep already ran the count out and
                    // no wakeUp came in between, the next run exits right after its first pass.
                    bSleep = true;
                }

                protected
                    void
                    wakeUpAndStart()
                {
                    // wakeUp must come before start, so that the new run does not inherit a spent
                    // countdown and exit after one pass.
                    wakeUp();
                    start();
                }

                protected
                    void
                    wakeUp()
                {
                    iSleepIn = iSleepMax;
                    bSleep = false;
                }

                protected
                    void
                    setSleepable(
                                    bool
                                    s
                                )
                {
                    bSleepable = s;
                }

                protected
                    bool
                    isSleepable()
                {
                    return bSleepable;
                }

                private
                    void
                    resetWorkTimer()
                {
                    // Sets the next work time to now, so the first pass of every run does work
                    // immediately instead of waiting out a stale time from an earlier run.
                    dtNextWork = System.DateTime.UtcNow;
                }

                private
                    bool
                    isTimeForWork()
                {
                    return (dtNextWork <= System.DateTime.UtcNow);
                }

                private
                    void
                    setNextWorkTime()
                {
                    // Measured from the end of the work rather than from its start. Long work
                    // therefore pushes the next run back instead of queuing catch-up runs.
                    dtNextWork = System.DateTime.UtcNow.AddMilliseconds(iMilliWait);
                }

                private
                    void
                    workerWrapper(
                                        object
                                        sender,
                                        DoWorkEventArgs
                                        e
                                 )
                {
                    // Do main working stuff in here
                    
                    try
                    {
                        // Required so that later in the thread work we have a thread name for debugging etc...
                        setThreadName();

                        // Resets the wait time for work
                        resetWorkTimer();

                        // Reached only if setThreadName and resetWorkTimer succeed. If
                        // setThreadName throws, bRunning stays false for the whole of that run.
                        bRunning = true;

                        if (isLogInitialised())
                        {
                            trivial(LANG.task_worker_thread_started);
                        }

                        // Quit if the user wants to...
                        while (!cancelPending(sender, e))
                        {
                            // Example with iMilliWait 1000: work that ends 0.2 s into the pass
                            // sets the next time to 1.2 s. The Thread.Sleep(1000) that follows
                            // ends at about that moment, so work normally runs once per pass, and
                            // a slightly early wake only delays it by one more pass.
                            if (isTimeForWork())
                            {
                                // Do some work and set the next work time
                                workingWhileLoop(sender, e);
                                setNextWorkTime();
                            }

                            /*
                             * Sleep management
                             * 
                             * If we are supposed to sleep, then check if our timer is finished
                             */
                            
                            if
                                (isGoingToSleep() && countSheep())
                            {
                                // Breaking out ends DoWork normally. workerEnd then clears
                                // bRunning and sets bRestartReady, so wakeUpAndStart can begin a
                                // fresh run.
                                if (isLogInitialised())
                                {
                                    information(LANG.log_sleeping);
                                }
                                break;
                            }
                            else
                            {
                                // Checked again so that a stop requested during work does not cost
                                // an extra full pause. A stop that arrives during Thread.Sleep is
                                // still only noticed once the sleep ends, up to iMilliWait later.
                                if (!cancelPending(sender, e))
                                {
                                    // Wait for a bit before starting work again..
                                    Thread.Sleep(iMilliWait);
                                }
                            }
                        }
                    }
                    catch
                        (
                            Exception
                            ex
                        )
                    {
                        // On an exception save the traceback
                        string
                            sTraceback = ex.StackTrace;

                        // Log the traceback ..
                        if (isLogInitialised())
                        {
                            // The exception is absorbed here, so DoWork returns normally and
                            // workerEnd does not see it as e.Error; the loop does not resume after
                            // it.
                            error(LANG.io_log_error_1p,
                                                           ex.Message);
                            development(LANG.io_log_error_stack_1p,
                                                                   sTraceback);
                        }
                        // workerEnd runs afterwards and marks the worker stopped and restartable,
                        // once it is no longer busy.
                    }
                }

                private
                    void
                    workerEnd(
                                    object
                                    sender,
                                    RunWorkerCompletedEventArgs
                                    e
                             )
                {

                        // If we exited the lock by an exception ...
                        if (e.Error != null)
                        {
                            // e.Error is non-null only when an exception escaped workerWrapper's
                            // own catch, for example one thrown while logging inside that catch.
                            if (isLogInitialised())
                            {
                                error(LANG.io_log_error_1p,
                                                               e.Error.Message);
                                development(LANG.dev_log_stack_1p,
                                                                  e.Error.StackTrace);
                            }
                        }

                        // Do cleanup

                        if (isLogInitialised())
                        {
                            information(LANG.log_worker_end);
                        }

                        // Resetting these two flags lets the next start reach RunWorkerAsync.
                        // Clearing the name flag makes isThreadNameSet report false until the next
                        // run sets it.
                        bRestartReady = true;
                        bRunning  = false;

                        threadNameUnset();
                }

                protected
                    bool
                    cancelPending(
                                             object
                                             sender,
                                             DoWorkEventArgs
                                             e
                                 )
                {
                    System.ComponentModel.BackgroundWorker
                                                           worker;

                    // sender must be the BackgroundWorker that raised DoWork. Any other object
                    // makes this cast null, and reading CancellationPending then throws.
                    worker = sender as System.ComponentModel.BackgroundWorker;

                    if (worker.CancellationPending)
                    {
                        // Setting Cancel marks the run as cancelled in the completion event
                        // arguments that workerEnd receives.
                        e.Cancel = true;
                        return true;
                    }

                    return false;
                }

                virtual public
                    void
                    stop(
                                    bool
                                    bDisableIPO = false
                        )
                {
                        // Only requests cancellation and returns at once without waiting. The loop
                        // notices the request at its next cancelPending check.
                        bgWork.CancelAsync();
                }

                public virtual bool isBusy()
                {
                    if (bgWork != null)
                    {
                        // Becomes true as soon as RunWorkerAsync is called, and false only after
                        // the run has completed; false when no worker exists.
                        return bgWork.IsBusy;
                    }
                    else
                    {
                        return false;
                    }
                }

                virtual public
                    void
                    start()
                {
                    if (isLogInitialised())
                    {
                        // The readiness flag is logged before the check, so an ignored start still
                        // leaves a trace when a log exists.
                        information(LANG.log_starting_ready_1p, bRestartReady.ToString());
                    }

                    if
                        (bRestartReady)
                    {
                        // The flag is cleared before launching because BackgroundWorker throws if
                        // RunWorkerAsync is called while it is busy. A second start before
                        // workerEnd therefore stops here instead of reaching that call.
                        bRestartReady = false;
                        bgWork.RunWorkerAsync();
                    }
                }

                // Log management - this is all pretty standard........
                protected
                    void
                    initLog(
                                        string
                                        sName,
                                        string
                                        sPath,
                                        string
                                        sType
                           )
                {
                    // Must run before any wrapper below except setLoggingPriorityLevel and
                    // getLoggingPriorityLevel, since the others use faTaskLog without a null
                    // check. The worker loop checks isLogInitialised itself. Calling this again
                    // replaces the log, and the new log starts non-daily.
                    faTaskLog = new FALog(sName,
                                                sPath,
                                                sType);

                    faTaskLog.setDaily(false);
                }

                public XElement getLog
                    (
                        int
                        iLinesFromBottom                        = -1,
                        params LogPriority[]
                        importance
                    )
                {
                    // Calls that pass no priorities, such as getLog(5), bind to the virtual
                    // getLog(int) overload below. C# prefers an overload that applies in normal
                    // form over a params overload that only applies in expanded form.
                    return faTaskLog.getLog(   iLinesFromBottom,
                                                     importance);
                }

                protected
                    void
                    log(
                                LogPriority
                                lp,
                                System.DateTime
                                timestamp,
                                string
                                message
                        )
                {
                    faTaskLog.log
                                (
                                    lp,
                                    timestamp,
                                    message
                                );
                }

                virtual public
                    void
                    trivial(
                            string
                            message,
                            params string[]
                            paramVar
                                )
                {
                    faTaskLog.trivial
                                        (
                                            message,
                                            paramVar
                                        );
                }

                virtual public
                    void
                    information(
                            string
                            message,
                            params string[]
                            paramVar
                                )
                {
                    faTaskLog.information
                                        (
                                            message,
                                            paramVar
                                        );
                }

                virtual public
                    void
                    important
                    (
                        string
                        message,
                        params
                        string[]
                        paramVar
                    )
                {
                    faTaskLog.important     (
                                                message,
                                                paramVar
                                            );
                }

                virtual public
                    void
                    warning(
                            string
                            message,
                            params string[]
                            paramVar
                                )
                {
                    faTaskLog.warning
                                    (
                                        message,
                                        paramVar
                                    );
                }

                virtual public
                    void
                    error(
                            string
                            message,
                            params string[]
                            paramVar
                                )
                {
                    faTaskLog.error
                                    (
                                        message,
                                        paramVar
                                    );
                }

                virtual public
                    void
                    development
                                (
                                        string
                                        message,
                                        params string[]
                                        paramVar
                                )
                {
                    faTaskLog.development
                                    (
                                        message,
                                        paramVar
                                    );
                }

                virtual public
                    string
                    getID()
                {
                    return faTaskLog.getID();
                }

                protected
                    void
                    setID
                                (
                                    string
                                    id
                                )
                {
                    faTaskLog.setID(id);
                }

                virtual public
                    void
                    setType(
                                    string
                                    type
                           )
                {
                    faTaskLog.setType(type);
                }

                virtual public
                    string
                    getType()
                {
                    return faTaskLog.getType();
                }

                virtual public
                    string
                    getTimeStampFormat()
                {
                    return faTaskLog.getTimeStampFormat();
                }

                virtual public
                    void
                    setTimeStampFormat(
                                            string
                                            sFormat
                                    )
                {
                    faTaskLog.setTimeStampFormat(sFormat);
                }

                virtual public
                    XElement
                    getLog(
                                int
                                iLinesFromBottom = -1
                          )
                {
                    return faTaskLog.getLog(iLinesFromBottom);
                }

                virtual public
                    void
                    setLoggingPriorityLevel(
                                                LogPriority
                                                p
                                            )
                {
                    if (faTaskLog != null)
                    {
                        // Before initLog this does nothing, so a level set too early is lost and
                        // getLoggingPriorityLevel will not reflect it.
                        faTaskLog.setMinimumLoggingLevel(p);
                    }
                }

                public void setDailyLog(bool d)
                {
                    faTaskLog.setDaily(d);
                }

                public bool getDailyLog()
                {
                    return faTaskLog.getDaily();
                }

                public
                    LogPriority
                    getLoggingPriorityLevel()
                {
                    if (faTaskLog != null)
                    {
                        return faTaskLog.getMinimumLoggingLevel();
                    }
                    else
                    {
                        // Default reported when no log exists yet.
                        return LogPriority.IMPORTANT;
                    }
                }

                public
                    bool
                    isLogInitialised()
                {
                    // Every logging call in workerWrapper, workerEnd and start is guarded by this
                    // check, so a worker without initLog runs and fails silently.
                    return (faTaskLog != null);
                }

                /// <summary>
                /// The worker thread - needs to be protected so that wrappers like Print_UI can use it...
                /// </summary>
                /// <param name="sender"></param>
                /// <param name="e"></param>
                virtual protected
                    void
                    workingWhileLoop(
                                                object
                                                sender,
                                                DoWorkEventArgs
                                                e
                                    )
                {
                        // Base version throws. A subclass does one pass of work here, on the
                        // worker thread, between setThreadName and setNextWorkTime; any exception
                        // it throws ends the run through workerWrapper's catch.
                        throw new FAError_UnimplementedInheretedFunction();
                }
            }


            /// <summary>
            /// A worker whose loop never exits through the sleep countdown, carrying a per-instance
            /// FAVariableDB to which all variable calls are forwarded unchanged.
            /// </summary>
            public class FABackground_Variable : FABackground
            {
                public
                        FABackground_Variable(
                                        int
                                        iWait
                                )
                    : base
                           (
                                iWait
                           )
                {
                    // With sleeping disabled, isGoingToSleep is false on every pass, so only stop
                    // or an exception ends the loop.
                    setSleepable(   false);
                }

                ////////////////
                ///////////////

                // Variables

                //////////
                ///////

                /// <summary>
                /// A list of variables used to control behaviour, pagenumbering etc...
                /// </summary>
                private
                    MireTra.Native.Variables.FAVariableDB
                    vDB         = new
                                        MireTra.Native.Variables.FAVariableDB();

                public
                    MireTra.Agnostic.Variables.FAVariable[]
                    getAllVariables()
                {
                    // Returns a new array built from the store's list, so changing the array
                    // leaves the store as it is, though the variable objects themselves are
                    // shared.
                    return vDB.getAllVariables();
                }

                public void importAllVariablesFromXML(XElement e)
                {
                    // Appends imported variables to those already present without clearing them,
                    // so repeated imports can duplicate entries.
                    vDB.importAllVariablesFromXML(e);
                }

                public
                    int
                    getVariableCount()
                {
                    return vDB.getVariableCount();
                }

                public
                    void
                    clearVariables()
                {
                    vDB.clearVariables();
                }

                public
                    void
                    setVariable(
                                    MireTra.Agnostic.Variables.FAVariable
                                    v
                                )
                {
                    // Goes through the name, value and type overload, which calls FAVariableDB's
                    // generic setVariable with a string value. The first variable with this name
                    // is removed and the new one is appended at the end.
                    setVariable(
                                    v.getName(),
                                    v.getValue(),
                                    v.getType()
                               );
                }

                public
                    void
                    setVariable(
                                    string
                                    sName,
                                    string
                                    sValue,
                                    MireTra.Agnostic.Variables.FAVariableType
                                    vType
                               )
                {
                    // Resolves to FAVariableDB.setVariable<string>, so the value reaches
                    // addVariable<T> as text for every vType.
                    vDB.setVariable
                                (
                                    sName,
                                    sValue,
                                    vType
                                );
                }

                public
                    void
                    addVariable(
                                    MireTra.Agnostic.Variables.FAVariable
                                    v
                                )
                {
                    // Always appends, even when the name already exists, so several variables can
                    // share one name.
                    addVariable(
                                    v.getName(),
                                    v.getValue(),
                                    v.getType()
                               );
                }

                public
                    void
                    addVariable(
                                    string
                                    sName,
                                    string
                                    sValue,
                                    MireTra.Agnostic.Variables.FAVariableType
                                    vType
                               )
                {
                    // Resolves to FAVariableDB.addVariable<string>; no existing entry is touched.
                    vDB.addVariable
                                (
                                    sName,
                                    sValue,
                                    vType
                                );
                }

                public
                    MireTra.Agnostic.Variables.FAVariable[]
                    getAllVariablesWithName(
                                                string
                                                sName
                                           )
                {
                    // Matches in list order and returns an empty array when nothing matches.
                    return vDB.getAllVariablesWithName(sName);
                }

                public
                    void
                    deleteVariableWithNameAndValue
                                            (
                                                string
                                                sName,
                                                string
                                                sValue
                                            )
                {
                    // Removes only entries matching both name and value, leaving other values
                    // under the same name in place.
                    vDB.deleteVariableWithNameAndValue
                                                (
                                                    sName,
                                                    sValue
                                                );
                }

                public
                    void
                    deleteAllVariablesWithName(
                                                    string
                                                    sName
                                              )
                {
                    // Removes every entry with this name, whatever its value.
                    vDB.deleteAllVariablesWithName(sName);
                }
            }
        }
    }
}
