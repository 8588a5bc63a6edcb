using System;
using System.Collections.Generic;
using System.Linq;
using MireTra.Native.Files;
using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;


namespace MireTra.Native.Files
{
    /// <summary>
    /// Holds files in escrow per batch name until each batch reports complete.
    /// </summary>
    public class FABatchEscrow_Handler
    {
        public bool batchExists(String be)
        {
            return getBatchIndex(be) > -1;
        }

        #region Accessors
        public FABatchEscrow getBatch(String sBatchName)
        {
            FABatchEscrow result = null;
            // Iterates a snapshot so the list can change during the loop.
            foreach (FABatchEscrow f in lBatches.ToArray())
            {
                if (sBatchName == f.getBatchName())
                {
                    result = f;
                    break;
                }
            }
            return result;
        }

        public FABatchEscrow getBatch(int i)
        {
            if (i > -1 && i < this.getBatchCount())
            {
                return lBatches[i];
            }
            return null;
        }

        public int getBatchCount()
        {
            return lBatches.Count;
        }

        public int[] getBatchSizes()
        {
            List<int> l = new List<int> { };
            int iC = getBatchCount();
            for (int i = 0; i < iC; i++)
            {
                FABatchEscrow fbe = getBatch(i);
                if (fbe != null)
                {
                    l.Add(fbe.getCurrentCount());
                }
            }
            return l.ToArray();
        }

        public int getBatchIndex(String sBatchName)
        {
            for (int i = 0; i < lBatches.Count; i++)
            {
                if (sBatchName == lBatches[i].getBatchName())
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Mutators
        protected List<FABatchEscrow> lBatches = new List<FABatchEscrow>();

        /// <summary>
        /// Returns an empty array, never null, when the batch is absent.
        /// </summary>
        protected FAFileType[] deleteBatchIfExists(String sBatchName)
        {
            int iIndex = getBatchIndex(sBatchName);
            FAFileType[] fHolder = new FAFileType[] { };
            if (iIndex > -1)
            {
                fHolder = lBatches[iIndex].removeAllFiles();
                lBatches.RemoveAt(iIndex);
            }
            return fHolder;
        }

        public FABatchEscrow removeBatch(String batchName)
        {
            //Want this to explicitly pass on out so we can collect
            //orphaned files
            FABatchEscrow result = getBatch(batchName);
            if (result != null)
            {
                lBatches.RemoveAt(getBatchIndex(batchName));
            }
            return result;
        }

        /// <summary>
        /// A batch file replaces any escrow of the same ID and inherits the files already collected
        /// there.
        /// </summary>
        private void addBatch(FABatchFile be)
        {
            //Get the "nomads" from the previous batch.
            FAFileType[] fHolder = deleteBatchIfExists(be.getID());

            FABatchEscrow bHolder = new FABatchEscrow(be);
            if (fHolder != null && fHolder.Length > 0)
            {
                //Any nomad files? Add 'em in.
                bHolder.addFiles(fHolder);
            }
            //Dock the new batch in your directory.
            lBatches.Add(bHolder);
        }

        private void addOrphan(FAFileType be,FAFileType[] tNomads = null)
        {
            FABatchEscrow bHolder = new FABatchEscrow(be);
            if (tNomads != null)
            {
                bHolder.addFiles(tNomads);
            }
            lBatches.Add(bHolder);
        }
       

        private void addBatchFromOrphan(FAFileType be)
        {
            //Not associated with any batch. If there were orphaned file and 
            //and orphan batch file, IBE (in batch escrow) might actually be a batch file
            //rather than a regular old orphan file.
            FAFileType[] tNomads = deleteBatchIfExists(be.getVariableSafe(LANG.func_var_string_batch_id,FAVariableType.STRING).getValue());
            addOrphan(be,tNomads);
        }

        public void addFilesToBatch(params FAFileType[] aF)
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
                        // A batch file with no batch ID uses its own ID and records it on itself,
                        // so later lookups match it.
                        sID = f.getID();
                        f.setVariable<String>(LANG.func_var_string_batch_id,sID,FAVariableType.STRING);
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
                    f.trivial(LANG.file_log_adding_to_batch_escrow);
                    lBatches[iIndex].addFile(f);
                }
                else
                {
                    f.trivial(LANG.file_log_adding_to_batch_escrow_orphan);
                    // No escrow under this ID yet: a new one is created from this file.
                    addBatchFromOrphan(f);
                }
            }
        }


        public FAFileType[] getReadyBatches()
        {
            List<FAFileType> lHolder = new List<FAFileType>();
            foreach (FABatchEscrow f in lBatches.ToArray())
            {
                if (f.isBatchComplete())
                {
                    // Collects and removes in one pass, so each complete batch is handed out
                    // exactly once.
                    lHolder.AddRange(f.getOrderedFiles());
                    removeBatch(f.getBatchName());
                }
            }
            return lHolder.ToArray();
        }

        #endregion
    }
}
