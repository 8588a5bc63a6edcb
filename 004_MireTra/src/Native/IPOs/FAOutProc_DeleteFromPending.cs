/*
 * FAOutProc_DeleteFromPending is a stage that deletes each received file from pending storage and
 * passes the file on to the post collection. Its background loop first moves everything from
 * prepare to process, then handles one file per pass while both the process and post collections
 * are unlocked. A file whose deletion throws is rebuilt as an FABadFile, and the bad-file and file
 * counters are adjusted. A file deleted without error is passed on unchanged.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Native.Tasks;
using MireTra.Native.Files;
using MireTra.Native.Variables;
using MireTra.Agnostic.Variables;

namespace MireTra.Native.IPOs
{
    public class FAOutProc_DeleteFromPending : FAOutProc
    {
        /// <summary>
        /// Passes an empty output string, because this stage deletes files rather than writing them
        /// anywhere.
        /// </summary>
        public FAOutProc_DeleteFromPending(String name, FATask t, EIPOType typ, Int32 iFileLimit = Int32.MaxValue)
            : base(name, "", t, typ, iFileLimit)
        {
            // Drops the file match that pairs the file-failed variable with true using the
            // dealbreaker group logic.
            removeFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.DEALBREAKER));

            // Marks the file-remove-from-batch applied variable as true for this stage.
            setAppliedVariable(new FAVariable(LANG.func_var_file_remove_from_batch,true));
        }

        public FAOutProc_DeleteFromPending(XElement e, EIPOType typ)
            : base(e, typ)
        {

        }

        /// <summary>
        /// Runs as a BackgroundWorker DoWork handler, so cancelPending is checked before each file.
        /// </summary>
        protected override void workingWhileLoop(Object sender, DoWorkEventArgs e)
        {
            // Moves everything at once before looping, so files added to prepare after this point
            // are not picked up in this run.
            moveAllFromPrepareToProcess();

            while (getProcessFileCount() > 0 && !cancelPending(sender, e))
            {
                trivial(LANG.outproc_pending_delete_log_file_count_1p, getPrepareFileCount().ToString());

                // Needs both locks free at once. If either is held, it only logs that it is busy
                // and tests the loop condition again without taking a file.
                if (!isProcessFilesLocked() && !isPostFilesLocked())
                {
                    lockProcessFiles();
                    lockPostFiles();

                    FAFileType f = getFirstProcessFile();
                    try
                    {
                        try
                        {
                            information(LANG.outproc_pending_delete_log_deleting_file_1p, (String)f);
                            f.deleteFromPending();
                        }
                        catch (Exception ex)
                        {
                            warning(LANG.outproc_pending_delete_log_deleting_file_fail_2p, f.getID(), ex.Message); // Couldn't delete file.
                            // Rebuilds the file from its exported variables as an FABadFile that
                            // carries the exception message, the stack trace and a false
                            // corresponding-file flag. The bad-file count goes up by one and the
                            // file count goes down by one.
                            f = new FABadFile(f.exportVariables());
                            ((FABadFile)f).setFailureReason(ex.Message);
                            ((FABadFile)f).setFailureReasonDev(ex.StackTrace);
                            ((FABadFile)f).setWithCorrespondingFile(false);

                            addToBadFileCount(1);
                            subtractFromFileCount(1);
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the first file always leaves the
                        // process collection. On success the original file goes to post; on
                        // failure the FABadFile does. The post lock is released before the process
                        // lock.
                        removeFirstProcessFile();
                        important(LANG.outproc_pending_delete_log_file_deleted_1p, f.getOriginalFileName());
                        addPostFile(true, f);
                        unlockPostFiles();
                        unlockProcessFiles();

                        // Each handled file, deleted or failed, sets the updated flag.
                        setCompleted(true);
                    }
                }
                else
                {

                    information(LANG.outproc_pending_delete_log_busy);
                }
            }
        }
    }
}
