using MireTra.Agnostic;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Variables;
using MireTra.Native.Files;
using MireTra.Native.ImportExport;
using MireTra.Native.Tasks;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace MireTra.Native.IPOs.Inputs
{
    /// <summary>
    /// Input source which reads and ingests the files from a local or networked destination folder. Multiple configuration options exist for setting triggers, sorting received data, etc.
    /// </summary>
    public class FAInput_Folder : FAInput
    {
        /// <summary>
        /// File Counter
        /// </summary>
        private int iFileCounter;

        /// <summary>
        /// The current batch file. The file name must match the input name.
        /// </summary>
        private FABatchFile fBatch;

        /// <summary>
        /// Old folder information.
        /// </summary>
        private DirectoryInfo diOld;

        /// <summary>
        /// Files which must be ignored for consideration.
        /// </summary>
        private List<String> lIgnoreList = new List<string>();

        /// <summary>
        /// Files which must be ignored for consideration, permanently.
        /// </summary>
        private List<String> lPermaIgnoreList = new List<string>();

        /// <summary>
        /// File ordering.
        /// </summary>
        private int iFileOrderNumber = 1;

        /// <summary>
        /// Denotes if there is a chance of triggering or not.
        /// </summary>
        private bool bNoChanceOfTrigger;

        /// <summary>
        /// Unsupported path.
        /// </summary>
        private string sUnsupportedPath = "";

        /// <summary>
        /// Default constructor for a folder Input source.
        /// </summary>
        /// <param name="name">The name of the Input source. Used for internal referencing.</param>
        /// <param name="path">The folder to watch or retrieve from.</param>
        /// <param name="bFolderRecursion">Flag for if sub folders should be monitored or not.</param> 
        /// <param name="t">The lowest task to which to send files. The base node is Task_Printer.</param>
        /// <param name="iFileLimit">The max number of files to store before the Input source triggers rule processing.</param>
        public FAInput_Folder(string name, string path, bool bFolderRecursion, FATask t, int iFileLimit = Int32.MaxValue)
            : base(name, path, t, iFileLimit)
        {
            setFolderRecursion(bFolderRecursion);

            // Defaults for a new folder input. The XML constructor loads its settings from
            // configuration instead.
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_include_batch_file, false)); // do not create a batch file
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_batch_file_per_folder, false)); // for whatever files come in (with a matched rule), group them together as one batch
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_batch_file_for_entire_sub_folder, false)); // if there are sub folders, group all of those files together if they're still in the heirarchy
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_int_poll_delay_seconds, 5)); // when folder triggering is enabled, how often is the folder polled for activity
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_unpack_zip, true)); // unpack any incoming zip files and process them as normal files
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_unpack_pst, true)); // unpack any incoming pst files and process them as normal files
            setWipeEmptySubFolders(true); // remove sub folders which are empty during regular polling

            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_string_job_file_extension, "job")); // file extension for a valid job request file
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_process_job_files, true)); // if a valid job file is found, process it automatically
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_job_bad_job_action, FAAction.IGNORE)); // if a job is stated incorrectly, what should be done (retry, ignore, fail)

            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_use_bad_files, true)); // whether or not to generate a 'bad' file when a file fails and nothing can be done
            setAcceptBadFiles(true); // accept any bad files, log them, and move forward in memory
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_job_number_files, true));
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.var_job_csv_char, "|"));

            // File stability is off by default. Folder stability, checked below, is on.
            setCheckFileStability(false); // manually turned off for folder input until we have more control over what it actually checks for
            setCheckFolderStability(true);

            // intially try to ignore these files

            addPermaIgnoreFiles();

            // these are not choice options and are system specified for the time being

            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_string_unsupported_folder, Languages.getTextLower(LANG.func_adjective_unsupported))); // the sub path for unsupported folder output
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_move_unmatched_to_unsupported, false)); // should unmatched files be moved to the unsupported folder, or should they just be ignored
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_overwrite_unsupported, false)); // anything in the unsupported folder must have the same file name overwritten
        }

        /// <summary>
        /// Constructor used with the backend import/export system.
        /// </summary>
        /// <param name="x">The XML element from which to load Input configuration.</param>
        public FAInput_Folder(XElement x)
            : base(x)
        {
            // Saved ignore paths are loaded, then pruned to files that still exist, before the
            // permanent entries are added.
            loadFilesToIgnore();
            validateFilesToIgnore();
            addPermaIgnoreFiles();
        }

        /// <summary>
        /// Get the path to the folder from which to read.
        /// </summary>
        /// <returns>The path to the folder from which to read.</returns>
        public String getPath()
        {
            // Always returns the path with a trailing backslash.
            if (!getInput().EndsWith("\\"))
            {
                return getInput() + "\\";
            }
            return getInput();
        }

        /// <summary>
        /// Set the path to the folder to read from.
        /// </summary>
        /// <param name="path">The path to the folder to read from.</param>
        public void setPath(String path)
        {
            setInput(path);
        }

        /// <summary>
        /// Should the Input source search the sub folders for more incoming files.
        /// </summary>
        /// <param name="bRecurse">True if the Input source should search the sub folders for more incoming files.</param>
        public void setFolderRecursion(Boolean bRecurse)
        {
            setVariable<String>(MireTra.Agnostic.Lang.LANG.func_var_bool_recursive, bRecurse.ToString(), FAVariableType.BOOL);
        }

        /// <summary>
        /// Get whether or not the Input source should search the sub folders for more incoming files.
        /// </summary>
        /// <returns>True if the Input source should search the sub folders for more incoming files.</returns>
        public bool getFolderRecursion()
        {
            return isVariableTrue(MireTra.Agnostic.Lang.LANG.func_var_bool_recursive, false);
        }

        /// <summary>
        /// Set whether or not to wipe any sub folders when they are found empty.
        /// </summary>
        /// <param name="bWipe">True if the any sub folders when found empty should be wiped.</param>
        public void setWipeEmptySubFolders(Boolean bWipe)
        {
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_wipe_empty_sub_dirs, bWipe));
        }

        /// <summary>
        /// Set whether or not bad files should be extracted for log files.
        /// </summary>
        /// <param name="bAccept">True if bad log files be extracted.</param>
        public void setAcceptBadFiles(Boolean bAccept)
        {
            setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_bool_accept_bad_file_on_file_failure, bAccept));
        }

        /// <summary>
        /// Check if an extension given must be unpacked (if possible)
        /// </summary>
        /// <param name="sExt">The extension to compare to unpacking rules.</param>
        /// <returns>True if the extension provided must be unpacked (if possible)</returns>
        public bool doExtractArchive(String sExt)
        {
            switch (sExt.ToLower())
            {
                case "zip":
                case "cbz":
                    return (getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_unpack_zip, FAVariableType.BOOL).getValueAsBool());
                case "msg":
                case "pst":
                    return (getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_unpack_pst, FAVariableType.BOOL).getValueAsBool());
            }
            return false;
        }

        /// <summary>
        /// Extract the files from an archive
        /// </summary>
        /// <param name="fArch">The file, whose extension determines whether or not to be extracted, that is to be extracted</param>
        public void extractArchive(FAFile fArch)
        {
            switch (fArch.getCurrentFileExtension().ToLower())
            {
                case "zip":
                case "cbz":
                    extractZip(fArch);
                    break;
                case "pst":
                    extractPST(fArch);
                    break;
                case "msg":
                    extractMSG(fArch);
                    break;
            }
        }

        /// <summary>
        /// Extract the files from a Zip file collection.
        /// </summary>
        /// <param name="f">The file, whose extension determines whether or not to be extracted, that is to be extracted</param>
        protected void extractZip(FAFile f)
        {
            String sZipPath = f.getPath();

            using (ZipFile zip = ZipFile.Read(sZipPath))
            {
                String sExtractPath = f.getCurrentDirectoryPath();
                if (!sExtractPath.EndsWith("\\")) { sExtractPath += "\\"; }
                sExtractPath = sExtractPath + f.getOriginalFileNameWithoutExtension() + "\\";
                sExtractPath = FAFileFunctions.getUniquePath(sExtractPath);
                String sBase = Path.GetFullPath(sExtractPath);
                if (!sBase.EndsWith("\\") && !sBase.EndsWith(Path.DirectorySeparatorChar.ToString())) { sBase += "\\"; }
                foreach (ZipEntry entry in zip)
                {
                    String sEntryName = entry.FileName.Replace('/', '\\').TrimStart('\\');
                    String sTarget = Path.GetFullPath(Path.Combine(sBase, sEntryName));
                    // Reject any entry whose resolved path leaves the extraction folder. Every
                    // entry is checked before anything is written, so a rejected archive leaves no
                    // partial output. The trailing slash on the target lets an entry that resolves
                    // exactly to the base folder pass.
                    if (!(sTarget + Path.DirectorySeparatorChar).StartsWith(sBase, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Archive entry leads outside the extraction folder: " + entry.FileName);
                    }
                }
                // Throw is used instead of overwrite. getUniquePath has just produced a fresh
                // folder, so a clash can only come from duplicate entries inside the archive
                // itself.
                zip.ExtractAll(sExtractPath, ExtractExistingFileAction.Throw);
            }
            // The archive is deleted only after ExtractAll returns. A failed read or a rejected
            // entry throws first, so the archive stays in place.
            f.delete();
        }

        /// <summary>
        /// Extract the files from a PST file collection.
        /// </summary>
        /// <param name="f">The file, whose extension determines whether or not to be extracted, that is to be extracted</param>
        protected void extractPST(FAFile f)
        {
            String sExtractPath = f.getCurrentDirectoryPath();
            if (!sExtractPath.EndsWith("\\")) { sExtractPath += "\\"; }
            sExtractPath = sExtractPath + f.getOriginalFileNameWithoutExtension() + "\\";
            sExtractPath = FAFileFunctions.getUniquePath(sExtractPath);
            MireTra.Foreign.PST.FAReadFunctions.extractTo(f.getPath(), sExtractPath);
            f.delete();
        }

        /// <summary>
        /// Extract the files from a MSG file collection.
        /// </summary>
        /// <param name="f">The file, whose extension determines whether or not to be extracted, that is to be extracted</param>
        protected void extractMSG(FAFile f)
        {
            // Unlike the zip and pst paths, no extraction folder is made here and the source file
            // is not deleted by this method. The caller checks exists() afterwards to decide
            // whether the file still goes on.
            MireTra.Foreign.Email.FAReadFunctions.extractMail(f.getPath(), false);
        }

        /// <summary>
        /// Get whether or not to create bad files for matched files that cannot be interacted with.
        /// </summary>
        /// <returns>True if bad files can be created for files which cannot be interacted with. False is unmatched files are to be ignored.</returns>
        protected Boolean useBadFiles()
        {
            return getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_use_bad_files, FAVariableType.BOOL).getValueAsBool();
        }

        /// <summary>
        /// Get whether or not to open and process matched job files.
        /// </summary>
        /// <returns>True if job files must be processed.</returns>
        protected Boolean doProcessJobs()
        {
            return isVariableTrue(MireTra.Agnostic.Lang.LANG.func_var_bool_process_job_files, true);
        }

        /// <summary>
        /// Get if the file provided is both based around the variables file and the job file extension.
        /// </summary>
        /// <param name="f">The file to check.</param>
        /// <returns>True if the file provided is both the variable file and has the job file extension.</returns>
        protected Boolean isJobFile(FAFileType f)
        {
            // Looked up by name, so with no extension variable no file counts as a job file.
            FAVariable extensionMatch = getVariableByName(MireTra.Agnostic.Lang.LANG.func_var_string_job_file_extension); // do not getVariableSafe
            if (extensionMatch != null && f.getCurrentFileExtension().ToLower() == extensionMatch.getValue().ToLower())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get whether or not to number files or not.
        /// </summary>
        /// <returns>True if files must be numbered as they are added.</returns>
        protected Boolean jobFileNumbers()
        {
            return isVariableTrue(MireTra.Agnostic.Lang.LANG.func_var_bool_job_number_files, true);
        }

        /// <summary>
        /// Immediately process the provided job file, grabbing the files from the paths provided and placing them into the folder input source.
        /// </summary>
        /// <param name="f">The job file.</param>
        protected void processJob(FAFile f)
        {
            String sPath = getFolderPath();
            if (!sPath.EndsWith("\\")) { sPath += "\\"; }
            // Each job expands into its own folder named after the job file. getUniquePath keeps a
            // repeated job name from mixing into an earlier output folder.
            DirectoryInfo diOut = new DirectoryInfo(FAFileFunctions.getUniquePath(sPath + f.getOriginalFileNameWithoutExtension()));

            if (File.Exists(f.getPath()))
            {
                // start the file number if it is set

                Int32 iFileNum = 1;
                Boolean bNumber = false;
                Int32 iNum = -1;
                Int32 iNumDigits = 0;

                if (jobFileNumbers())
                {
                    bNumber = true;
                    iNum = 0;
                    foreach (String rPath in System.IO.File.ReadLines(f.getPath()))
                    {
                        if(rPath != "")
                        {
                            iNum++;
                        }
                    }
                    // The width is one more than the digit count of the non-empty lines. For
                    // example, 12 lines give 3 digits, so names run 001_ to 012_.
                    iNumDigits = (iNum.ToString().Length + 1);
                }

                trivial(LANG.input_log_job_output_folder_1p, diOut.FullName);

                char sIndependentChar = (char)('|');
                String cSplitChar = getVariableOverride(MireTra.Agnostic.Lang.LANG.var_job_csv_char, null, "" + sIndependentChar);

                foreach (String rPath in System.IO.File.ReadLines(f.getPath()))
                {
                    // this is the csv output

                    Boolean bIncrementedNum = false;
                    Int32 iCopies = -1;
                    String tempPath = rPath;

                    // Copy counts are only parsed when the separator is a single character.
                    // Otherwise the whole line is used as the path. A missing or unparsable count
                    // stays -1, and no .spv copies file is written.
                    if(cSplitChar.Length == 1)
                    {
                        if(tempPath.Contains(cSplitChar))
                        {
                            String[] sChoppedPath = tempPath.Split(cSplitChar.ToCharArray());
                            if(sChoppedPath.Length > 0)
                            {
                                tempPath = sChoppedPath[0].Trim();
                            }
                            if(sChoppedPath.Length > 1)
                            {
                                if(!Int32.TryParse(sChoppedPath[1].Trim(), out iCopies))
                                {
                                    iCopies = -1;
                                }
                            }
                        }
                    }

                    if (tempPath != "")
                    {
                        trivial(LANG.input_log_folder_job_retrieval_1p, tempPath);
                        if (!diOut.Exists)
                        {
                            FAFileFunctions.createSubDirectoryInPath(diOut.FullName + "\\");
                        }
                        int iRetry = 3;
                        retryCopy:
                        try
                        {
                            FileInfo fToCopy = new FileInfo(tempPath);
                            String sDestName = fToCopy.Name;
                            if (bNumber)
                            {
                                sDestName = (iFileNum++).ToString("D" + iNumDigits) + "_" + sDestName;
                                bIncrementedNum = true;
                            }
                            String sDest = diOut.FullName + sDestName;
                            fToCopy.CopyTo(sDest);

                            if(iCopies > 0 && File.Exists(sDest))
                            {
                                // The copy count goes into a sidecar .spv next to the copy.
                                // getFileAt later merges this file into the copy and deletes it.
                                FAVariableFile fVarFile = new FAVariableFile(sDest + ".spv", 
                                    new FAVariable(LANG.func_var_int_print_copies, iCopies));
                                fVarFile.save(true);
                            }

                            trivial(LANG.input_log_folder_job_retrieval_done_1p, tempPath);
                            iRetry = 3;
                        }
                        catch (Exception ex)
                        {
                            warning(LANG.input_log_file_job_failed_2p, tempPath, ex.Message);
                            switch (getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_job_bad_job_action, FAVariableType.ACTION).getValueAsAction())
                            {
                                case FAAction.FAIL:
                                    throw ex;
                                case FAAction.RETRY:
                                    warning(LANG.input_log_file_retry_attempts_2p, tempPath, iRetry.ToString());
                                    // Post-decrement: with iRetry starting at 3, the test sees 3,
                                    // 2, 1, 0, so the fourth failure rethrows. iRetry is reset to
                                    // 3 on every new line, so the count applies within one line's
                                    // handling only.
                                    if (iRetry-- <= 0)
                                    {
                                        throw ex;
                                    }
                                    if (bIncrementedNum)
                                    {
                                        iFileNum--;
                                        bIncrementedNum = false;
                                    }
                                    goto retryCopy;
                                case FAAction.IGNORE:
                                    if (useBadFiles())
                                    {
                                        FABadFile bad = new FABadFile(tempPath, getLogFolder());
                                        bad.setWithCorrespondingFile(false);
                                        bad.setFailureReason(ex.Message);
                                        bad.setFailureReasonDev(ex.StackTrace);
                                        String sBadFileName = Path.GetFileName(tempPath);
                                        if (bNumber)
                                        {
                                            // Undo the number already used for the failed copy, so
                                            // the bad file marker takes the same number the copy
                                            // would have had and the sequence stays unbroken.
                                            if (bIncrementedNum)
                                            {
                                                iFileNum--;
                                            }
                                            sBadFileName = (iFileNum++).ToString("D" + iNumDigits) + "_" + sBadFileName;
                                        }
                                        bad.exportVariableFile(diOut.FullName + sBadFileName + ".spv", true);
                                        warning(LANG.input_log_bad_file_created_2p, bad.getID(), tempPath);
                                    }
                                    else
                                    {
                                        trivial(LANG.input_log_bad_file_not_created);
                                    }
                                    break;
                            }
                        }
                    }
                }

                // The job file is removed even when some lines failed under IGNORE. FAIL, or RETRY
                // once it runs out, throws before this point and leaves the job file in place.
                FAFileFunctions.deleteFile(f.getPath());
            }
        }

        /// <summary>
        /// Move ready files to the post output list, after processing has been completed. This marks the end of the Input source task.
        /// </summary>
        /// <param name="sender">The object from which this call originated.</param>
        /// <param name="e">The arguments with which to perform the work.</param>
        /// <returns>True if main work was completed.</returns>
        protected virtual bool moveReadyFilesToPost(object sender, DoWorkEventArgs e)
        {
            Boolean bActivity = false;

            if (getProcessFileCount() > 0)
            {
                // Both locks are taken together and released in reverse order in finally. When
                // either is held, the pass only logs busy and retries later.
                if (!isProcessFilesLocked() && !isPostFilesLocked())
                {
                    try
                    {
                        lockProcessFiles();
                        lockPostFiles();
                        information(LANG.input_log_folder_processing_matched_files_1p, getProcessFileCount().ToString());

                        if (!cancelPending(sender, e))
                        {
                            FAFileType[] aFiles = removeAllProcessFiles();

                            foreach (FAFileType f in aFiles)
                            {
                                important(LANG.input_log_file_ready_for_processing_1p, f.getOriginalFileName());
                            }

                            aFiles = moveToPendingFolder(aFiles);

                            addPostFile(true, aFiles);
                            bActivity = true;
                        }
                    }
                    catch { throw; }
                    finally { unlockPostFiles(); unlockProcessFiles(); }
                    trivial(LANG.input_log_folder_files_ready_1p, getPostFileCount().ToString());
                }
                else
                {
                    trivial(LANG.input_log_busy);
                }
            }

            if (!bActivity && getPostFileCount() > 0)
            {
                trivial(LANG.input_log_making_ready);
                bActivity = true;
            }

            return bActivity;
        }

        /// <summary>
        /// Get a file or variable file type as appropriate from a path and log folder.
        /// </summary>
        /// <param name="sPath">The path to the file.</param>
        /// <param name="sLogFolder">The log folder to which the file should log into.</param>
        /// <returns>An instance of file or variable file.</returns>
        protected virtual FAFileType getFileAt(String sPath, String sLogFolder)
        {
            FAFileType f = null;

            // A bare .spv is imported as a file type itself. If that import gives nothing, the
            // .spv path is deleted in the else branch below.
            if (Path.GetExtension(sPath) == ".spv" && File.Exists(sPath))
            {
                f = FAFileTypeImporter.importFile(sPath);
            }

            if (f == null)
            {
                // Three attempts, 50 ms apart. Only the last failure (i == 0) turns the path into
                // a bad file.
                for (int i = 2; i >= 0; i--)
                {
                    try
                    {
                        FAStackLogger.testStack();
                        f = new FAFile(sPath, sLogFolder, isFileLoggingEnabled());

                        if (File.Exists(sPath + ".spv"))
                        {
                            try
                            {
                                FAVariableFile varFile = (FAVariableFile)FAFileTypeImporter.importFile(sPath + ".spv");
                                f.importVariables(varFile.exportVariables());
                                varFile.delete();
                            }
                            catch (Exception ex)
                            {
                                warning(LANG.input_log_variable_file_not_read_2p, sPath + ".spv", ex.Message);
                                warning(LANG.dev_log_stack_1p, ex.StackTrace);
                            }
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        warning(LANG.input_log_file_not_accessible_2p, ex.Message, i.ToString());
                        FAStackLogger.testStack();
                        if (i <= 0)
                        {
                            warning(LANG.dev_log_stack_1p, ex.StackTrace);
                            if (f != null)
                            {
                                f.deleteCache();
                            }
                            f = new FABadFile(sPath, sLogFolder);

                            // Locked or denied files are marked with no corresponding file, so
                            // moveToPendingFolder will not try to move a file it cannot read.
                            if (ex.Message.ToLower().Contains("because it is being used by another process")
                                || ex.Message.ToLower().Contains("access denied"))
                            {
                                ((FABadFile)f).setWithCorrespondingFile(false);
                            }
                            else
                            {
                                ((FABadFile)f).setWithCorrespondingFile(true);
                            }

                            ((FABadFile)f).setFailureReason(ex.Message);
                            ((FABadFile)f).setFailureReasonDev(ex.StackTrace);
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }
                    }
                }
            }
            else
            {
                FAFileFunctions.deleteFile(sPath);
            }

            // f is never null here: the loop either assigns an FAFile or, on its last attempt, an
            // FABadFile.
            f.setMinimumLoggingLevel(getLoggingPriorityLevel());

            return f;
        }

        /// <summary>
        /// Set if the folder input should check for the folder's stability based on modification of the folder or de- and re- mounting.
        /// </summary>
        /// <param name="bCheck">True if folder input is to check for the folder's stability based on modification of the folder or de- and re- mounting</param>
        public void setCheckFolderStability(Boolean bCheck)
        {
            setVariable<Boolean>(MireTra.Agnostic.Lang.LANG.func_var_check_folder_stability, bCheck, FAVariableType.BOOL);
        }

        /// <summary>
        /// Get if folder should check for the folder's stability based on modification of the folder or de- and re- mounting.
        /// </summary>
        /// <returns>True if folder should check for the folder's stability based on modification of the folder or de- and re- mounting.</returns>
        public Boolean checkFolderStability()
        {
            return getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_check_folder_stability, null, true);
        }

        /// <summary>
        /// Set if the folder input should check for the file's stability based on modification of the file changes within a given timeframe.
        /// </summary>
        /// <param name="bCheck">True if folder input is to check for the file's stability based on modification of the file within a given timeframe.</param>
        public void setCheckFileStability(Boolean bCheck)
        {
            setVariable<Boolean>(MireTra.Agnostic.Lang.LANG.func_var_check_file_stability, bCheck, FAVariableType.BOOL);
        }

        /// <summary>
        /// Get if folder should check for the file's stability based on modification of the file changes within a given timeframe.
        /// </summary>
        /// <returns>True if folder should check for the file's stability based on modification of the file within a given timeframe.</returns>
        public Boolean checkFileStability()
        {
            return getVariableOverride(MireTra.Agnostic.Lang.LANG.func_var_check_file_stability, null, false);
        }

        /// <summary>
        /// Gets a list of files in a target directory which are to not be ignored.
        /// </summary>
        /// <param name="sPath">The directory to search.</param>
        /// <param name="bRecursive">True if the search is recursive.</param>
        /// <returns>The list of files.</returns>
        protected String[] getNonIgnoredFilePathsInFolder(String sPath, Boolean bRecursive)
        {
            DirectoryInfo di = new DirectoryInfo(sPath);

            List<String> lFilePaths = new List<String>();
            if (di.Exists)
            {
                lFilePaths.AddRange(Directory.GetFiles(sPath, "*.*", bRecursive ? (SearchOption.AllDirectories) : (SearchOption.TopDirectoryOnly)));
                String[] sIgnore = getAllFilesToIgnore();
                foreach (String s in sIgnore)
                {
                    // Remove is exact and case-sensitive. Permanent entries are lowercased, so
                    // they only drop paths that GetFiles returns in lowercase.
                    lFilePaths.Remove(s);
                }
            }
            return lFilePaths.ToArray();
        }

        /// <summary>
        /// Decide whether or not unsupported files (files which aren't jobs and do not match any Rule) should be moved to the unsupported folder or just ignored.
        /// </summary>
        /// <returns>True if unsuppoeted files should be moved to the unsupported folder as specified, or ignored as files.</returns>
        private bool moveUnsupportedFiles()
        {
            return getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_move_unmatched_to_unsupported, FAVariableType.BOOL).getValueAsBool();
        }

        /// <summary>
        /// Get the unsupported destination folder based and adjusted for warnings, slashes, and all that good stuff on the end that folder naming takes.
        /// </summary>
        /// <returns>The unsupported destination folder.</returns>
        private String getUnsupportedFolderPath()
        {
            // Computed once and cached. A later change to the unsupported folder variable or the
            // input path is not seen until this is reset to "".
            if (sUnsupportedPath == "")
            {
                FAVariable v = getVariableByName(MireTra.Agnostic.Lang.LANG.func_var_string_unsupported_folder);
                sUnsupportedPath = v.getValue();
                if (sUnsupportedPath == "")
                {
                    sUnsupportedPath = Languages.getTextLower(LANG.func_adjective_unsupported);
                }
                String sPath = getFolderPath();
                if (!sPath.EndsWith("\\"))
                {
                    sPath += "\\";
                }
                sUnsupportedPath = sPath + sUnsupportedPath + "\\";
            }

            return sUnsupportedPath;
        }

        /// <summary>
        /// Gather all files from the source path and add them to the prepared folder.
        /// </summary>
        /// <param name="sender">The object from which this call originated.</param>
        /// <param name="e">The arguments with which to perform the work.</param>
        protected virtual void gatherFiles(object sender, DoWorkEventArgs e)
        {
            DirectoryInfo diIn = new DirectoryInfo(getFolderPath());
            bNoChanceOfTrigger = false;
            int iFileCount = 0;

            Boolean bMoveDiscardedFiles = moveUnsupportedFiles();
            if (bMoveDiscardedFiles)
            {
                iFileCount = FAFileFunctions.getFileCount(diIn, getFolderRecursion(), true, getUnsupportedFolderPath());
            }
            else
            {
                iFileCount = FAFileFunctions.getFileCount(diIn, getFolderRecursion(), true);
            }

            // Gathering only runs once the delay set by the last pass has passed.
            Boolean bCheckFolder = diIn.Exists && dtUpdateTime < DateTime.UtcNow;

            if (bCheckFolder && iFileCount > 0)
            {
                Boolean bMustDelay = false;
                Int64 iRetryRateInSeconds = -1;

                // With folder checking on, nothing is gathered until the folder has been stable
                // for 500.
                if (!checkFolderStability() || FAFileFunctions.isFolderStable(diIn, getFolderRecursion(), 500))
                {
                    if (!isPrepareFilesLocked())
                    {
                        lockPrepareFiles();
                        try
                        {
                        if (!isFull(0))
                        {
                            // A fresh gather starts when nothing is prepared or the sub folder
                            // layout differs from the last pass. The counter, order number and
                            // prepared list are reset together so numbering restarts at 1.
                            if (getPrepareFileCount() == 0 || (getPrepareFileCount() > 0 && hasSubDirChanged(diIn)))
                            {
                                iFileCounter = 0;
                                iFileOrderNumber = 1;
                                clearPrepareFiles();
                            }

                            List<FALogLine> lLines = new List<FALogLine>();
                            if (isKeepTriggering() || isTriggered(getNonIgnoredFilePathsInFolder(getFolderPath(), getFolderRecursion()), ref lLines, ref iRetryRateInSeconds))
                            {
                                appendLogLines(lLines.ToArray());
                                lLines.Clear();

                                trivial(LANG.input_log_folder_triggered);

                                FileInfo[] aFiles = null;
                                if (getVariableByName(MireTra.Agnostic.Lang.LANG.func_var_bool_batch_file_per_folder).getValueAsBool())
                                {
                                    trivial(LANG.input_log_folder_batch_file_1p, true.ToString());
                                    String sLastDir = getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_last_sub_directory, FAVariableType.STRING).getValue();
                                    aFiles = FAFileFunctions.getSubDirFiles(diIn.FullName, ref sLastDir);
                                    // With no files in any sub level, the remembered sub folder is
                                    // cleared so the next round starts over.
                                    if (aFiles.Length == 0)
                                    {
                                        // if no files are detected in any sub level (if any exist), reset the last one
                                        sLastDir = "";
                                    }
                                    setVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_last_sub_directory, sLastDir));

                                    // More files remain than this batch took, so triggering stays
                                    // on to batch the other sub folders on later passes.
                                    if (aFiles.Length < FAFileFunctions.getFileCount(diIn.FullName, getFolderRecursion()))
                                    {
                                        // there are other sub folders that need to be batched up too...
                                        keepTriggering();
                                    }
                                }
                                else if (getVariableByName(MireTra.Agnostic.Lang.LANG.func_var_bool_batch_file_for_entire_sub_folder).getValueAsBool()
                                    && FAFileFunctions.getFileCount(diIn, false, true) == 0)
                                {
                                    trivial(LANG.input_log_folder_batch_file_1p, true.ToString());
                                    //get the first sub dir with files in it, collapse the sub files into a single batch

                                    DirectoryInfo[] diDirs = diIn.GetDirectories();
                                    foreach (DirectoryInfo diInCheck in diDirs)
                                    {
                                        if (FAFileFunctions.getFileCount(diInCheck, true, true) > 0)
                                        {
                                            aFiles = FAFileFunctions.getFiles(diInCheck, true, "*.*");
                                            break;
                                        }
                                    }

                                    if (aFiles != null && aFiles.Length < FAFileFunctions.getFileCount(diIn.FullName, true))
                                    {
                                        // there are other sub folders that need to be batched up too...
                                        keepTriggering();
                                    }
                                }
                                else if (FAFileFunctions.getFileCount(diIn, getFolderRecursion(), true) > 0)
                                {
                                    trivial(LANG.input_log_folder_batch_file_1p, false.ToString());
                                    aFiles = diIn.GetFiles("*", ((getFolderRecursion()) ? (SearchOption.AllDirectories) : (SearchOption.TopDirectoryOnly)));
                                }

                                if (aFiles != null && aFiles.Length > 0)
                                {
                                    information(LANG.input_log_folder_files_in_folder_1p, aFiles.Length.ToString());

                                    if (iFileCounter == 0 && getVariableByName(MireTra.Agnostic.Lang.LANG.func_var_bool_include_batch_file).getValueAsBool())
                                    {
                                        fBatch = new FABatchFile(getName(), getLogFolder());
                                        information(LANG.input_log_folder_adding_batch_file);
                                    }

                                    int iCount = 0;
                                    Boolean bCountSafe = true;

                                    for (int i = iFileCounter; i < aFiles.Length; i++)
                                    {
                                        if (!cancelPending(sender, e))
                                        {
                                            if (!isFull(0))
                                            {
                                                FileInfo fCurrent = aFiles[i];

                                                // Because || binds looser than &&, this reads as
                                                // (stability check applies && file stable) ||
                                                // stability check off. With checking off, every file
                                                // passes. With checking on, the file must be stable
                                                // for 100, and the fixed drive test has no effect.
                                                if ((checkFileStability() || !FAFileFunctions.isFileOnFixedDrive(fCurrent.FullName))
                                                    && FAFileFunctions.isFileStable(fCurrent, 100) || !checkFileStability())
                                                {
                                                    FAFileType fSystemFile = getFileAt(fCurrent.FullName, getLogFolder());

                                                    if (!isFileToIgnore(fSystemFile.getPath()))
                                                    {
                                                        if (fileMatch(fSystemFile, ref lLines))
                                                        {
                                                            ulong lMemNeeded = fSystemFile.getLongFileSize();

                                                            if (!fileWillFitInMemory(lMemNeeded))
                                                            {
                                                                bCountSafe = false;
                                                                bMustDelay = true;

                                                                // Zero current memory means nothing else is loaded,
                                                                // so this one file is larger than the whole
                                                                // allocation. Otherwise the allocation is full at
                                                                // the moment.
                                                                if (getCurrentMemory() == 0)
                                                                {
                                                                    information(LANG.input_log_memory_file_too_large_3p, fSystemFile.getPath(), fSystemFile.getLongFileSize().ToString(), getMemoryAllocation().ToString());
                                                                }
                                                                else
                                                                {
                                                                    information(LANG.input_log_memory_full_3p, fSystemFile.getPath(), getCurrentMemory().ToString(), getMemoryAllocation().ToString());
                                                                }

                                                                fSystemFile.cleanUp();
                                                            }
                                                            else
                                                            {
                                                                appendLogLines(lLines.ToArray());
                                                                lLines.Clear();

                                                                trivial(LANG.input_log_folder_file_match_1p, (String)fSystemFile);

                                                                #region CompressedFiles

                                                                Boolean bContinue = true;
                                                                if (fSystemFile.isArchive() && doExtractArchive(fSystemFile.getCurrentFileExtension()))
                                                                {
                                                                    information(LANG.input_log_folder_archive_file);
                                                                    extractArchive((FAFile)fSystemFile);
                                                                    // Extracted contents land in a sub folder, so
                                                                    // triggering is kept on to collect them on the next
                                                                    // pass.
                                                                    keepTriggering();
                                                                    // An extracted zip or pst is deleted, so the archive
                                                                    // is not queued itself. An msg, which is not deleted
                                                                    // here, continues as a normal file.
                                                                    if (!fSystemFile.exists())
                                                                    {
                                                                        fSystemFile.cleanUp();
                                                                        bContinue = false;
                                                                    }
                                                                }
                                                                else if (isJobFile(fSystemFile) && doProcessJobs())
                                                                {
                                                                    information(LANG.input_log_folder_job_file);
                                                                    processJob((FAFile)fSystemFile);
                                                                    fSystemFile.cleanUp();
                                                                    keepTriggering();
                                                                    bContinue = false;
                                                                }

                                                                #endregion

                                                                if (bContinue)
                                                                {
                                                                    try {
                                                                        DirectoryInfo diCurrentDir = new DirectoryInfo(Path.GetDirectoryName((String)fSystemFile)); 
                                                                        if (diCurrentDir != null && diCurrentDir.Exists)
                                                                        {
                                                                            DirectoryInfo diRootIn = new DirectoryInfo(getFolderPath());
                                                                            String sRootPath = diRootIn.FullName.Replace('/', '\\');
                                                                            String sCurrentDirPath = diCurrentDir.FullName.Replace('/', '\\');
                                                                            if (sRootPath.EndsWith("\\") && !sCurrentDirPath.EndsWith("\\"))
                                                                            {
                                                                                sCurrentDirPath += "\\";
                                                                            }
                                                                            else if (!sRootPath.EndsWith("\\") && sCurrentDirPath.EndsWith("\\"))
                                                                            {
                                                                                sRootPath += "\\";
                                                                            }
                                                                            else if (!sRootPath.EndsWith("\\") && !sCurrentDirPath.EndsWith("\\"))
                                                                            {
                                                                                sCurrentDirPath += "\\";
                                                                                sRootPath += "\\";
                                                                            }
                                                                            // The root prefix is removed so only the relative
                                                                            // sub folder stays, for example "a\b\". Files in the
                                                                            // root give an empty string. Errors here are
                                                                            // swallowed and the variable is simply left unset.
                                                                            String sSubDirPath = sCurrentDirPath.Replace(sRootPath, "");
                                                                            if(sSubDirPath.Length > 0 &&!sSubDirPath.EndsWith("\\") )
                                                                            {
                                                                                sSubDirPath += "\\";
                                                                            }
                                                                            fSystemFile.setVariable(
                                                                                new FAVariable(LANG.func_var_file_original_sub_folder_structure,
                                                                                    sSubDirPath));
                                                                        }
                                                                    } catch 
                                                                    {
                                                                    }

                                                                    // In batch mode the file gets its arrival order and
                                                                    // is wrapped by the batch. The wrapped result is
                                                                    // what gets tallied and queued.
                                                                    if (fBatch != null)
                                                                    {
                                                                        fSystemFile.setOrderReceived(iFileOrderNumber++);
                                                                        fSystemFile = fBatch.addFile(fSystemFile);
                                                                    }

                                                                    tallyFile(fSystemFile);
                                                                    addToCurrentMemory(fSystemFile.getLongFileSize());
                                                                    important(LANG.input_log_file_accepted_1p, fSystemFile.getOriginalFileName());
                                                                    addPrepareFile(true, fSystemFile);
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            appendLogLines(lLines.ToArray());
                                                            lLines.Clear();

                                                            trivial(LANG.input_log_file_no_match_1p, fSystemFile.getFileName());
                                                            if (bMoveDiscardedFiles)
                                                            {
                                                                Boolean bOverwrite = getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_overwrite_unsupported, FAVariableType.BOOL).getValueAsBool();

                                                                try
                                                                {
                                                                    // Uses the cached field directly. It is filled
                                                                    // because getUnsupportedFolderPath ran when
                                                                    // bMoveDiscardedFiles was read at the start of
                                                                    // gatherFiles.
                                                                    fSystemFile.moveTo(sUnsupportedPath + fSystemFile.getOriginalFileName(), bOverwrite);
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    warning(LANG.err_file_cannot_be_moved_2p, fSystemFile.getOriginalFileName(), ex.Message);
                                                                    development(LANG.dev_log_stack_1p, ex.StackTrace);

                                                                    // A file that cannot be moved to unsupported is
                                                                    // ignored from now on, so it is not matched again on
                                                                    // every pass.
                                                                    addFileToIgnore(fSystemFile.getPath());
                                                                }
                                                            }

                                                            fSystemFile.cleanUp(); // always delete, unless the file must be saved (unsupported), in which case the cache must be cleaned
                                                        }
                                                    }
                                                    else
                                                    {
                                                        appendLogLines(lLines.ToArray());
                                                        lLines.Clear();

                                                        trivial(LANG.input_log_file_ignored_1p, fSystemFile.getFileName());
                                                        fSystemFile.cleanUp();
                                                    }
                                                }
                                                else
                                                {
                                                    trivial(LANG.input_log_file_not_stable_1p, fCurrent.Name);
                                                }

                                                // A memory refusal (bCountSafe false) stops the loop
                                                // so the file is tried again once memory frees up,
                                                // not skipped.
                                                if (cancelPending(sender, e) || !bCountSafe)
                                                {
                                                    // Resume from the next file on the following pass.
                                                    // If this was the last file, wrap to 0 so the next
                                                    // pass starts from the beginning.
                                                    iFileCounter = i + 1 < aFiles.Length ? (i + 1) : 0;
                                                    break;
                                                }
                                                else
                                                {
                                                    iCount++;
                                                }
                                            }
                                            else
                                            {
                                                information(LANG.input_log_folder_file_limit_1p, getFileLimit().ToString());
                                                bMustDelay = true;
                                                keepTriggering();
                                                // A full input waits 20 seconds, and the scan
                                                // restarts from the first file.
                                                iRetryRateInSeconds = 20;
                                                iFileCounter = 0;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            information(LANG.input_log_folder_cancel_command);
                                            iCount = 0;
                                            // On cancel, everything prepared is dropped and its
                                            // counts reversed. The batch in progress is discarded.
                                            subtractFileCounts(removeAllPrepareFiles());
                                            fBatch = null;
                                            bMustDelay = false;
                                            break;
                                        }
                                    }

                                    // iCount only reaches the array length when nothing broke out
                                    // early. Only then is the resume position reset.
                                    if (iCount == aFiles.Length)
                                    {
                                        iFileCounter = 0;
                                    }

                                    if (fBatch != null && !cancelPending(sender, e))
                                    {
                                        // An empty batch is dropped, not queued.
                                        if (fBatch.getFileCount() == 0)
                                        {
                                            fBatch = null;
                                        }
                                        else
                                        {
                                            tallyFile(fBatch);
                                            addPrepareFile(true, fBatch);
                                        }
                                    }

                                    if (!cancelPending(sender, e))
                                    {
                                        validateFilesToIgnore();
                                    }

                                    dtUpdateTime = DateTime.UtcNow;
                                    information(LANG.io_log_files_added_2p, getPrepareFileCount().ToString(), getName());
                                }
                            }
                            else
                            {
                                appendLogLines(lLines.ToArray());
                                lLines.Clear();

                                bMustDelay = true;
                                if (iRetryRateInSeconds == -1)
                                {
                                    trivial(LANG.input_log_folder_not_triggered);
                                }
                                else
                                {
                                    trivial(LANG.input_log_folder_not_triggered_estimated_1p, iRetryRateInSeconds.ToString());
                                }
                            }
                        }
                        else
                        {
                            iRetryRateInSeconds = 20;
                            trivial(LANG.input_log_full);
                            bMustDelay = true;
                        }
                        }
                        finally { unlockPrepareFiles(); }
                    }
                    else
                    {
                        trivial(LANG.input_log_busy);
                        bMustDelay = true;
                    }
                }
                else
                {
                    trivial(LANG.input_log_folder_unstable);
                    bMustDelay = true;
                }

                if (bMustDelay)
                {
                    long iDelay;
                    if (iRetryRateInSeconds == -1)
                    {
                        FAVariable var = getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_int_poll_delay_seconds, FAVariableType.INT);
                        int iPollDelay = (var.getValueAsInt() == 0) ? (5) : (var.getValueAsInt());
                        // Inside this branch iRetryRateInSeconds is always -1, so the poll delay
                        // is always chosen. A configured delay of 0 becomes 5 seconds so polling
                        // never spins.
                        iDelay = (iRetryRateInSeconds == -1) ? (iPollDelay) : (iRetryRateInSeconds);
                    }
                    else
                    {
                        iDelay = iRetryRateInSeconds;
                    }

                    // Gathering is suppressed until this time. bCheckFolder compares dtUpdateTime
                    // with the current UTC time.
                    dtUpdateTime = DateTime.UtcNow.AddSeconds(iDelay);
                    trivial(LANG.input_log_folder_delaying_1p, iDelay.ToString());
                }
            }

            // Nothing was prepared on a pass that did check the folder. workingWhileLoop uses this
            // to stop keep-triggering.
            if (bCheckFolder && getPrepareFileCount() == 0)
            {
                bNoChanceOfTrigger = true;
            }
            // The snapshot is taken after the pass and is compared by hasSubDirChanged on the next
            // one.
            setOldDirectoryInformation(diIn);
        }

        /// <summary>
        /// When the worker starts, work through this process repeatedly until canceled.
        /// </summary>
        /// <param name="sender">The object from which this call originated.</param>
        /// <param name="e">The arguments with which to perform the work.</param>
        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            base.workingWhileLoop(sender, e);

            Boolean bActivity = false;

            // Ready files are posted before gathering. If nothing was posted then, it is tried
            // again after prepare moves to process, so files gathered on this pass can post
            // without waiting a cycle.
            if (!cancelPending(sender, e))
            {
                bActivity = moveReadyFilesToPost(sender, e);
            }

            if (!cancelPending(sender, e))
            {
                gatherFiles(sender, e);
            }

            // if the folder is currently keeping it alive, but nothing was found
            // in the last check on files, shut the keeper off
            if (getPrepareFileCount() == 0 && isKeepTriggering() && bNoChanceOfTrigger)
            {
                stopTriggering();
            }

            if (!cancelPending(sender, e))
            {
                moveAllFromPrepareToProcess();
            }

            if (!bActivity && !cancelPending(sender, e))
            {
                bActivity = moveReadyFilesToPost(sender, e);
            }

            if (!cancelPending(sender, e))
            {
                wipeSubFolders();
            }

            if (bActivity)
            {
                setUpdated(true);
            }
        }

        /// <summary>
        /// Set the old folder details.
        /// </summary>
        /// <param name="di">Directory information to set.</param>
        protected void setOldDirectoryInformation(DirectoryInfo di)
        {
            diOld = di;
        }

        /// <summary>
        /// Remove any empty subfolders found.
        /// </summary>
        protected void wipeSubFolders()
        {
            if (getVariableSafe(MireTra.Agnostic.Lang.LANG.func_var_bool_wipe_empty_sub_dirs, FAVariableType.BOOL).getValueAsBool())
            {
                FAFileFunctions.deleteSubFolders(getFolderPath(), true);
            }
        }

        /// <summary>
        /// Get whether or not this folder has had any changes to the subdirectories within it and the setting has been thus set.
        /// </summary>
        /// <param name="di">The folder information to check.</param>
        /// <returns>True if the folder information differs from the last check.</returns>
        protected bool hasSubDirChanged(DirectoryInfo di)
        {
            return FAFileFunctions.areDirectoriesInformationDifferent(diOld, di);
        }

        /// <summary>
        /// Get a joined list of temporary ignore files and perma files to ignore.
        /// </summary>
        /// <returns>All the strings you need to consider when interpreting files to ignore</returns>
        protected virtual string[] getAllFilesToIgnore()
        {
            List<String> lAllIgnore = new List<string>(lIgnoreList.ToArray());
            lAllIgnore.AddRange(lPermaIgnoreList.ToArray());
            return lAllIgnore.ToArray();
        }

        /// <summary>
        /// Return all the files we must ignore
        /// </summary>
        /// <returns>The temporary files to ignore.</returns>
        protected virtual string[] getTempFilesToIgnore()
        {
            return lIgnoreList.ToArray();
        }

        /// <summary>
        /// Remove any files that were discarded in the back end from the list of files to ignore.
        /// </summary>
        protected virtual void validateFilesToIgnore()
        {
            // Rebuild the temporary list, keeping only paths that still exist. Paths whose files
            // are gone are also dropped from the stored variables.
            List<string> aTemp = new List<string>(getTempFilesToIgnore());
            clearFilesToIgnore();
            foreach (string s in aTemp.ToArray())
            {
                if (File.Exists(s))
                {
                    addFileToIgnore(s);
                }
                else
                {
                    removeFileToIgnore(s);
                }
            }

            if (lIgnoreList.Count > 0)
            {
                trivial(LANG.input_log_validated_files_to_ignore_1p, getAllFilesToIgnoreCount().ToString());
            }
        }

        /// <summary>
        /// Get how many items are in the ignore list.
        /// </summary>
        /// <returns>The number of files, approximately counted.</returns>
        protected virtual int getAllFilesToIgnoreCount()
        {
            return lIgnoreList.Count;
        }

        /// <summary>
        /// Remove a value from the files to ignore.
        /// </summary>
        /// <param name="sPath">The path of the file to remove.</param>
        protected virtual void removeFileToIgnore(String sPath)
        {
            deleteVariableWithNameAndValue(MireTra.Agnostic.Lang.LANG.func_var_string_file_path_ignore, sPath);
            if (isFileToIgnore(sPath))
            {
                lIgnoreList.Remove(sPath);
            }
        }

        /// <summary>
        /// Add files to permanently ignore to the perma ignore list.
        /// </summary>
        protected void addPermaIgnoreFiles()
        {
            List<string> lIgnore = new List<string>();
            lIgnore.Add(FAFileFunctions.appendSubPaths(getPath(), "thumbs.db").ToLower());
            foreach (String s in lIgnore.ToArray())
            {
                Boolean bFound = false;
                FAVariable[] aVars = getAllVariablesWithName(MireTra.Agnostic.Lang.LANG.func_var_string_file_path_ignore);
                foreach (FAVariable var in aVars)
                {
                    // A thumbs.db path already stored as a saved ignore variable is not added
                    // again to the permanent list.
                    if(var.getValue().ToLower() == s.ToLower())
                    {
                        bFound = true;
                    }
                }
                if(!bFound)
                {
                    lPermaIgnoreList.Add(s.ToLower());
                }
            }
        }

        /// <summary>
        /// Load files to ignore from the backend and make sure they are valid.
        /// </summary>
        protected virtual void loadFilesToIgnore()
        {
            clearFilesToIgnore();
            FAVariable[] aV = getAllVariablesWithName(MireTra.Agnostic.Lang.LANG.func_var_string_file_path_ignore);
            foreach (FAVariable v in aV)
            {
                addFileToIgnore(v.getValue());
            }
        }

        /// <summary>
        /// Save the list of files to ignore into the backend.
        /// </summary>
        protected virtual void saveFilesToIgnore()
        {
            String[] a = lIgnoreList.ToArray();
            foreach (String s in a)
            {
                addVariable(new FAVariable(MireTra.Agnostic.Lang.LANG.func_var_string_file_path_ignore, s));
            }
        }

        /// <summary>
        /// Clear out the current list of files to ignore references.
        /// </summary>
        protected virtual void clearFilesToIgnore()
        {
            lIgnoreList.Clear();
        }

        /// <summary>
        /// Returns whether or not the location specified is one that must be ignored or not.
        /// </summary>
        /// <param name="sPath">The location being checked.</param>
        /// <returns>True if the location must be ignored.</returns>
        protected virtual bool isFileToIgnore(String sPath)
        {
            // Permanent entries are stored lowercased and compared lowercased. Temporary entries
            // are compared exactly as given.
            return lPermaIgnoreList.Contains(sPath.ToLower()) || lIgnoreList.Contains(sPath);
        }

        /// <summary>
        /// Add a series of files to ignore.
        /// </summary>
        /// <param name="aPath">The files to ignore.</param>
        protected virtual void addFilesToIgnore(String[] aPath)
        {
            foreach (String s in aPath)
            {
                addFileToIgnore(s);
            }
        }

        /// <summary>
        /// Add a file to ignore.
        /// </summary>
        /// <param name="sPath">The file to ignore</param>
        protected virtual void addFileToIgnore(string sPath)
        {
            warning(LANG.input_log_file_ignoring_1p, sPath);
            lIgnoreList.Add(sPath);
        }

        /// <summary>
        /// Move a file, as specified, to the correct post folder.
        /// </summary>
        /// <param name="f">The file to move.</param>
        /// <returns>The file with correctly updated details on its new location.</returns>
        protected override FAFileType[] moveToPendingFolder(params FAFileType[] f)
        {
            for (int i = 0; i < f.Length; i++)
            {
                if (!f[i].isBatchFile())
                {
                    String sFromPath = f[i].getPath();

                    try
                    {
                        // A bad file that has a real file behind it gets moveTo called twice with
                        // the same target and overwrite set.
                        if(f[i].isBadFile() && ((FABadFile)f[i]).getWithCorresponsingFile())
                        {
                            f[i].moveTo(getPendingFolder() + f[i].getID() + "." + f[i].getOriginalFileExtension(), true);
                        }

                        f[i].moveTo(getPendingFolder() + f[i].getID() + "." + f[i].getOriginalFileExtension(), true);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be moved is ignored on later scans so it is not
                        // picked up again. In its place a bad file is queued with the same
                        // variables, and the good and bad counts are moved by one.
                        addFileToIgnore(sFromPath);
                        f[i] = new FABadFile(f[i].exportVariables(), ex.Message, ex.StackTrace, false);
                        addToBadFileCount(1);
                        subtractFromFileCount(1);
                        warning(LANG.input_log_error_moving_file_2p, sFromPath, f[i].getID());
                        Boolean bAlreadyCopied = false;
                        if (FATypeConversionFunctions.typesMatch(ex.GetType(), typeof(FAError_CopiedButNotDeleted)))
                        {
                            warning(LANG.input_log_file_copied_but_not_deleted_1p, sFromPath);
                            bAlreadyCopied = true;
                        }
                        ((FABadFile)f[i]).setWithCorrespondingFile(bAlreadyCopied);
                    }
                }
                // The pending path is set even for batch files and failed moves, so every returned
                // entry carries one.
                f[i].setPendingPath(getPendingFolder() + f[i].getID() + "." + f[i].getOriginalFileExtension());
            }

            return f;
        }

        /// <summary>
        /// Get the shortcut alias for getInput()
        /// </summary>
        /// <returns>The input folder path.</returns>
        public string getFolderPath()
        {
            return getIPOSource();
        }

        /// <summary>
        /// Set the shortcut alias for setInput()
        /// </summary>
        /// <param name="s">The new input path</param>
        public void setFolderPath(String s)
        {
            // The worker is stopped before the lists are cleared and the path is changed, so no
            // pass runs against a half-changed state.
            stopAndWait();
            clearProcessFiles();
            clearPostFiles();
            setPath(s); // just this is a shortcut
            information(LANG.input_log_set_path_1p, getPath());
            start();
        }

        /// <summary>
        /// Get the file paths of all the post files that are available.
        /// </summary>
        /// <param name="index">The index at which the path is to be returned.</param>
        /// <returns>The file paths of all the post files that are available.</returns>
        public String getFilePathAt(int index)
        {
            return (String)getPostFile(index);
        }

        /// <summary>
        /// Get the file paths of all the post files that are available.
        /// </summary>
        /// <param name="index">The index at which the file is to be returned.</param>
        /// <returns>The file paths of all the post files that are available.</returns>
        public FAFileType getFileAt(int index)
        {
            return getPostFile(index);
        }

        /// <summary>
        /// Get all of the files in the post area. Creates a new active
        /// array with file paths.
        /// </summary>
        /// <returns>A new array of file paths in the post area.</returns>
        public String[] getAllFilePath()
        {
            String[] aRet = new String[getPostFileCount()];
            for (int i = 0; i < getPostFileCount(); i++)
            {
                aRet[i] = getFilePathAt(i);
            }
            return aRet;
        }

        /// <summary>
        /// Get all of the files in the post file resource.
        /// </summary>
        /// <returns>All of the files in the post file resource.</returns>
        public FAFileType[] getAllFiles()
        {
            return getAllPostFiles();
        }

        /// <summary>
        /// Gets the first file path available from the post area without 
        /// removing it from the post.
        /// 
        /// Null if nothing is available.
        /// </summary>
        /// <returns>The first file path available from the post area.</returns>
        public String getFirstFilePath()
        {
            // Reads the first post file, or null when none are queued.
            return (getPostFileCount() > 0) ? ((String)getPostFile(0)) : (null);
        }

        /// <summary>
        /// Gets the first file path available from the post area without 
        /// removing it from the post.
        /// 
        /// Null if nothing is available.
        /// </summary>
        /// <returns>The first file path available from the post area.</returns>
        public FAFileType getFirstFile()
        {
            // Returns the first entry, or null when none are queued.
            return getFirstPostFile();
        }

        /// <summary>
        /// Gets the last file path available from the post area without 
        /// removing it from the post.
        /// 
        /// Null if nothing is available.
        /// </summary>
        /// <returns>The last file path available from the post area.</returns>
        public String getLastFilePath()
        {
            return (String)getLastPostFile();
        }

        /// <summary>
        /// Gets the last file path available from the post area without 
        /// removing it from the post.
        /// 
        /// Null if nothing is available.
        /// </summary>
        /// <returns>The last file path available from the post area.</returns>
        public FAFileType getLastFile()
        {
            return getLastPostFile();
        }

        /// <summary>
        /// Remove the file at the specified index and get it.
        /// 
        /// Null if it is not found.
        /// </summary>
        /// <param name="index">The index at which to remove the desired file path.</param>
        /// <returns>The file path requested, removed from the post queue.</returns>
        public FAFileType removeFileAt(int index)
        {
            lockPostFiles();
            FAFileType f = removePostFileAt(index);
            unlockPostFiles();
            return f;
        }

        /// <summary>
        /// Get and remove all files from the post area.
        /// </summary>
        /// <returns>An array of all the file paths in the post area, which have subsquently been removed.</returns>
        public FAFileType[] removeAllFiles()
        {
            lockPostFiles();
            FAFileType[] aRet = getAllPostFiles();
            clearPostFiles();
            unlockPostFiles();
            return aRet;
        }

        /// <summary>
        /// Removes the first item from the post and returns it.
        /// 
        /// Null if nothing is available.
        /// </summary>
        /// <returns>The file path at the head of the line.</returns>
        public FAFileType removeFirstFile()
        {
            lockPostFiles();
            FAFileType f = removeFirstPostFile();
            unlockPostFiles();
            return f;
        }

    }
}
