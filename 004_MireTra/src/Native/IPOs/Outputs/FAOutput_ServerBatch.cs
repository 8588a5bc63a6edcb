using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using MireTra.Native.Utility;
using MireTra.Native.Variables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MireTra.Agnostic;

/// <summary>
/// Defines the <see cref="MireTra.Native.IPOs.Outputs" />.
/// </summary>
namespace MireTra.Native.IPOs.Outputs
{
    /// <summary>
    /// Defines the <see cref="FAOutput_ServerBatch" />.
    /// </summary>
    public class FAOutput_ServerBatch : FAOutput
    {
        /// <summary>
        /// Defines the bWritingBatchVar.
        /// </summary>
        private bool bWritingBatchVar;

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_ServerBatch"/> class.
        /// </summary>
        /// <param name="name">The name<see cref="string"/>.</param>
        /// <param name="t">The t<see cref="FATask"/>.</param>
        /// <param name="iFileLimit">The iFileLimit<see cref="int"/>.</param>
        public FAOutput_ServerBatch(string name, FATask t, int iFileLimit = Int32.MaxValue) : base(name, "", t, iFileLimit)
        {
            // Packages are read from the service output folder, and files are expected to arrive
            // in order.
            setIPOSource(getServiceFolderOut());
            setOrderExpected(true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FAOutput_ServerBatch"/> class.
        /// </summary>
        /// <param name="e">The e<see cref="XElement"/>.</param>
        public FAOutput_ServerBatch(XElement e) : base(e)
        {
            // Batch paths saved with the configuration are dropped, and only those whose file
            // still exists are added back.
            validateBatches();
        }

        /// <summary>
        /// The validateBatches.
        /// </summary>
        public void validateBatches()
        {
            FAVariable [] v = removeAllServerBatchPaths();
            foreach(FAVariable val in v)
            {
                if (System.IO.File.Exists(val.getValue()))
                {
                    addNewReadyBatch(val.getValue());
                }
            }
        }

        #region Server Batch Path methods

        /// <summary>
        /// The removeAllServerBatchPaths.
        /// </summary>
        /// <returns>The <see cref="FAVariable[]"/>.</returns>
        public FAVariable[] removeAllServerBatchPaths()
        {
            FAVariable[] v = getAllServerBatchPaths();
            // The path variables are cleared only when something was read, so callers take
            // ownership of the returned paths.
            if (v.Length > 0) { clearServerBatchPaths(); }
            return v;
        }

        /// <summary>
        /// The getAllServerBatchPaths.
        /// </summary>
        /// <returns>The <see cref="FAVariable[]"/>.</returns>
        public FAVariable[] getAllServerBatchPaths()
        {
            List<FAVariable> v = new System.Collections.Generic.List<FAVariable>();
            // While addNewReadyBatch is writing, an empty list is returned so that readers never
            // see a half-written set.
            if (!bWritingBatchVar)
            {
                v.AddRange(getAllVariablesWithName(LANG.func_var_server_batch_path));
            }
            return v.ToArray();
        }

        /// <summary>
        /// The clearServerBatchPaths.
        /// </summary>
        public void clearServerBatchPaths()
        {
            deleteAllVariablesWithName(LANG.func_var_server_batch_path);
        }

        /// <summary>
        /// The deleteServerBatch.
        /// </summary>
        /// <param name="sBatchPath">The sBatchPath<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        private bool deleteServerBatch(string sBatchPath)
        {
            // delete file
            if (MireTra.Agnostic.File.FAFileFunctions.deleteFile(sBatchPath))
            {
                // remove var
                removeServerBatchVariableByBatchPath(sBatchPath);

                // return success
                return true;
            }

            // return failure
            return false;
        }

        /// <summary>
        /// The deleteServerBatches.
        /// </summary>
        /// <param name="v">The v<see cref="FAVariable[]"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public bool deleteServerBatches(params FAVariable[] v)
        {
            if(v.Length == 0) { return false; }
            if (!bWritingBatchVar)
            {
                foreach(FAVariable f in v)
                {
                    // Only variables named as deletion requests are queued, and they are actually
                    // removed later by deleteAllConfirmedbatches.
                    if((string)f == LANG.func_var_server_batch_path_deletion)
                    {
                        addVariable(f);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The removeServerBatchVariableByBatchPath.
        /// </summary>
        /// <param name="s">The s<see cref="string"/>.</param>
        private void removeServerBatchVariableByBatchPath(string s)
        {
            deleteVariableWithNameAndValue(LANG.func_var_server_batch_path, s);
        }

        /// <summary>
        /// The deleteAllConfirmedbatches.
        /// </summary>
        private void deleteAllConfirmedbatches()
        {
            string [] sBatches = MireTra.Native.Utility.FATypeConversionFunctions.convertVariableArrayToValueArray(getAllVariablesWithName(LANG.func_var_server_batch_path_deletion));
            for (int ii = 0; ii < sBatches.Length; ii++) {
                information(LANG.output_server_batch_removing_batch_1p, sBatches[ii]);
                // A deletion request stays queued when the file delete fails, so it is retried on
                // the next pass.
                if (deleteServerBatch(sBatches[ii]))
                {
                    this.deleteVariableWithNameAndValue(LANG.func_var_server_batch_path_deletion, sBatches[ii]);
                }
            }
        }
        #endregion

        #region the file/batch processing functions
        /// <summary>
        /// The countFilesInElement.
        /// </summary>
        /// <param name="xFiles">The xFiles<see cref="XElement"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private int countFilesInElement(XElement xFiles)
        {
            int ii = 0;
            if(xFiles != null)
            {
                foreach (XElement xFile in xFiles.Elements(Languages.getTextLower(LANG.func_noun_file)))
                {
                    ii++;
                }
            }
            return ii;
        }

        /// <summary>
        /// The countFilesInBatch.
        /// </summary>
        /// <param name="sPath">The sPath<see cref="string"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private int countFilesInBatch(string sPath)
        {
            int ii = 0;
            if (System.IO.File.Exists(sPath))
            {
                // A missing package counts as zero files.
                XDocument xdoc = XDocument.Load(sPath, LoadOptions.None);
                ii = countFilesInElement(xdoc.Root);
            }
            return ii;
        }

        /// <summary>
        /// The addFileToSPB.
        /// </summary>
        /// <param name="f">The f<see cref="FAFileType"/>.</param>
        /// <param name="sSPBPath">The sSPBPath<see cref="string"/>.</param>
        /// <param name="bCount">The bCount<see cref="bool"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private int addFileToSPB(FAFileType f, string sSPBPath, bool bCount = false)
        {
            // load doc or create new
            XDocument xdoc;
            // The package is reloaded and saved again for every file, so a package keeps growing
            // across calls and passes.
            if (System.IO.File.Exists(sSPBPath))
            {
                xdoc = XDocument.Load(sSPBPath, LoadOptions.None);
            }
            else
            {
                xdoc = new XDocument();
                xdoc.Add(new XElement(Languages.getTextLower(LANG.func_noun_batch)));
            }

            // ensure directory exists
            MireTra.Agnostic.File.FAFileFunctions.createSubDirectoryInPath(sSPBPath);


            string sBatchName = "";
            string sFileName = f.getOriginalFileName();
            XElement xFileElem = null;
            if (f.isBadFile())
            {
                XElement xErrorElement = new XElement(Languages.getTextLower(LANG.func_noun_error));
                if (doFormatBadFiles())
                {
                    xErrorElement.Add(((FABadFile)f).getFormattedDataString());
                }
                else
                {
                    xErrorElement.Add(((FABadFile)f).exportVariables());
                }
                
                string sData = "";
                // Bad files that still have their file carry its contents; otherwise the data is
                // empty and the name falls back to the current name, then to this output's ID.
                if (((FABadFile)f).getWithCorresponsingFile())
                {
                    // if it is a normal file, it has corrresponding data
                    sData = MireTra.Agnostic.File.FAFileFunctions.encodeFileToBase64(f.getPath());
                    sFileName = f.getOriginalFileName();
                }
                else if((sFileName = ((FABadFile)f).tryToGetCurrentFileName()) == "")
                {
                    sFileName = getID();
                }
                xFileElem = new XElement(Languages.getTextLower(LANG.func_noun_file),
                    new XAttribute(Languages.getTextLower(LANG.func_noun_name), sFileName),
                        new XElement(Languages.getTextLower(LANG.func_noun_error), xErrorElement),
                        new XElement(Languages.getTextLower(LANG.func_noun_data), sData));
            }
            else if (f.isBatchFile())
            {
                sBatchName = ((FABatchFile)f).getFormattedDataString();
                if(sFileName == "")
                {
                    sFileName = getID();
                }
                // A batch file is stored as a text entry holding its formatted data, for example
                // the name "x" becomes "x_batch.txt", with lowercased nouns.
                sFileName += "_" + Languages.getTextLower(LANG.func_noun_batch) + ".txt";
                xFileElem = new XElement(Languages.getTextLower(LANG.func_noun_file),
                    new XAttribute(Languages.getTextLower(LANG.func_noun_name), sFileName),
                        new XElement(Languages.getTextLower(LANG.func_noun_data), MireTra.Agnostic.File.FAFileFunctions.encodeToBase64(sBatchName)));
            }
            else
            {
                xFileElem = new XElement(Languages.getTextLower(LANG.func_noun_file),
                    new XAttribute(Languages.getTextLower(LANG.func_noun_name), sFileName),
                        new XElement(Languages.getTextLower(LANG.func_noun_data), MireTra.Agnostic.File.FAFileFunctions.encodeFileToBase64(f.getPath())));
            }

            // add file
            XAttribute xAtt = xdoc.Root.Attribute(Languages.getTextLower(LANG.func_noun_name));
            // Batch packages are named only once, after the package file name without ".spb".
            if ((f.isBatchFile() || f.isPartOfBatch()) && xAtt == null)
            {
                xAtt = new XAttribute(Languages.getTextLower(LANG.func_noun_name), Path.GetFileNameWithoutExtension(sSPBPath));
                xdoc.Root.Add(xAtt);
            }

            // add to document
            xdoc.Root.Add(xFileElem);
            information(LANG.output_server_batch_added_2p, f.getID(), sSPBPath);

            // id we are counting then count
            int iFilesInPart = 0;
            // The count includes the file just added, so 3 existing entries plus this one gives 4.
            if (bCount) { iFilesInPart = countFilesInElement(xdoc.Root); }

            // save file    
            xdoc.Save(sSPBPath, SaveOptions.None);

            // return files
            return iFilesInPart;
        }

        /// <summary>
        /// The addNewReadyBatch.
        /// </summary>
        /// <param name="s">The s<see cref="string"/>.</param>
        private void addNewReadyBatch(string s)
        {
            bWritingBatchVar = true;
            information(LANG.output_server_batch_ready_1p, s);
            addVariableWithUniqueValue(new FAVariable(LANG.func_var_server_batch_path, s));
            bWritingBatchVar = false;
        }

        /// <summary>
        /// The processBatch.
        /// </summary>
        /// <param name="f">The f<see cref="FAFileType"/>.</param>
        /// <param name="sCurrentBatchName">The sCurrentBatchName<see cref="string"/>.</param>
        /// <param name="sPartBatch">The sPartBatch<see cref="string"/>.</param>
        /// <param name="iMaxBatch">The iMaxBatch<see cref="int"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        protected virtual bool processBatch(FAFileType f, string sCurrentBatchName, ref string sPartBatch, ref int iMaxBatch)
        {
            bool bTellUserBatchDone = false;
            if (f.isPartOfBatch())
            {
                int curSize = 0;
                if (f.isBatchFile())
                {
                    // A batch file fixes the package path and its expected total. The batch file
                    // itself is not added here, so the current size is only what is already on
                    // disk.
                    sPartBatch = getServiceFolderOut() + ((FABatchFile)f).getName() + ".spb"; // batch name is deafult
                    iMaxBatch = ((FABatchFile)f).getTotalFileCountInBatch();
                    curSize = countFilesInBatch(sPartBatch);
                }
                else
                {
                    // get the batch name
                    string batchName = f.getVariableSafe(LANG.func_var_string_batch_name, FAVariableType.STRING).getValue();
                    // If no batch name is set, the batch ID is used as the package name.
                    if(batchName == "") { batchName = f.getVariableByName(LANG.func_var_string_batch_id).getValue(); }

                    // build const
                    sPartBatch = getServiceFolderOut() + batchName + ".spb"; // batch name will be provided

                    // count because we need size  
                    curSize = addFileToSPB(f, sPartBatch, true); // add file
                }

                // are files all present
                if (iMaxBatch != -1 && curSize >= iMaxBatch)
                {
                    addNewReadyBatch(sPartBatch);
                }
            }
            else
            {
                // if not a batch then file is just dumped in its own file
                addFileToSPB(f, sCurrentBatchName);
                // Only files that are not part of a batch ask the caller to mark the shared
                // package ready.
                bTellUserBatchDone = true;
            }
            return bTellUserBatchDone;
        }

        /// <summary>
        /// The workingWhileLoop.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/>.</param>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                moveAllFromPrepareToProcess();
                trivial(LANG.output_server_batch_files_ready_1p, getPrepareFileCount().ToString());
                // One unique package per pass gathers all files that are not part of a batch.
                string sCurrentBatchName = MireTra.Agnostic.File.FAFileFunctions.getUniqueName(getServiceFolderOut() + getName() + ".spb");

                // loop while any files in process
                while (getProcessFileCount() > 0 && !cancelPending(sender, e))
                {
                    if (!isProcessFilesLocked() && !isPostFilesLocked())
                    {
                        // process current file
                        lockProcessFiles();
                        lockPostFiles();
                        // All process files are taken at once. iMaxBatch and sPartBatch are
                        // carried between them through the ref parameters, so a batch file seen
                        // earlier sets the total for later members.
                        FAFileType [] currentFiles = removeAllProcessFiles();
                        int iMaxBatch = -1;
                        string sPartBatch = "";
                        for (int ii = 0; ii < currentFiles.Length; ii++ )
                       {
                            FAFileType f = currentFiles[ii];
                            try
                            {
                                if (processBatch(f, sCurrentBatchName, ref sPartBatch, ref iMaxBatch))
                                {
                                    addNewReadyBatch(sCurrentBatchName);
                                }
                            }
                            catch (Exception e2)
                            {
                                if (f.isBadFile())
                                {
                                    ((FABadFile)f).setWithCorrespondingFile(false);
                                }
                                else if (f.isBatchFile())
                                {
                                    // A batch file failure aborts the whole pass after releasing
                                    // both queues.
                                    unlockPostFiles();
                                    unlockProcessFiles();
                                    throw;
                                }
                                else {
                                    // The failed file is retried as a bad file without its data,
                                    // because the file cannot be read or moved.
                                    f = new FABadFile(f.exportVariables(), e2.Message, e2.StackTrace, false); // do not move the file it cant do it
                                    addToBadFileCount(1);
                                    subtractFromFileCount(1);
                                }
                                if (processBatch(f, sCurrentBatchName, ref sPartBatch, ref iMaxBatch))
                                {
                                    addNewReadyBatch(sCurrentBatchName);
                                }
                            }
                            // The file is posted whether or not it failed, before the reference
                            // could be replaced.
                            addPostFile(true, f); // add to post before any chance we could loose the reference in the command var
                        }
                        unlockPostFiles();
                        unlockProcessFiles();
                        setCompleted(true);
                     }
                }

                // Confirmed deletions run only after the loop has finished or been cancelled.
                deleteAllConfirmedbatches();
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
