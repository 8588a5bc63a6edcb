/*
 * Runs an ordered chain of outputs on a background worker. Files arrive through fileIn into a
 * ready list, and each working loop feeds that list to output 0. When an output is updated, the
 * loop forwards what it produced, after batch escrow handling, to the next index. filesToOutput
 * matches files against outputs from a start index: a full output gets its matched files queued as
 * delayed, and unmatched files move on. Files that pass the last output are dropped and their
 * sizes counted as dead memory, first in a staged counter and then in a releasable one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Collections.Concurrent;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Lang;
using MireTra.Native.IPOs.Outputs;
using MireTra.Native.Files;
using MireTra.Native.ImportExport;
using MireTra.Native.Utility;
using MireTra.Agnostic.Proc;

namespace MireTra.Native.IPOs.Outputs {
    public class FAOutputHandler : FAIPOHandler {
        /// <summary>
        /// Bytes of dropped files counted during filesToOutput; moved into lDeadFileMem near the
        /// end of a working loop.
        /// </summary>
        private ulong lTempDeadFileMem;
        /// <summary>
        /// Bytes waiting for a caller to claim through releaseDeadFileMemory.
        /// </summary>
        private ulong lDeadFileMem;
        /// <summary>
        /// Plain flag set around each move between the two counters; while it is set, transfers and
        /// releases are skipped rather than waited on.
        /// </summary>
        private bool bDeadFileMemLocked;
        /// <summary>
        /// Set by remPrepper; filesToOutput clears it once the prepper output is removed.
        /// </summary>
        private bool bPrepperRem;
        /// <summary>
        /// Prepper waiting to be inserted at index 0 on the next working loop; cleared once
        /// handled.
        /// </summary>
        private FAOutput_Prepper oPrep;

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Adds an output to the handler.
        /// </summary>
        /// <param name="i">FAOutput to be added.</param>
        public bool addOutput(FAOutput i) {
            // Resetting the index makes the next working loop start at output 0 after the list
            // changes, as the delete methods below also do.
            resetOutputIndex();
            return addIPO(i);
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Gets an output via its index location.
        /// </summary>
        /// <param name="index">Index location of the FAOutput to return.</param>
        public FAOutput getOutput(int index) {
            return (FAOutput)getIPO(index);
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Gets an output via its name.
        /// </summary>
        /// <param name="name">Name of the FAOutput to return.</param>
        public FAOutput getOutputByName(string name) {
            return (FAOutput)getIPOByName(name);
        }

        public FAOutput[] getOutputsByType(Type o) {
            return FATypeConversionFunctions.convertIPOsToOutputs(getIPOsByType(o));
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Remove all outputs inside of the FAOutputHandler
        /// </summary>
        public void deleteAllOutputs() {
            resetOutputIndex();
            deleteAllIPO();
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Remove an output via an index location.
        /// </summary>
        /// <param name="index">Index location of FAOutput to be removed.</param>
        public void deleteOutput(int index) {
            resetOutputIndex();
            deleteIPO(index);
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Remove an output via its name.
        /// </summary>
        /// <param name="name">Name of output to be removed.</param>
        public void deleteOutputByName(string name) {
            resetOutputIndex();
            deleteIPOByName(name);
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Returns the number of outputs within the FAOutputHandler
        /// </summary>
        public int getOutputCount() {
            return getIPOCount();
        }

        /// <summary>
        /// FAOutputHandler.Output handling
        /// Returns all of the outputs within a FAOutput array
        /// </summary>
        public FAOutput[] getAllOutputs() {
            return FATypeConversionFunctions.convertIPOsToOutputs(getIPOs());
        }

        /// <summary>
        /// Reports whether a prepper removal is still pending.
        /// </summary>
        public bool prepperCommand() {
            return bPrepperRem;
        }

        public void remPrepper() {
            bPrepperRem = true;
        }

        /// <summary>
        /// Only stored when the list has no prepper yet; a prepper already waiting in oPrep is
        /// replaced by a later call.
        /// </summary>
        public void addPepper(FAOutput_Prepper p) {
            if (!(hasPrepper())) {
                oPrep = p;
            }
        }

        public bool hasPrepper() {
            // Looks at the output list only, not at a prepper still waiting in oPrep.
            return doesIPOTypeExist(typeof(FAOutput_Prepper));
        }

        public bool areAllOutputsAsleep() {
            return areAllIPOsAsleep();
        }

        /// <summary>
        /// Pushes files through the outputs from index onward; the walk stops once no file is left
        /// to pass on.
        /// </summary>
        public void filesToOutput(int index, params FAFileType[] f) {
            List<FAFileType> fFiles = new List<FAFileType>();
            List<FAFileType> fAllReady = new List<FAFileType>();
            FAStackLogger.testStack();
            fFiles.AddRange(f);
            int i;
            int j = 0;
            for (; index < getOutputCount(); index++) {
                #region Prepper handling
                // Compared by full type name, so subclasses do not count. The prepper's files are
                // put ahead of the incoming ones, and it is deleted without resetting the output
                // index, which shifts the next output into this index.
                if (bPrepperRem && (getOutput(index).GetType().FullName == typeof(FAOutput_Prepper).FullName)) {
                    fFiles.InsertRange(0, getOutput(index).evacuateFiles());
                    deleteIPO(index);
                    bPrepperRem = false;
                }
                #endregion
                #region Break on root processing loop
                // Needed because the removal above leaves index equal to the count when the
                // prepper was the last output.
                if (index >= getOutputCount()) {
                    break;
                }
                #endregion
                #region normal file matching
                List<FALogLine> debug;
                if (fFiles.Count > 0) {
                    int iFilesLeft = fFiles.Count;
                    // i points at the current file and iFilesLeft counts the checks still to do; a
                    // removed file shifts the next one into slot i, so i only advances on a miss.
                    // For [A,B,C] where A and C match: A is taken at i=0, B misses at i=0 so i
                    // becomes 1, and C is taken at i=1.
                    for (i = 0; iFilesLeft > 0; iFilesLeft--) {
                        debug = new List<FALogLine>();
                        if (getOutput(index).fileMatch(fFiles[i], ref debug)) {
                            // Matched batch members are always accepted; others only while
                            // isFull(j) is false, where j counts files accepted so far in this
                            // call, across every output visited.
                            if (fFiles[i].isPartOfBatch() || !(getOutput(index).isFull(j))) {
                                fFiles[i].resetDelayed();
                                fAllReady.Add(fFiles[i]);
                                j++;
                            }
                            else {
                                //so matched an output, but the output can't read any more files at this time.
                                //putting it into a delayed queue.
                                addDelayedFile(fFiles[i], index);
                            }
                            // Matched files leave the list whether accepted or delayed, so they
                            // are not offered to later outputs in this call.
                            fFiles.RemoveAt(i);
                        }
                        else {
                            i++;    //poll next file in queue
                        }
                    }
                }
                #endregion
                // fileInSafely hands back the files this output did not take, and they are queued
                // as delayed for the same index.
                FAFileType[] ft = getOutput(index).fileInSafely(fAllReady.ToArray());
                foreach (FAFileType f2 in ft) {
                    addDelayedFile(f2, index);
                }
                ft = null;
                fAllReady.Clear();
                FAFileType[] fToDebug = fFiles.ToArray();
                fFiles.Clear();
                // Only unmatched files continue, and processFilesToBatchForIndex's result becomes
                // the list for the next output.
                fFiles.AddRange(processFilesToBatchForIndex(fToDebug, index + 1));
                if (fFiles.Count == 0) {
                    break;
                }
            }
            // Files still left here have passed the last output: each is logged, its cache is
            // dropped and its size is counted as dead memory.
            if (fFiles.Count > 0) {
                foreach (FAFileType ff in fFiles.ToArray()) {
                    ff.information(LANG.file_log_end_of_outputs);
                    important(LANG.file_log_end_of_outputs_1p, ff.getOriginalFileName());
                    ff.deleteCache();
                }
                recoverMemoryFromDeadFiles(fFiles.ToArray());
            }
            // Balances the count added in fileIn for the files dropped here.
            iFileCount -= fFiles.Count;
        }
        #region Appendage for freeing used memory of queued FAFileTypes
        private void incrementTempDeadFileMemory(ulong lmem) {
            lTempDeadFileMem += lmem;
        }
        private void incrementDeadFileMemory(ulong lmem) {
            lDeadFileMem += lmem;
        }
        private void resetDeadFileMemory() {
            lDeadFileMem = 0;
        }
        private void resetTempDeadFileMemory() {
            lTempDeadFileMem = 0;
        }
        /// <summary>
        /// Moves staged bytes into the releasable counter unless the flag is set, in which case
        /// they stay staged for a later call.
        /// </summary>
        private void transferTempDeadFileMemory() {
            if (!(isDeadFileMemoryLocked()) && (getTempDeadFileMemory() > 0)) {
                lockDeadFileMemory();
                incrementDeadFileMemory(getTempDeadFileMemory());
                resetTempDeadFileMemory();
                unlockDeadFileMemory();
            }
        }
        /// <summary>
        /// Returns the releasable bytes and zeroes them, so with 4096 pending the first call gives
        /// 4096 and the next gives 0. It also returns 0 while the flag is set.
        /// </summary>
        public ulong releaseDeadFileMemory() {
            ulong lTemp = 0;
            if (!(isDeadFileMemoryLocked()) && (getDeadFileMemory() > 0)) {
                lockDeadFileMemory();
                lTemp = getDeadFileMemory();
                resetDeadFileMemory();
                unlockDeadFileMemory();
            }
            return lTemp;
        }
        private ulong getTempDeadFileMemory() {
            return lTempDeadFileMem;
        }
        private ulong getDeadFileMemory() {
            return lDeadFileMem;
        }
        private void setDeadFileMemory(ulong m) {
            lDeadFileMem = m;
        }
        private void lockDeadFileMemory() {
            bDeadFileMemLocked = true;
        }
        private void unlockDeadFileMemory() {
            bDeadFileMemLocked = false;
        }
        private bool isDeadFileMemoryLocked() {
            return bDeadFileMemLocked;
        }
        #endregion
        #region Protected utility

        protected int getOutputIndex() {
            return getIPOIndex();
        }

        protected void resetOutputIndex() {
            resetIPOIndex();
        }

        protected void setOutputIndex(int i) {
            setIPOIndex(i);
        }

        /// <summary>
        /// Adds the summed sizes to the staged counter only; nothing is releasable until
        /// transferTempDeadFileMemory runs.
        /// </summary>
        protected void recoverMemoryFromDeadFiles(FAFileType[] t) {
            if (t.Length > 0) {
                ulong l = 0;
                foreach (FAFileType ft in t) {
                        l += ft.getLongFileSize();
                }
                incrementTempDeadFileMemory(l);
            }
        }

        protected void recoverMemoryFromDeadBatchEscrows(FABatchEscrow[] bs) {
            foreach (FABatchEscrow b in bs) {
                recoverMemoryFromDeadFiles(b.getAllFiles());
            }
        }
        #endregion

        #region Overriding Methods
        /// <summary>
        /// One pass of the background worker over the outputs, resuming at the saved index.
        /// </summary>
        protected override void workingWhileLoop(Object sender, DoWorkEventArgs e) {
            trivial(LANG.handler_log_working_loop);
            int iIndex = getOutputIndex();

            // A queued prepper is inserted at index 0 only if none is present, and the queue is
            // cleared either way.
            if (!(oPrep == null)) {
                if (!(hasPrepper())) {
                    insertIPO(0, oPrep, true);
                }
                oPrep = null;
            }

            while (iIndex < getOutputCount()) {
                if (cancelPending(sender, e)) {
                    break;
                }

                FAFileType[] fFileForThisOutput = null;
                // An updated output hands on what it produced. Otherwise an empty array is used
                // when a batch is ready for the next index, so that batch can still be forwarded.
                if (getOutput(iIndex).isUpdated()) {
                    fFileForThisOutput = getOutput(iIndex).fileOut();
                    getOutput(iIndex).resetUpdated();
                }
                else if (isBatchReadyForIndex(iIndex + 1)) {
                    fFileForThisOutput = new FAFileType[0];
                }
                //if theres a batch escrow for next output and the current output didn't produce a file
                if (fFileForThisOutput != null) {
                    //exclude current output as we just got the files back from it
                    fFileForThisOutput = filesPartOfBatch(fFileForThisOutput, (iIndex), (iIndex + 1) < getOutputCount() ? getOutput(iIndex + 1).orderExpected() : false);
                    //transferred files to the next output
                    if (fFileForThisOutput.Length > 0) {
                        filesToOutput(iIndex + 1, fFileForThisOutput);
                    }
                }

                // At the last output, batch escrows no output can still reach are removed and
                // their files counted as dead memory.
                if (iIndex >= getOutputCount() - 1) {
                    recoverMemoryFromDeadBatchEscrows(removeAllOutOfReachBatchEscrows());
                }

                if (getDelayedFilesCount() > 0) { //each output sees the delayed files it has before the stage is clean.
                    filesToOutput(iIndex, getDelayedFiles(iIndex));
                }

                iIndex++;
            }

            // reset index
            setOutputIndex(iIndex < getOutputCount() ? iIndex : 0);
            // After a full pass the index above wraps to 0, while a cancelled pass keeps its
            // position for the next loop; staged dead-file bytes become releasable here.
            transferTempDeadFileMemory();
            // New files enter the chain only after a pass, when not cancelled and the ready list
            // is unlocked; the list stays locked during the hand-off. With nothing fed, the worker
            // sleeps if readyToSleep allows.
            if (!(cancelPending(sender, e)) && !(isReadyFilesLocked()) && getOutputCount() > 0 && isReady()) {
                lockReadyFiles();
                filesToOutput(0, getReadyFiles());
                unlockReadyFiles();
                resetReady();
            }
            else {
                if (readyToSleep()) {
                    goToSleep();
                }
            }
        }

        /// <summary>
        /// Takes files into the ready list and returns an empty array, meaning every file was
        /// accepted; an empty call returns its input untouched. If base.fileIn or addReadyFiles
        /// throws, the ready list is unlocked and the files are returned, not taken.
        /// </summary>
        public override FAFileType[] fileIn(params FAFileType[] f) {
            if (f.Length > 0) {
                FAStackLogger.testStack();
                lockReadyFiles();
                try {
                    f = base.fileIn(f);
                    addReadyFiles(f);
                }
                catch (Exception e) {
                    warning(LANG.dev_log_stack_1p, e.Message);
                    unlockReadyFiles();
                    return f;
                }
                unlockReadyFiles();
                // Counted only after a successful hand-off; filesToOutput subtracts the files it
                // drops at the end of the chain.
                iFileCount += f.Length;
                wakeUpAndStart();
                makeReady();
                return new FAFileType[0];
            }
            return f;
        }

        public new void initLog(string sPath, params FALogLine[] ls) {
            // Hides the base initLog and fixes its first argument to the lowercase output noun.
            base.initLog(Languages.getTextLower(LANG.func_noun_output), sPath, ls);
        }

        public override void startAllIPO() {
            int i = getOutputCount();
            if (getOutputCount() > 0) {
                // Starts outputs from last to first, so each one is running before the output that
                // feeds it.
                for (i = getOutputCount() - 1; i >= 0; i--) {
                    getOutput(i).start();

                }
            }
        }

        public override void stopAllIPO(bool bDisableLogging = false) {
            // Stops in the opposite order, first to last.
            for (int i = 0; i < getOutputCount(); i++) {
                getOutput(i).stop(bDisableLogging);
            }
        }

        public FAOutput[] getAllErrorOutputs() {
            return (FAOutput[])getAllErrored();
        }

        public int getAllErrorOutputCount() {
            return getAllErroredCount();
        }

        public override void importFromXML(XElement e) {
            // Each child element named with the lowercase output noun becomes an output, appended
            // in document order.
            foreach (XElement xOut in e.Elements(Languages.getTextLower(LANG.func_noun_output))) {
                addOutput(FAIPOImporter.importOutput(xOut));
            }
        }
        #endregion
    }
}
