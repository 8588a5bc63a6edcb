/*
 * Runs files through an ordered chain of process stages and collects what leaves the end. The
 * handler's fileIn queues incoming files on a ready list. Its background loop feeds that list to
 * stage 0 through filesToProcess, then on each pass takes finished files from every stage whose
 * updated flag is set and routes them to the next stage that matches, delaying files a stage
 * cannot take yet. Files that pass every stage land on a post-ready list, which the handler's
 * fileOut drains. Each stage moves files between its prepare, process and post lists under boolean
 * locks, and calls setCompleted so the handler notices its output.
 */
using MireTra.Agnostic.Branding;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.ImportExport;
using MireTra.Native.IPOs.Inputs;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.Tasks;
using MireTra.Native.Utility;
using MireTra.Native.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Processes
{
    /// <summary>
    /// The post-ready lock and flag pair with the ready lock and flag of the base class: fileIn
    /// fills the ready side, the working loop consumes it, and files leaving the last stage fill
    /// the post-ready side for fileOut.
    /// </summary>
    public class FAProcessHandler : FAIPOHandler
    {
        private bool bPostReadyFilesLocked = false;
        private bool bPostReady = false;
        /// <summary>
        /// Holds files that have gone past the last stage and are waiting to be taken by fileOut.
        /// </summary>
        private List<FAFileType> lPostReadyFiles = new List<FAFileType>();


        public void setPostReady(bool r)
        {
            bPostReady = r;
        }

        public bool isPostReady()
        {
            return bPostReady;
        }

        public void makePostReady()
        {
            setPostReady(true);
        }

        public void resetPostReady()
        {
            setPostReady(false);
        }

        protected bool isPostReadyFilesLocked()
        {
            return bPostReadyFilesLocked;
        }

        protected void lockPostReadyFiles()
        {
            setPostReadyFilesLock(true);
        }

        protected void unlockPostReadyFiles()
        {
            setPostReadyFilesLock(false);
        }

        protected void setPostReadyFilesLock(bool l)
        {
            bPostReadyFilesLocked = l;
        }

        public bool addProcess(FAProcess p)
        {
            return addIPO(p);
        }

        public FAProcess getProcess(int index)
        {
            return (FAProcess)(getIPO(index));
        }

        public FAProcess getProcessByName(String name)
        {
            return (FAProcess)(getIPOByName(name));
        }

        public FAProcess[] getInputsByType(Type o)
        {
            return FATypeConversionFunctions.convertIPOsToProcesses(getIPOsByType(o));
        }

        public void deleteAllProcesses()
        {
            deleteAllIPO();
        }

        public void deleteProcesses(int index)
        {
            deleteIPO(index);
        }

        public void deleteProcessByName(String name)
        {
            deleteIPOByName(name);
        }

        public int getProcessCount()
        {
            return getIPOCount();
        }

        public FAProcess[] getAllProcesses()
        {
            return FATypeConversionFunctions.convertIPOsToProcesses(getIPOs());
        }

        protected int getProcessIndex()
        {
            return getIPOIndex();
        }

        protected void resetProcessesIndex()
        {
            resetIPOIndex();
        }

        protected void setProcessIndex(int i)
        {
            setIPOIndex(i);
        }

        protected void addPostReadyFiles(params FAFileType[] f)
        {
            lPostReadyFiles.AddRange(f);
        }

        /// <summary>
        /// Returns a copy and empties the list, so each file is handed out once; two calls in a row
        /// return the files and then an empty array.
        /// </summary>
        protected FAFileType[] getPostReadyFiles()
        {
            FAFileType[] f = lPostReadyFiles.ToArray();
            clearPostReadyFiles();
            return f;
        }

        protected void clearPostReadyFiles()
        {
            lPostReadyFiles.Clear();
        }

        /// <summary>
        /// Routes files onward from stage index: each stage takes the files it matches, the rest
        /// are offered to the batching check for the next stage, and whatever is left after the
        /// last stage goes to the post-ready list. With index equal to the stage count the loop
        /// does not run, and every file goes straight to the post-ready list.
        /// </summary>
        public void filesToProcess(int index, params FAFileType[] f)
        {
            List<FAFileType> l = new List<FAFileType>();
            List<FAFileType> files = new List<FAFileType>();

            l.AddRange(f);
            List<FAFileType> failedFiles = new List<FAFileType>();
            // Counts the files accepted during this whole call, across all stages visited, and is
            // the number isFull is asked about.
            int fileCount = 0;
            for (;index < getProcessCount(); index++)
            {
                if (l.Count > 0)
                {
                    // i only counts down the starting length, so each file is visited once. j
                    // advances only past non-matching files, because a matched file is removed and
                    // the next one slides into slot j. With A, B and C, where A and C match: A is
                    // removed, B stays and j becomes 1, then C is removed, leaving only B.
                    for (int i = l.Count, j = 0;i > 0;i--)
                    {
                        List<FALogLine> errors = new List<FALogLine>();
                        if (getProcess(index).fileMatch(l[j], ref errors))
                        {
                            // A matched batch member is taken regardless of the limit. Other files
                            // are taken only while the stage is not full; otherwise they are
                            // parked as delayed files for this stage and offered again later by
                            // the working loop.
                            if (l[j].isPartOfBatch() || !(getProcess(index).isFull(fileCount)))
                            {
                                l[j].resetDelayed();
                                files.Add(l[j]);
                                fileCount++;
                            }
                            else
                            {
                                addDelayedFile(l[j], index);
                            }
                            // Accepted and delayed files both leave the list here, so neither is
                            // offered to later stages in this call.
                            l.RemoveAt(j);
                        }
                        else
                        {
                            j++;
                        }
                    }
                }

                // If the stage's prepare list is locked, the stage hands every file back, and
                // those files are delayed at this index instead of being dropped.
                FAFileType[] fs = getProcess(index).fileInSafely(files.ToArray());

                foreach (FAFileType file in fs)
                {
                    addDelayedFile(file, index);
                }
                fs = null;
                
                files.Clear();
                FAFileType[] xs = l.ToArray();
                l.Clear();
                // Files that no stage has matched so far go through the batching check for the
                // next stage. Only what that check returns travels on, and an empty result ends
                // the walk early.
                l.AddRange(processFilesToBatchForIndex(xs, index + 1));
                if (l.Count == 0)
                {
                    break;
                }
            }
            

            // Files left over after the last stage become post-ready output, and the post-ready
            // flag is raised.
            if (l.Count > 0)
            {
                lockPostReadyFiles();
                addPostReadyFiles(l.ToArray());
                unlockPostReadyFiles();
                makePostReady();
            }
        }

        /// <summary>
        /// One pass of the background work. It visits the stages from the saved index, moves each
        /// updated stage's output on to the next stage, and retries files delayed at that stage. It
        /// then releases finished batches past the last stage, and only after that feeds new ready
        /// files into stage 0.
        /// </summary>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            int index = getProcessIndex();
            int c = getProcessCount();

            for (; index < c; index++)
            {
                if (cancelPending(sender, e))
                {
                    break;
                }
                
                FAFileType[] accepted = null;
                // A stage's output is read only after the stage signals through setCompleted.
                // Resetting the flag right away keeps the same signal from being handled on the
                // next pass.
                if (getProcess(index).isUpdated())
                {
                    accepted = getProcess(index).fileOut();
                    getProcess(index).resetUpdated();
                }
                if (accepted != null)
                {
                    // The output goes through the batching filter before it moves on. The last
                    // stage has no next stage, so false is passed for the order flag.
                    accepted = filesPartOfBatch(accepted, index, ((index + 1) < c) ? getProcess(index + 1).orderExpected() : false);
                    if (accepted.Length > 0)
                    {
                        filesToProcess(index + 1, accepted);
                    }
                }
                
                // Delayed files are offered again at this same index, so a stage that was full or
                // locked gets another chance on every pass.
                if (getDelayedFilesCount() > 0)
                {
                    filesToProcess(index, getDelayedFiles(index));
                }
            }
            // Batches completed after the last stage are released with index c, which sends them
            // straight to the post-ready list.
            if (isBatchReadyForIndex(c))
            {
                filesToProcess(c, getBatchFilesReadyForIPOIndex(c, false));
            }
            // If cancellation broke the loop early, the next pass resumes at the stage reached; a
            // full pass starts again at 0.
            setProcessIndex((index < c) ? index : 0);

            // New ready files enter only when there is no cancellation, at least one stage exists
            // and fileIn does not hold the ready lock; otherwise the loop may go to sleep. With no
            // stages, ready files stay queued.
            if (!cancelPending(sender, e) && c > 0 && !isReadyFilesLocked() && isReady())
            {
                lockReadyFiles();
                filesToProcess(0, getReadyFiles());
                unlockReadyFiles();
                resetReady();
            }
            else
            {
                if (readyToSleep())
                {
                    goToSleep();
                }
            }
        }

        public void initLog(String sPath, params FALogLine[] ls)
        {
            base.initLog(Languages.getTextLower(LANG.func_noun_process), sPath, ls);
        }

        /// <summary>
        /// Takes files and applies them to Processes.
        /// </summary>
        public override FAFileType[] fileIn(params FAFileType[] f)
        {
            // Returns the files that were not taken. The input comes back unchanged when it is
            // empty or the ready list is locked, and an empty array comes back once everything is
            // queued.
            if (f.Length > 0 && !isReadyFilesLocked())
            {
                lockReadyFiles();
                try
                {
                    // If the base step throws, f still holds the original array, so the catch
                    // hands every file back to the caller.
                    f = base.fileIn(f);
                    addReadyFiles(f);
                }
                catch (Exception e)
                {
                    warning(LANG.dev_log_stack_1p, e.Message);
                    unlockReadyFiles();
                    return f;
                }
                unlockReadyFiles();
                // Counted after the catch, so files are counted only once they are taken.
                iFileCount += f.Length;
                wakeUpAndStart();
                makeReady();
                return new FAFileType[]{};
            }
            else
            {
                return f;
            }
            
        }

        /// <summary>
        /// Hands out everything on the post-ready list and lowers iFileCount by the same number,
        /// balancing the increase made when fileIn queued the files.
        /// </summary>
        public override FAFileType[] fileOut()
        {
            lockPostReadyFiles();
            FAFileType[] f = getPostReadyFiles();
            iFileCount -= f.Length;
            unlockPostReadyFiles();
            return f;
        }

        public override void startAllIPO()
        {
            for (int i = 0; i < getProcessCount(); i++)
            {
                getProcess(i).start();
            }
        }

        public override void stopAllIPO(bool bDisableLogging = false)
        {
            for (int i = 0; i < getProcessCount(); i++)
            {
                getProcess(i).stop(bDisableLogging);
            }
        }

        public FAProcess[] getAllErrorProcesses()
        {
            return (FAProcess[])(getAllErrored());
        }

        public int getAllErrorProcessesCount()
        {
            return (getAllErroredCount());
        }

        /// <summary>
        /// Adds one stage for each child element named by the lower-case process noun, in document
        /// order, after any stages already present.
        /// </summary>
        public override void importFromXML(XElement e)
        {
            foreach (XElement x in e.Elements(Languages.getTextLower(LANG.func_noun_process)))
            {
                addProcess(FAIPOImporter.importProcess(x));
            }
        }
    }

    /// <summary>
    /// One stage in the chain. Subclasses do their work in workingWhileLoop and call setCompleted
    /// when output is ready for the handler to collect.
    /// </summary>
    public class FAProcess : FAIPO
    {
        /// <summary>
        /// The default limit of Int32.MaxValue leaves the stage effectively unbounded, and the
        /// stage's own name is recorded under the last-process variable.
        /// </summary>
        public FAProcess(String name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, "", t.getBaseFolder(), LANG.func_noun_process, iFileLimit)
        {
            addAppliedVariable(LANG.func_var_string_last_process, getName(), FAVariableType.STRING);
        }

        public FAProcess(XElement e) : base(e, LANG.func_noun_process)
        {

        }

        protected void setCompleted(bool u)
        {
            setUpdated(u);
        }

        public override XElement exportToXML()
        {
            return base.exportToXML();
        }

        public override void importFromXML(XElement n)
        {
            base.importFromXML(n);
        }

        /// <summary>
        /// Called from the handler's filesToProcess. It returns every file untouched when the
        /// prepare list is locked, so the caller can delay them, and an empty array when all were
        /// taken.
        /// </summary>
        public FAFileType[] fileInSafely(params FAFileType[] f)
        {
            if (isPrepareFilesLocked() == false)
            {
                fileIn(f);
                return new FAFileType[] { };
            }
            return f;
        }

        public override void fileIn(params FAFileType[] f)
        {
            lockPrepareFiles();
            addPrepareFile(true, f);
            unlockPrepareFiles();
            base.fileIn(f);
        }
    }

    /// <summary>
    /// Deletes each matched file from its pending location and forwards it; a failed delete turns
    /// the file into a bad file, which still moves on.
    /// </summary>
    public class FAProcess_DeleteFromPending : FAProcess
    {
        public FAProcess_DeleteFromPending(String sName, FATask t, int iLimit = Int32.MaxValue) : base(sName, t, iLimit)
        {
            // Because the match is a dealbreaker, only files whose remove-mid-task variable equals
            // true can match.
            addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_remove_file_mid_task, true), FAMatchLogic.EQUALS, FAGroupLogic.DEALBREAKER));
            removeFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.DEALBREAKER));
            // Files passing through this stage get the remove-from-batch variable set to true.
            setAppliedVariable(new FAVariable(LANG.func_var_file_remove_from_batch, true));
        }

        public FAProcess_DeleteFromPending(XElement e) : base(e)
        {

        }

        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            // All prepared files move to the process list in one step before the loop starts.
            moveAllFromPrepareToProcess();
            trivial(LANG.process_pending_delete_log_file_count_1p, getPrepareFileCount().ToString());
            while (getProcessFileCount() > 0 && !cancelPending(sender, e))
            {
                // While either list is locked, the loop logs that the stage is busy and checks
                // again at once, with no wait.
                if (!isProcessFilesLocked() && !isPostFilesLocked())
                {
                    lockProcessFiles();
                    lockPostFiles();
                    FAFileType f = getFirstProcessFile();
                    try
                    {
                        information(LANG.process_pending_delete_log_deleting_file_1p, (String)f);
                        f.deleteFromPending();
                    }
                    catch (Exception x)
                    {
                        warning(LANG.process_pending_delete_log_deleting_file_fail_2p, f.getID(), x.Message);
                        // The replacement bad file is built from the original's exported variables
                        // and records the message and stack trace. The counters move one file from
                        // the file count to the bad-file count.
                        f = new FABadFile(f.exportVariables());
                        ((FABadFile)f).setFailureReason(x.Message);
                        ((FABadFile)f).setFailureReasonDev(x.StackTrace);
                        ((FABadFile)f).setWithCorrespondingFile(false);
                        addToBadFileCount(1);
                        subtractFromFileCount(1);
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the file always leaves the process
                        // list and reaches the post list, and both locks are released.
                        removeFirstProcessFile();
                        addPostFile(true, f);
                        unlockPostFiles();
                        unlockProcessFiles();
                        // Sets the updated flag that the handler's working loop checks with
                        // isUpdated.
                        setCompleted(true);
                    }
                }
                else
                {
                    information(LANG.process_busy);
                }
            }
        }
    }


    /// <summary>
    /// Drops each matched file. Files are not added to the post list, so nothing leaves this stage
    /// for the next one.
    /// </summary>
    public class FAProcess_Null : FAProcess
    {
        public FAProcess_Null(String sName, FATask t, int iLimit = Int32.MaxValue) : base(sName, t, iLimit)
        {
            // Only files whose batch-file variable is not true can match.
            addFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, true), FAMatchLogic.NOT_EQUAL, FAGroupLogic.AND));
            removeFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.DEALBREAKER));
        }

        public FAProcess_Null(XElement e) : base(e)
        {

        }

        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                trivial(LANG.process_null_1p, getPrepareFileCount().ToString());
                while (getPrepareFileCount() > 0 && !cancelPending(sender, e))
                {
                    if (!isPrepareFilesLocked())
                    {
                        lockPrepareFiles();
                        FAFileType f = removeFirstPrepareFile();
                        f.information(LANG.process_null_nulling_file_1p, f.getID());
                        f = null;
                        unlockPrepareFiles();
                        setCompleted(true);
                    }
                    else
                    {
                        trivial(LANG.process_busy);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Stamps each batch file with the variable to order the batch by and the sort direction, both
    /// taken from this stage's own variables.
    /// </summary>
    public class FAProcess_BatchFileSort : FAProcess
    {
        public FAProcess_BatchFileSort(String name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, t, iFileLimit)
        {
            setFileMatch(new FAVariableMatch[]
            {
                    new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.AND)
            });
            setSortVariables();
        }

        public FAProcess_BatchFileSort(XElement e) : base(e)
        {
            // If either sort variable is missing after loading, both are set back to the defaults;
            // when both exist, the loaded values are kept.
            if (getVariableByName(LANG.func_var_batch_order_by_variable) == null ||
                   getVariableByName(LANG.func_var_batch_order_ascending) == null)
            {
                setSortVariables();
            }
        }

        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                trivial(LANG.process_batch_sort_var_1p, getPrepareFileCount().ToString());
                moveAllFromPrepareToProcess();
                while (getProcessFileCount() > 0 && !cancelPending(sender, e))
                {
                    if (!isProcessFilesLocked() && !isPostFilesLocked())
                    {
                        lockProcessFiles();
                        lockPostFiles();
                        FAFileType f = removeFirstProcessFile();
                        // The stage's current sort settings are set on the file before it is
                        // forwarded.
                        f.setVariable(getVariableByName(LANG.func_var_batch_order_by_variable));
                        f.setVariable(getVariableByName(LANG.func_var_batch_order_ascending));
                        addPostFile(true, f);
                        unlockPostFiles();
                        unlockProcessFiles();

                        setCompleted(true);
                    }
                    else
                    {
                        trivial(LANG.process_busy);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void setSortVariables()
        {
            // The defaults order by the order-received variable, ascending.
            setVariable(LANG.func_var_batch_order_by_variable, LANG.func_var_int_file_order_received, FAVariableType.STRING);
            setVariable(LANG.func_var_batch_order_ascending, "true", FAVariableType.BOOL);
        }
    }

    /// <summary>
    /// Differs from FAProcess_AddVariable only in setting the overwrite flag to true.
    /// </summary>
    public class FAProcess_SetVariable : FAProcess
    {
        public FAProcess_SetVariable(String name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, t, iFileLimit)
        {
            setAppliedVariable(LANG.func_var_example, "set to files", FAVariableType.STRING);
            setVariable(LANG.func_var_bool_overwrite_applicable_variables, true, FAVariableType.BOOL);
        }

        public FAProcess_SetVariable(XElement e) : base(e)
        {
        }
    }

    /// <summary>
    /// Same as FAProcess_SetVariable except that the overwrite flag is false.
    /// </summary>
    public class FAProcess_AddVariable : FAProcess
    {
        public FAProcess_AddVariable(String name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, t, iFileLimit)
        {
            setAppliedVariable(LANG.func_var_example, "set to files", FAVariableType.STRING);
            setVariable(LANG.func_var_bool_overwrite_applicable_variables, false, FAVariableType.BOOL);
        }

        public FAProcess_AddVariable(XElement e) : base(e)
        {
        }
    }

    public class FAProcess_RemoveVariable : FAProcess
    {
        public FAProcess_RemoveVariable(String name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, t, iFileLimit)
        {
            // Each variable named func_var_string_variable_name holds, as its value, the name of a
            // variable to strip from files; the default value names func_var_example.
            addVariable(LANG.func_var_string_variable_name, LANG.func_var_example, FAVariableType.STRING);
        }

        public FAProcess_RemoveVariable(XElement e) : base(e)
        {
        }

        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                trivial(LANG.process_remove_var_1p, getPrepareFileCount().ToString());
                moveAllFromPrepareToProcess();
                while (getProcessFileCount() > 0 && !cancelPending(sender, e))
                {
                    if (!isProcessFilesLocked() && !isPostFilesLocked())
                    {
                        lockProcessFiles();
                        lockPostFiles();
                        FAFileType f = removeFirstProcessFile();

                        // Every such variable is read, so several names can be removed in one
                        // pass.
                        FAVariable[] fs = getAllVariablesWithName(LANG.func_var_string_variable_name);
                        foreach (FAVariable fx in fs)
                        {
                            // Repeats until the file no longer has a variable with that name, so
                            // duplicates are all removed.
                            while (f.hasVariable(fx.getValue()))
                            {
                                f.information(LANG.process_remove_var_removing_2p, fx.getValue(), f.getID());
                                f.deleteVariable(fx.getValue());
                            }
                        }
                        addPostFile(true, f);
                        unlockPostFiles();
                        unlockProcessFiles();

                        setCompleted(true);
                    }
                    else
                    {
                        trivial(LANG.process_busy);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
