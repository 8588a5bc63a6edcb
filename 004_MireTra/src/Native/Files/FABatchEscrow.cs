/*
 * Collects the documents of one batch until the batch header has arrived and the accepted count
 * equals the expected total, then returns them sorted, with the header last. Either constructor
 * can start the escrow. Starting from the header supplies the name, sort variable, direction and
 * total, while starting from a first orphan document takes the name from its batch id. Later
 * documents pass through addFile, which sends headers to the header overload, rejects other batch
 * ids and removes flagged documents from the expected total. getOrderedFiles sorts only while the
 * verified flag is clear, and adding a header clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;

namespace MireTra.Native.Files
{
    public class FABatchEscrow
    {
        private string sBatchName;
        private FABatchFile bFile;
        /// <summary>
        /// Expected number of accepted documents. When it comes from a header, it is the header
        /// total minus the documents already ignored, and each document ignored afterwards lowers
        /// it by one.
        /// </summary>
        private int iMaxContent;
        /// <summary>
        /// Number of accepted documents held; isBatchComplete compares this against iMaxContent.
        /// </summary>
        private int iCurrentContent;
        /// <summary>
        /// Documents rejected as removed or failed, kept so that a header arriving later can
        /// subtract them from its total.
        /// </summary>
        private int iIgnoredContent;

        /// <summary>
        /// True once the held list has been sorted for the current settings, which lets
        /// getOrderedFiles skip sorting.
        /// </summary>
        private bool bOrderVerified = false;
        private string sOrderVariable = "";
        private bool bOrderAscending = true;

        /// <summary>
        /// Accepted documents in arrival order until reOrderFiles replaces them with the sorted
        /// sequence.
        /// </summary>
        private System.Collections.Generic.List<FAFileType> lBatchFiles = new System.Collections.Generic.List<FAFileType>();

        //Constructors:       
        /// <summary>
        /// Creates new escrow from batch
        /// </summary>
        /// <param name="b">Batch file, if batch file hasn't been converted from FAFileType to FABatchEscrow yet</param>
        public FABatchEscrow(FABatchFile b)
        {
            this.bFile = b;
            // The ascending flag defaults to true when the header lacks it. The total is taken as
            // it stands, since no document can have been ignored yet.
            setBatchSettings(bFile.getID(), bFile.getVariableSafe(LANG.func_var_batch_order_by_variable, FAVariableType.STRING).getValue(), bFile.hasVariable(LANG.func_var_batch_order_ascending) ? bFile.getVariableByName(LANG.func_var_batch_order_ascending).getValueAsBool() : true);
            this.iMaxContent = bFile.getVariableSafe(LANG.func_var_batch_order_total_file_count, FAVariableType.INT).getValueAsInt();
        }

        public FABatchEscrow(FAFileType fOrphan)
        {
            this.setBatchName(fOrphan.getVariableSafe(LANG.func_var_string_batch_id, FAVariableType.STRING).getValue());
            // An orphan document starts the escrow with one expected file. Adding the header later
            // replaces this count with the header's total, less the documents already ignored.
            this.iMaxContent = 1;
            addFile(fOrphan);
        }
        //Functions:

        private void setBatchSettings(string sBatch, string sSortVariableName, bool bSortAscending)
        {
            setBatchName(sBatch);
            setOrderAscending(bSortAscending);
            setVarToOrder(sSortVariableName);
        }

        /// <summary>
        /// Sets batch name
        /// </summary>
        /// <param name="b">Batch name</param>
        public void setBatchName(string b)
        {
            sBatchName = b;
        }

        /// <summary>
        /// Gets batch name
        /// </summary>
        /// <returns>Batch name</returns>
        public string getBatchName()
        {
            return sBatchName;
        }

        /// <summary>
        /// Sets which variable to order by
        /// </summary>
        /// <param name="v">String of variable name</param>
        public void setVarToOrder(string v)
        {
            sOrderVariable = v;
        }

        /// <summary>
        /// Gets name of variable ordering by
        /// </summary>
        /// <returns>Variable name</returns>
        public string getVarToOrder()
        {
            return sOrderVariable;
        }

        /// <summary>
        /// Sets to sort ascending or descending
        /// </summary>
        /// <param name="a">Ascending, True or False</param>
        public void setOrderAscending(bool a)
        {
            bOrderAscending = a;
        }

        /// <summary>
        /// Gets order form
        /// </summary>
        /// <returns>Ascending true or false</returns>
        public bool getOrderAscending()
        {
            return bOrderAscending;
        }

        public void setOrderVerified(bool v)
        {
            bOrderVerified = v;
        }

        public bool isOrderVerified()
        {
            return bOrderVerified;
        }

        /// <summary>
        /// Adds batch file
        /// </summary>
        /// <param name="f">File to add</param>
        public void addFile(FABatchFile f)
        {
            // Replaces any earlier header. For example, a header total of 5 arriving after one
            // orphan was ignored gives iMaxContent 4. The verified flag is cleared so the next
            // getOrderedFiles sorts with the new settings.
            bFile = f;
            setBatchSettings(bFile.getID(), bFile.getVariableSafe(LANG.func_var_batch_order_by_variable, FAVariableType.STRING).getValue(), bFile.hasVariable(LANG.func_var_batch_order_ascending) ? bFile.getVariableByName(LANG.func_var_batch_order_ascending).getValueAsBool() : true);
            iMaxContent = bFile.getVariableSafe(LANG.func_var_batch_order_total_file_count, FAVariableType.INT).getValueAsInt() - iIgnoredContent;

            setOrderVerified(false);
        }

        /// <summary>
        /// Adds file to batch escrow
        /// </summary>
        /// <param name="f">File to add</param>
        public void addFile(FAFileType f)
        {
            // A document whose lower-cased type matches the batch noun is treated as the header.
            // The cast throws InvalidCastException if it is not an FABatchFile.
            if (f.getType().ToLower() == Languages.getTextLower(LANG.func_noun_batch))
            {
                f.trivial(LANG.file_log_batch_escrow_adding_as_batch);
                addFile((FABatchFile)f);
                return;
            }

            String varb = f.getVariableSafe(LANG.func_var_string_batch_id, FAVariableType.STRING).getValue();

            // A document from another batch throws FAError_BatchSheetMismatch and leaves the
            // escrow unchanged.
            if (varb != getBatchName())
            {
                throw new FAError_BatchSheetMismatch(varb, getBatchName());
            }

            // A document already held, as found by List.Contains, is first taken out and
            // uncounted. Resubmitting it therefore re-evaluates its flags and moves it to the end
            // of the list instead of counting it twice.
            if ((lBatchFiles.Contains(f)))
            {
                f.trivial(LANG.file_log_batch_escrow_already_exists);
                lBatchFiles.Remove(f);
                this.iCurrentContent -= 1;
            }

            // Only documents flagged neither removed-from-batch nor failed are kept. A flagged one
            // shrinks the expected total and is counted as ignored, so that a later header can
            // subtract it.
            if ((!(f.getVariableSafe(LANG.func_var_file_remove_from_batch, FAVariableType.BOOL).getValueAsBool()
                || f.getVariableSafe(LANG.func_var_file_failed, FAVariableType.BOOL).getValueAsBool())))
            {
                f.trivial(LANG.file_log_batch_escrow_adding);
                lBatchFiles.Add(f);
                this.iCurrentContent += 1;
            }
            else
            {
                this.iMaxContent -= 1;
                this.iIgnoredContent += 1;
                f.trivial(LANG.file_log_batch_escrow_ignoring);
            }
        }

        /// <summary>
        /// Adds multiple files to batch escrow
        /// </summary>
        public void addFiles(FAFileType[] fs)
        {
            // Unlike addFile, this neither checks batch ids nor changes iCurrentContent, which
            // lets reOrderFiles put back the same documents without counting them again.
            for (int i = 0; i < fs.Length; i++)
            {
                fs[i].trivial(LANG.file_log_adding_to_batch_name_1p, getBatchName());
            }

            lBatchFiles.AddRange(fs);
        }

        public void clearAllFiles()
        {
            lBatchFiles.Clear();
        }

        public int getCurrentCount()
        {
            return iCurrentContent;
        }

        public void setCurrentCount(int i)
        {
            iCurrentContent = i;
        }

        public FAFileType[] removeAllFiles()
        {
            FAFileType[] toSend = getAllFiles();
            clearAllFiles();
            // Only the accepted count resets; the expected total and the ignored count stay as
            // they are.
            iCurrentContent = 0;
            return toSend;
        }

        public bool isBatchComplete()
        {
            // Completion also needs the header, so an escrow started from orphans stays incomplete
            // even when the counts match. For example, a total of 3 with none ignored and three
            // accepted gives 3 == 3.
            return iCurrentContent == iMaxContent && bFile != null;
        }

        public FAFileType[] getAllFiles()
        {
            return lBatchFiles.ToArray();
        }

        public FAFileType[] getAllFilesWithBatch()
        {
            List<FAFileType> l = new List<FAFileType>();
            l.AddRange(getAllFiles());
            // The header is appended after the documents.
            l.Add(bFile);
            return l.ToArray();
        }

        public void refreshBatchWithFiles(FAFileType[] files)
        {
            bFile.refreshBatchWithFiles(files);
        }

        /// <summary>
        /// The comparison is static, so it reads the sort variable name and direction from the
        /// documents themselves, trying a first and then b. setVarAndOrderToFiles writes these
        /// values onto every held document before sorting.
        /// </summary>
        private static int compareFilesByVar(FAFileType a, FAFileType b)
        {
            string sOrderVar = a.getVariableSafe(LANG.func_var_batch_order_by_variable, FAVariableType.STRING).getValue();

            if (sOrderVar == "")
            {
                sOrderVar = b.getVariableSafe(LANG.func_var_batch_order_by_variable, FAVariableType.STRING).getValue();
            }

            // When neither document names a sort variable, the two count as equal.
            if (sOrderVar == "")
            {
                return 0;
            }

            bool bAscending = true;
            if (a.hasVariable(LANG.func_var_batch_order_ascending))
            {
                bAscending = a.getVariableByName(LANG.func_var_batch_order_ascending).getValueAsBool();
            }
            else if (b.hasVariable(LANG.func_var_batch_order_ascending))
            {
                bAscending = b.getVariableByName(LANG.func_var_batch_order_ascending).getValueAsBool();
            }

            // Both values are read as INT and compared with FAVariable's < and > operators.
            // Descending swaps the results, so values 2 and 7 give -1 ascending and 1 descending.
            FAVariable aComp = a.getVariableSafe(sOrderVar, FAVariableType.INT);
            FAVariable bComp = b.getVariableSafe(sOrderVar, FAVariableType.INT);

            if (bAscending)
            {
                if (aComp < bComp)
                    return -1;
                if (aComp > bComp)
                    return 1;
            }
            else
            {
                if (aComp < bComp)
                    return 1;
                if (aComp > bComp)
                    return -1;
            }

            return 0;
        }

        public void setVarAndOrderToFiles()
        {
            for (int i = 0; i < lBatchFiles.Count; i++)
            {
                lBatchFiles[i].setVariable(new FAVariable(LANG.func_var_batch_order_by_variable, getVarToOrder()));
                lBatchFiles[i].setVariable(new FAVariable(LANG.func_var_batch_order_ascending, getOrderAscending()));
            }
        }

        public void reOrderFiles()
        {
            // The sort variable is empty while only orphans have arrived, because the orphan
            // constructor never sets it. In that case sorting and the header call are skipped, but
            // the order is still marked verified.
            if (getVarToOrder() != "")
            {
                setVarAndOrderToFiles();

                FAFileType[] fs = getAllFiles();

                // Array.Sort is not stable, so documents with equal keys may change their relative
                // order.
                Array.Sort(fs, compareFilesByVar);

                // The header receives the new order before the held list is rebuilt from the same
                // sorted array.
                refreshBatchWithFiles(fs);

                clearAllFiles();
                addFiles(fs);
            }

            setOrderVerified(true);
        }

        public FAFileType[] getOrderedFiles()
        {
            // An already verified order is returned as held, with the header last.
            if (isOrderVerified())
                return getAllFilesWithBatch();

            reOrderFiles();
            return getAllFilesWithBatch();
        }

    }

}
