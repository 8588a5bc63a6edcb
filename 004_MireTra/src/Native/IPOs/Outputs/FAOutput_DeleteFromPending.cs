using MireTra.Native.Variables;
using System;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Agnostic;
using System.Xml.Linq;
using System.ComponentModel;

/// <summary>
/// Defines the <see cref="MireTra.Native.IPOs.Outputs" />.
/// </summary>
namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Defines the <see cref="FAOutput_DeleteFromPending" />.
    /// </summary>
    public class FAOutput_DeleteFromPending : FAOutput
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_DeleteFromPending"/> class.
        /// </summary>
        /// <param name="name">The name<see cref="string"/>.</param>
        /// <param name="t">The t<see cref="FATask"/>.</param>
        /// <param name="iFileLimit">The iFileLimit<see cref="int"/>.</param>
        public FAOutput_DeleteFromPending(string name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, "", t, iFileLimit)
        {
            // Failed files are excluded outright, since the dealbreaker group rejects any file
            // whose failed flag equals true.
            removeFileMatch(new FAVariableMatch(new FAVariable(LANG.func_var_file_failed, "true", FAVariableType.BOOL), FAMatchLogic.EQUALS, FAGroupLogic.DEALBREAKER));
            // Every file this output handles is marked for removal from its batch.
            setAppliedVariable(new FAVariable(LANG.func_var_file_remove_from_batch, true));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_DeleteFromPending"/> class.
        /// </summary>
        /// <param name="e">The e<see cref="XElement"/>.</param>
        public FAOutput_DeleteFromPending(XElement e) : base(e)
        {

        }

        /// <summary>
        /// The workingWhileLoop.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/>.</param>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            // move all prep to process
            moveAllFromPrepareToProcess();
            
            // loop while any files in process
            while (getProcessFileCount() > 0 && !cancelPending(sender, e))
            {
                // The logged count is the prepare queue, not the process queue the loop drains,
                // because everything was moved to process above.
                trivial(LANG.output_pending_delete_log_file_count_1p, getPrepareFileCount().ToString());
                if (!isProcessFilesLocked() && !isPostFilesLocked())
                {
                    // process current file
                    lockProcessFiles();
                    lockPostFiles();
                    // Both queues stay locked from here until the finally block, so no other stage
                    // can touch the first file while it is deleted.
                    FAFileType r = getFirstProcessFile();
                    FAFileType postFileToAdd = r;
                    try
                    {
                        information(LANG.output_pending_delete_log_deleting_file_1p, (string)r);
                        r.deleteFromPending();
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be removed from pending goes on as a bad file with no
                        // corresponding file, and the counters move one unit from files to bad
                        // files.
                        warning(LANG.output_pending_delete_log_deleting_file_fail_2p, r.getID(), ex.Message);
                        // if file fails, turn it into a bad file
                        postFileToAdd = new FABadFile(r.exportVariables());
                        ((FABadFile)postFileToAdd).setFailureReason(ex.Message);
                        ((FABadFile)postFileToAdd).setFailureReasonDev(ex.StackTrace);
                        ((FABadFile)postFileToAdd).setWithCorrespondingFile(false);
                        addToBadFileCount(1);
                        subtractFromFileCount(1);
                    }
                    finally
                    {
                        // The finally block always dequeues the file, posts it and unlocks,
                        // whether or not the delete succeeded; without it a failure would leave
                        // both queues locked and the same file at the head forever.
                        removeFirstProcessFile();
                        important(LANG.output_pending_delete_log_file_deleted_1p, postFileToAdd.getOriginalFileName());
                        addPostFile(true, postFileToAdd);
                        unlockPostFiles();
                        unlockProcessFiles();
                        setCompleted(true);
                    }
                }
                else
                {
                    information(LANG.output_pending_delete_log_busy);
                }
            }
        }
    }
}
