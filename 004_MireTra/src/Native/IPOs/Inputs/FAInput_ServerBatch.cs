using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.Tasks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Inputs
{
    /// <summary>
    /// Folder input that reads encoded batch files from the service input folder
    /// </summary>
    public class FAInput_ServerBatch : FAInput_Folder
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="t"></param>
        public FAInput_ServerBatch(string name, FATask t,int iFileLimit = int.MaxValue) : base(name, "", false, t,int.MaxValue)
        {
            // Default ceiling for a part file before a split batch is flushed early, 100000000
            // bytes; it can be overridden per task through the variable lookup in
            // decodeSplitBatchFile.
            setVariable(new FAVariable(LANG.func_var_batch_split_size_bytes, 100000000L));
            // Failed-file outputs share this folder, so that pattern is taken out of the inherited
            // match list and those files are not gathered again as input.
            removeFileMatch(LANG.func_var_file_failed);
            setInput(getServiceFolderIn());
        }
        /// <summary>
        /// saved xml constructor
        /// </summary>
        /// <param name="e"></param>
        public FAInput_ServerBatch(XElement e) : base(e)
        {
        }
        /// <summary>
        /// Each pass moves finished files on first, gathers new batches only while no bad file is
        /// outstanding, and then moves prepared files into processing unless a cancel is pending.
        /// </summary>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            base.workingWhileLoop(sender, e);
            bool bUpdated = false;
            //copy bad files to log
            bUpdated = moveReadyFilesToPost(sender, e);
            //only if there have been no bad files
            if (getBadFileCount() == 0)
            {
                //gather more files
                gatherFiles(sender, e);
            }

            //only if we still want to process
            if (!cancelPending(sender, e))
            {
                //load files into stack from prepare folder
                moveAllFromPrepareToProcess();
            }


            // The updated flag comes only from moving ready files; gathering and preparing never
            // set it here.
            if (bUpdated)
            {
                setUpdated(true);
            }
        }

        /// <summary>
        /// Throws rather than returning false, so any name from the batch XML that resolves outside
        /// the input folder aborts that decode. A trailing separator is forced so that a sibling
        /// folder sharing the root's prefix does not pass the prefix test.
        /// </summary>
        private string checkInInputFolder(string sPath)
        {
            string sRoot = Path.GetFullPath(getPath() + Path.DirectorySeparatorChar);
            if (!sRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                sRoot += Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(sPath).StartsWith(sRoot, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("Path resolves outside the input folder: " + sPath);
            return sPath;
        }

        /// <summary>
        /// The part file is keyed by batch id plus the total, so parts that give different totals
        /// for the same id build separate part files. A new document starts with current set to "0"
        /// and is saved only by the caller.
        /// </summary>
        private XDocument openOrCreateSPBPFile(string sPartialBatchName, string sBatchID)
        {
            if (File.Exists(getPath()+"\\" + sPartialBatchName + ".sppb"))
            {
                return XDocument.Load(getPath() + "\\" + sPartialBatchName+".sppb");
            }
            else
            {
                XDocument d = new XDocument();
                d.Add(new XElement(Languages.getTextLower(LANG.func_noun_batch),
                                    new XAttribute(Languages.getTextLower(LANG.func_noun_name), sBatchID),
                                    new XAttribute(Languages.getTextLower(LANG.func_noun_current), "0")));
                return d;
            }
        }
        // 1. get name attribute and total attribute and number attribute
        // 2. cast total to int
        // 3. add "_part_"total to name
        // 4. try to open file name_part_N.sppb 
        //  4.2 if it doesnt exist create it and add the @curernt="0"
        //5. add all the file nodes from the batch xml to the temp batch file.
        private bool decodeSplitBatchFile(ref XElement xBatch)
        {
            // A missing or empty name, total or number, or a total that does not parse, makes this
            // return false, and the caller then decodes the element as a single batch.
            XAttribute name = xBatch.Attribute(Languages.getTextLower(LANG.func_noun_name));
            if (name == null || name.Value == "")
                return false;     //cant do anything without a name
            string sBatchID = name.Value;

            XAttribute total = xBatch.Attribute(Languages.getTextLower(LANG.func_noun_total));
            if (total == null || total.Value == "")
                return false;     //cant do anything without a total count
            int iTotal = -1;
            try
            {
                iTotal = int.Parse(total.Value);
            }
            catch
            {
                return false;
            }
            XAttribute number = xBatch.Attribute(Languages.getTextLower(LANG.func_noun_number));
            if (number == null || number.Value == "")
                return false;     //cant do anything without a number

            int iNumber = -1;
            try
            {
                iNumber = int.Parse(number.Value);
                // For example, id "abc" with total 3 gives "abc_part_3.sppb" while parts gather
                // and "abc.spb" once the batch is complete.
                string sPartialBatchName = sBatchID + "_part_" + iTotal.ToString();
                checkInInputFolder(getPath() + "\\" + sPartialBatchName + ".sppb");
                checkInInputFolder(getPath() + "\\" + sBatchID + ".spb");
                XDocument xOut = openOrCreateSPBPFile(sPartialBatchName, sBatchID);

                int iCurrent = 0;

                // Adding an element that already has a parent copies it, so the incoming batch is
                // left unchanged.
                foreach (XElement file in xBatch.Elements(Languages.getTextLower(LANG.func_noun_file)))
                {
                    xOut.Root.Add(file);
                }
                XAttribute current = xOut.Root.Attribute(Languages.getTextLower(LANG.func_noun_current));
                if (current != null && current.Value != "")
                {
                    // Current counts the parts merged so far. A fresh document starts at "0", so
                    // the first part makes it 1.
                    iCurrent = int.Parse(current.Value);
                    iCurrent++;
                    xOut.Root.SetAttributeValue(Languages.getTextLower(LANG.func_noun_current), iCurrent.ToString());
                }
                else
                {
                    xOut.Root.Add(new XAttribute(Languages.getTextLower(LANG.func_noun_current), "1"));
                }

                bool bFinished = false;

                //save view 

                if (iCurrent < iTotal)
                {
                    xOut.Save(getPath() + "\\" + sPartialBatchName + ".sppb");
                    if (new FileInfo(getPath() + "\\" + sPartialBatchName + ".sppb").Length > getVariableOverride(LANG.func_var_batch_split_size_bytes, null, 100000000L))
                        bFinished = true;
                }
                else
                {
                    bFinished = true;
                }

                // The completed batch is written under the .spb extension, so a later gather picks
                // it up and decodes it as an ordinary batch.
                if (bFinished)
                {
                    //save for processing
                    xOut.Save(getPath() + "\\" + sBatchID + ".spb");
                    //delete temp files
                    FAFileFunctions.deleteFile(getPath() + "\\" + sPartialBatchName + ".sppb");
                }

                // Null tells the caller that nothing from this element remains to be written back.
                xBatch = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// gets the file data encoded from the xml and saves it
        /// </summary>
        /// <param name="xBatch"></param>
        /// <returns></returns>
        private Queue<FAFileType> decodeFile(ref XElement xBatch)
        {
            XAttribute name = xBatch.Attribute(Languages.getTextLower(LANG.func_noun_name));
            Queue<FAFileType> list = new Queue<FAFileType>();
            //try to do multiple decoding first
            if (!decodeSplitBatchFile(ref xBatch))
            {
                FABatchFile fBatch = null;
                int iOrder = 1;
                bool bMemoryFull = false;
                // Collects file nodes that could not be taken this pass, so they can be written
                // back for a later gather.
                XElement xNotProcessable = new XElement(xBatch.Name);

                //if we wont find total in batch file then just read as many as we can
                XAttribute tot = xBatch.Attribute(Languages.getTextLower(LANG.func_noun_total));
                // The total sets the batch's expected file count. Without a valid positive total,
                // the count is left unset and only what fits is read.
                int iPostID = -1;
                if (tot != null)
                {
                    string sVal = tot.Value;
                    if (sVal != null && sVal != "")
                    {
                        try
                        {
                            iPostID = int.Parse(sVal);
                        }
                        catch { }
                    }
                }


                // When the first file will not fit in memory, every later file is deferred too, so
                // files are taken in batch order and never skip past one another.
                foreach (XElement file in xBatch.Elements(Languages.getTextLower(LANG.func_noun_file)))
                {
                    if (!bMemoryFull)
                    {
                        //save the encoded file
                        string sSavedTo = FAFileFunctions.getUniqueName(checkInInputFolder(getPath() + file.Attribute(Languages.getTextLower(LANG.func_noun_name)).Value), "");
                        information(LANG.input_server_batch_adding_file_1p, sSavedTo);
                        FAFileFunctions.decodeFromBase64ToFile(sSavedTo, file.Element(Languages.getTextLower(LANG.func_noun_data)).Value);
                        information(LANG.input_server_batch_decoded);

                        FAFileType f = null;
                        try
                        {
                            f = new FAFile(sSavedTo, getLogFolder(), true);
                        }
                        catch (Exception e)
                        {
                            //handle bad file   ie wrong type 
                            if (f != null)
                                f.deleteCache();

                            // A file that fails to load is still queued as a bad file with the
                            // reason, so it is reported rather than dropped.
                            f = new FABadFile(sSavedTo, getLogFolder());
                            ((FABadFile)f).setWithCorrespondingFile(true);
                            ((FABadFile)f).setFailureReason(e.Message);
                            ((FABadFile)f).setFailureReasonDev(e.StackTrace);
                        }

                        //if can be added to memory
                        if (fileWillFitInMemory(f.getLongFileSize()))
                        {
                            //add to memory
                            addToCurrentMemory(f.getLongFileSize());

                            //first time in - need name
                            //if no batch ID then batches are thrown together as theyre done
                            if (fBatch == null && name != null)
                            {
                                fBatch = new FABatchFile(name.Value, getLogFolder());
                                if (iPostID > 0)
                                {
                                    fBatch.setFileCount(iPostID);
                                }


                                information(LANG.input_server_batch_batch_created_1p, fBatch.getID());
                            }

                        

                            if (fBatch != null)
                            {
                                //add file to output
                                f = fBatch.addFile(f);
                                // Order starts at 1 and counts only files that were accepted.
                                f.setOrderReceived(iOrder++);
                                
                            }

                            information(LANG.input_server_batch_file_ready_2p, Path.GetFileName(sSavedTo), f.getID());
                            list.Enqueue(f);
                        }
                        else
                        {
                            //this file is too big to be added to memory
                            //or remaining memeory is full!
                            //return a copy of this file for later

                            //write out log
                            if (getCurrentMemory() == 0)
                            {
                                information(LANG.input_log_memory_file_too_large_3p, f.getPath(), f.getLongFileSize().ToString(), getMemoryAllocation().ToString());
                            }
                            else
                            {
                                information(LANG.input_log_memory_full_3p, f.getPath(), getCurrentMemory().ToString(), getMemoryAllocation().ToString());
                            }

                            bMemoryFull = true;
                            xNotProcessable.Add(file);
                            f.delete();
                            f.cleanUp();
                            f = null;
                        }
                    }
                    else
                    {
                        //if already full push to end of batch
                        xNotProcessable.Add(file);
                    }
                }
                //we may be left with some unprocessed data from the batch, so remove what we have processed and save what remains for later
                if (xNotProcessable.HasElements)
                {
                    //akin to push but to rear of batch in case we have any more batches bellow
                    xBatch.RemoveNodes();
                    // The remaining nodes replace the processed ones in place, so the caller saves
                    // a smaller batch and picks it up on a later pass.
                    xBatch.Add(xNotProcessable.Nodes());
                }
                else
                {
                    //if this batch file was fully processed then we can safely ignore it
                    xBatch = null;
                }


                //batch processing - if a batch got created then it was added to the list as a batch file - this will be processed by send email output
                //if no batches were created then it was likely no name or other file errors so it has passed back as files

                if (fBatch != null)
                {
                    // The batch object is queued after its files.
                    list.Enqueue(fBatch);
                }


                return list;
            }
            return list;
        }
    
        private FAFileType[] extractSPB(FileInfo f)
        {
            //allows this function to appear as an array
            Queue<FAFileType> queue = new Queue<FAFileType>();
            // Two layouts are accepted: a single batch at the root, or a root holding several
            // batch elements.
            XDocument doc = XDocument.Load(f.FullName, LoadOptions.None);

            //if we have now altered the XML in a way that makes it no longer worth saving
            bool bAlteredXML = false;

            if (doc.Root.Name == Languages.getTextLower(LANG.func_noun_batch))
            {
                //load file as one batch not an array of batches like before

                XElement root = doc.Root;

                Queue<FAFileType> eBatchfiles = decodeFile(ref root);
                while (eBatchfiles.Count > 0)
                {
                    queue.Enqueue(eBatchfiles.Dequeue());
                }

                //we may have to save or delete remaining files if there was a problem
                //since there would have originally just been a batch at the doc root

                doc.Root.Remove();
                // A root that decodeFile left in place still holds unprocessed files, so the file
                // is rewritten rather than deleted.
                if (root != null)
                {
                    bAlteredXML = true;
                    //add the remains of what wasnt processed
                    doc.Add(root);              
                }
             
            }
            else
            {
                XElement eRoot = doc.Root;
                doc.Root.Remove();
                XElement eMove = new XElement(eRoot.Name);

                //LOAD IN OLD FORMAT
                foreach (XElement eBatch in eRoot.Elements(Languages.getTextLower(LANG.func_noun_batch)))
                {
                    //extract all attachments from batches (already encoded) and create a list of files in memory awaiting processing
                    //pass back the remaining xml to have the batches removed from which has been extracted we dont want them again
                    XElement root = eBatch;
                    Queue<FAFileType> eBatchfiles = decodeFile(ref root);
                    while (eBatchfiles.Count > 0)
                    {
                        queue.Enqueue(eBatchfiles.Dequeue());
                    }

                    //anything that was still in th batch after we cant tell since there could be problems with individual items
                    //or the file
                    if (root != null)
                    {
                        eMove.Add(root);
                    }
                }

                // The file is saved with only the leftover batches. When nothing is left, the file
                // is deleted after extraction.
                if (eMove.HasElements)
                {
                    //well we didnt want to process everything - or there were errors with this file in general
                    //lets move it out the way but also protect the original file
                    eRoot.RemoveAll();
                    bAlteredXML = true;
                    doc.Add(eMove);
                }
            }

            if (bAlteredXML)
            {
                doc.Save(f.FullName);
            }
            else
            {
                FAFileFunctions.deleteFile(f.FullName);
            }

            return queue.ToArray();
        }




        protected override void gatherFiles(object sender, DoWorkEventArgs e)
        {
            DirectoryInfo input = new DirectoryInfo(getServiceFolderIn());
            // Polling happens when the folder was accessed after the scheduled time, or when a
            // scheduled delay has passed.
            if (input.Exists && ((dtUpdateTime < input.LastAccessTimeUtc) || (dtUpdateTime > input.LastAccessTimeUtc && dtUpdateTime < DateTime.UtcNow)))
            {
                if (FAFileFunctions.getFileCount(input, false, true) > 0)
                {
                    trivial(LANG.input_log_folder_time_to_poll);
                    //if we manage to find anything otherwise it will be delayed
                    bool bDelay = false;

                    // In name order, so the parts of a split batch are decoded in their numbered order
                    FileInfo[] fileInput = input.GetFiles("*.spb", SearchOption.TopDirectoryOnly).OrderBy(f => f.Name, StringComparer.Ordinal).ToArray();

                    foreach (FileInfo f in fileInput)
                    {
                        if (cancelPending(sender, e))
                        {
                            break;
                        }

                        // A file still changing size is skipped and retried after the poll delay.
                        if (FAFileFunctions.isFileStable(f, 100))
                        {
                            if (!isPrepareFilesLocked())
                            {
                                lockPrepareFiles();
                                FAFileType[] fNew = null;
                                try
                                {
                                    //get the files
                                    //this can have internal delay before continuing to next file
                                    fNew = extractSPB(f);
                                }
                                catch (Exception ec)
                                {
                                    warning(LANG.err_input_file_exception_2p, f.Name, ec.Message);
                                    development(LANG.err_input_file_dev_exception_2p, ec.Message, ec.StackTrace);
                                    //file is horneously borken, or something else that i havnt thought of yet :p
                                    //create a bad file
                                    FABadFile fBad = new FABadFile(new FAFile(f.FullName, getLogFolder(), true),
                                          ec.Message, ec.StackTrace, true
                                      );
                                    fNew = new FAFileType[] { fBad };
                                }
                                finally
                                {
                                    // Whatever was extracted, even a bad file from the catch, is
                                    // tallied and added before the prepare lock is released.
                                    if (fNew!=null && fNew.Length>0)
                                    {
                                        tallyFile(fNew);
                                        addPrepareFile(true, fNew);                                        
                                    }

                                    unlockPrepareFiles();

                                    if (getPrepareFileCount() > 0)
                                        bDelay = true;
                                }
                            }
                            else
                            {
                                //wasnt able to lock edit file
                                trivial(LANG.input_log_busy);
                                bDelay = true;
                            }

                        }
                        else
                        {
                            //file is still being written
                            information(LANG.input_log_file_unstable_1p, f.Name);
                            bDelay = true;
                        }
                        // At most one .spb file is extracted per pass once anything is waiting to
                        // be prepared. This keeps memory use within one batch at a time.
                        if (getPrepareFileCount() > 0)
                            break;
                    }

                    if (bDelay)
                    {
                        FAVariable delay = getVariableSafe(LANG.func_var_int_poll_delay_seconds, FAVariableType.INT);
                        // A delay setting of zero falls back to 5 seconds.
                        dtUpdateTime = DateTime.UtcNow.AddSeconds(delay.getValueAsInt() == 0 ? 5 : delay.getValueAsInt());
                        information(LANG.input_log_folder_delaying_1p, delay.getValue());
                    }
                }
            }
        }
    }
}
