using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MireTra.Native.Files
{
    /// <summary>
    /// Same escrow, but each batch remembers the stage index it was opened at, and release is per
    /// index.
    /// </summary>
    public class FABatchEscrowInterIPO_Handler : FABatchEscrow_Handler
    {
        #region Accessors
        public new FABatchEscrowInterIPO getBatch(String sBatchName)
        {
            return (FABatchEscrowInterIPO)base.getBatch(sBatchName);
        }
        #endregion

        #region Mutators
        public new FABatchEscrowInterIPO removeBatch(String sBatchName)
        {
            return (FABatchEscrowInterIPO)base.removeBatch(sBatchName);
        }

        protected void addBatch(FABatchFile be, int ipoIndex, FAFileType[] tNomads = null)
        {                       
            //Get the "nomads" from the previous batch.
            FAFileType[] fHolder = deleteBatchIfExists(be.getID());

            // Unlike the base version, fHolder is passed on even when empty.
            FABatchEscrowInterIPO bHolder = new FABatchEscrowInterIPO(be,ipoIndex);
            bHolder.addFiles(fHolder);
            if (tNomads != null)
            {
                bHolder.addFiles(tNomads);
            }
            //Dock the new batch in your directory.
            lBatches.Add((FABatchEscrow) bHolder);
        }

        protected void addOrphan(FAFileType be, int ipoIndex, FAFileType[] tNomads = null)
        {
            // A batch file reaching the orphan path is turned into a proper batch instead of an
            // orphan holder.
            if (be.getType().ToLower() == Languages.getTextLower(LANG.func_noun_batch))
                addBatch((FABatchFile)be,ipoIndex,tNomads);
            else
            {
                FABatchEscrowInterIPO bHolder = new FABatchEscrowInterIPO(be,ipoIndex);
                if (tNomads != null)
                {
                    bHolder.addFiles(tNomads);
                }
                lBatches.Add((FABatchEscrow)bHolder);
            }
        }

        public void addBatchFromOrphan(FAFileType be,int ipoIndex)
        {
            //Not associated with any batch. If there were orphaned file and 
            //and orphan batch file, IBE (in batch escrow) might actually be a batch file
            //rather than a regular old orphan file.
            FAFileType[] fHolder = deleteBatchIfExists(be.getVariableSafe(LANG.func_var_string_batch_id,FAVariableType.STRING).getValue()); 

            addOrphan(be,ipoIndex,fHolder);
        }

        public void addFilesToBatch(FAFileType af, int ipoIndex)
        {
            addFilesToBatch(new FAFileType[] { af },ipoIndex);
        }

        public void addFilesToBatch(FAFileType[] aF, int ipoIndex)
        {
            //Insert into a batch (or make one) and append files to the batch!
            foreach (FAFileType f in aF)
            {
                String sID = f.getVariableSafe(LANG.func_var_string_batch_id,FAVariableType.STRING).getValue();
                if (sID == "")
                {
                    //If this is an FAB file and is not associated with a batch, make it be one!
                    if (f.getType().ToLower() == Languages.getTextLower(LANG.func_noun_batch))
                    {
                        // Unlike the base handler, the derived ID is not written back onto the
                        // file.
                        sID = f.getID();
                    }
                    else
                    {
                        //Is not an FAB file and isn't associated with a batch!
                        //Probably user error of some sort. 
                        throw new FAError_DoesNotBelongInBatch(f);
                    }
                }
                int iIndex = getBatchIndex(sID);
                if (iIndex >= 0)
                {
                    //Batch exists
                    f.trivial(LANG.file_log_adding_to_batch_index_1p,new string[] {iIndex.ToString()});
                    lBatches[iIndex].addFile(f);
                }
                else
                {
                    // addBatchFromOrphan looks up the file's stored batch ID, which stays empty
                    // for a batch file that had none.
                    addBatchFromOrphan(f,ipoIndex);
                }
            }
        }

        /// <summary>
        /// Remove all batches whose IPO index is at or beyond the IPO total.
        /// </summary>
        /// <param name="iIPOTotal"></param>
        /// <returns></returns>
        public FABatchEscrow[] removeAllOutOfReachBatchEscrows(int iIPOTotal)
        {
            List<FABatchEscrow> lTemp = new List<FABatchEscrow> { };
            // The foreach cast throws if any entry is not an FABatchEscrowInterIPO.
            foreach(FABatchEscrowInterIPO f in lBatches.ToArray()) {
                if (f.getIPOIndex() >= iIPOTotal)
                {
                    lTemp.Add(removeBatch(f.getBatchName()));
                }
            }
            return lTemp.ToArray();
        }

        /// <summary>
        /// Releases only complete batches opened at index i; bOrderbatch selects the ordered list
        /// instead of all files plus the batch file.
        /// </summary>
        public FAFileType[] getReadyBatchesForIndex(int i,bool bOrderbatch=false)
        {
            List<FAFileType> lHolder = new List<FAFileType>();
            foreach (FABatchEscrow f2 in lBatches.ToArray())
            {
                FABatchEscrowInterIPO f = (FABatchEscrowInterIPO)f2;
                if (f.getIPOIndex() == i && f.isBatchComplete())
                {
                    if (bOrderbatch)
                    {
                        lHolder.AddRange(f.getOrderedFiles());
                    }
                    else
                    {
                        lHolder.AddRange(f.getAllFilesWithBatch());
                    }
                    removeBatch(f.getBatchName());
                }
            }
            return lHolder.ToArray();
        }

        /// <summary>
        /// Read-only check; unlike getReadyBatchesForIndex it removes nothing.
        /// </summary>
        public Boolean isBatchReadyForIndex(int index)
        {
            foreach (FABatchEscrow f2 in lBatches.ToArray())
            {
                FABatchEscrowInterIPO f = (FABatchEscrowInterIPO)f2;
                if (f.getIPOIndex() == index && f.isBatchComplete())
                {
                    return true;

                }
            }
            return false;
        }
        #endregion
    }
}
