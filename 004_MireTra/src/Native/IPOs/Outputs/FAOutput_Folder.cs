/*
 * Writes each file queued for a folder output into a target directory and turns files that fail to
 * write into bad-file records. workingWhileLoop takes one file at a time from the prepare list,
 * locking both the prepare and post lists around the move, and calls outputFile. outputFile builds
 * the target path and writes the file in one of three ways: a batch file as a formatted .txt, a
 * bad file as formatted data or a .spv variable file, and any other file as a copy. Every write
 * uses the overwrite flag, which is stored as a boolean variable.
 */
using System;
using MireTra.Native.Files;
using MireTra.Native.IPOs.Inputs;
using System.ComponentModel;
using System.Xml.Linq;
using MireTra.Native.Tasks;
using MireTra.Agnostic.Variables;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Error;
using MireTra.Native.Variables;

namespace MireTra.Native.IPOs.Outputs {
    public class FAOutput_Folder : FAOutput {
        public FAOutput_Folder(string name, string outputPath, bool overwrite, FATask t, int iFileLimit = int.MaxValue) : base(name, outputPath, t, iFileLimit) {
            setOverwrite(overwrite);
            // New outputs skip batch files by matching only files whose batch-file variable is not
            // equal to true, and they keep folder structure by default.
            addFileMatch(new FAVariableMatch[] { new FAVariableMatch(new FAVariable(LANG.func_var_bool_batch_file, true), FAMatchLogic.NOT_EQUAL, FAGroupLogic.AND) });
            addVariable(new FAVariable(LANG.func_var_preserve_folder_structure, true));
        }

        /// <summary>
        /// Adds no match rule or variables of its own and leaves all set-up to the base
        /// constructor.
        /// </summary>
        public FAOutput_Folder(XElement e) : base(e)
        {

        }

        protected virtual string outputFile(FAFileType f)
        {
            f.information(LANG.file_log_file_match_output_1p, new string[] { getName() });
            // A trailing backslash is added when missing, so "C:\out" becomes "C:\out\" before a
            // name or sub-folder is appended.
            string sWriteFile = getOutput() + (getOutput().EndsWith("\\") ? "" : "\\");
            if (getVariableOverride(LANG.func_var_preserve_folder_structure, f, true))
            {
                // Appends the file's stored original sub-folder, then makes sure the path ends in
                // a backslash again.
                sWriteFile += f.getVariableSafe(LANG.func_var_file_original_sub_folder_structure, FAVariableType.STRING).getValue();
                sWriteFile += sWriteFile.EndsWith("\\") ? "" : "\\";
            }
            // The whole directory path is created before any of the branches below write into it.
            FAFileFunctions.createSubDirectoryInPath(sWriteFile);
            // A batch file gets the .txt branch only when batch formatting is on; otherwise it
            // falls through to the checks below.
            if (f.isBatchFile() && doFormatBatchFiles())
            {
                sWriteFile = sWriteFile + ((FABatchFile)f).getName() + ".txt";
                ((FABatchFile)f).saveFormattedDataString(sWriteFile, getOverwrite());
            }
            else if (f.isBadFile())
            {
                string sCorrespondingFile;
                if (((FABadFile)f).getWithCorresponsingFile())
                {
                    // The corresponding file is copied under the same new-or-original name rule as
                    // an ordinary copy.
                    sCorrespondingFile = sWriteFile + (f.renameOnOutput() ? f.getNewName() : f.getOriginalFileName());
                    sCorrespondingFile = f.copyTo(sCorrespondingFile, getOverwrite(), false);
                }
                string sFile = ((FABadFile)f).tryToGetCurrentFileName();
                // When no current name is available, the bad file's ID is used as its file name.
                if (sFile == "")
                {
                    sFile = ((FABadFile)f).getID();
                }
                sWriteFile = sWriteFile + sFile;
                if (doFormatBadFiles())
                {
                    ((FABadFile)f).saveFormattedDataString(sWriteFile, getOverwrite());
                }
                else
                {
                    // Replaces the extension with .spv, so "C:\out\a.csv" becomes "C:\out\a.spv".
                    sWriteFile = System.IO.Path.GetDirectoryName(sWriteFile) + @"\" + System.IO.Path.GetFileNameWithoutExtension(sWriteFile) + ".spv"; ;
                    ((FABadFile)f).exportVariableFile(sWriteFile, getOverwrite());
                }
            }
            else
            {
                sWriteFile = sWriteFile + (f.renameOnOutput() ? f.getNewName() : f.getOriginalFileName());
                // copyTo returns the path actually written, which can differ from the one
                // requested, and that returned path is logged and returned.
                sWriteFile = f.copyTo(sWriteFile, getOverwrite(), true);
                // The case-insensitive compare picks the three-part log message only when the
                // written name differs from the original name.
                if (System.IO.Path.GetFileName(sWriteFile).ToLower() != f.getOriginalFileName().ToLower())
                {
                    important(LANG.output_folder_log_file_copied_3p, new string[] { f.getOriginalFileName(), System.IO.Path.GetFileName(sWriteFile), getOutput() });
                }
                else
                {
                    important(LANG.output_folder_log_file_copied_2p, new string[] { f.getOriginalFileName(), getOutput() });
                }
            }
            return sWriteFile;
        }

        protected override void workingWhileLoop(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The loop ends when the prepare list is empty or a cancel is pending.
                while (getPrepareFileCount() > 0 && !cancelPending(sender, e))
                {
                    trivial(LANG.output_folder_log_file_count_1p, new string[] { getPrepareFileCount().ToString() });
                    // When either list is locked elsewhere, the loop logs that it is busy and
                    // tries again on the next pass.
                    if (!isPrepareFilesLocked() && !isPostFilesLocked())
                    {
                        lockPrepareFiles();
                        lockPostFiles();
                        try
                        {
                        string sNewFile = "";
                        FAFileType currentFile = getFirstPrepareFile();
                        try
                        {
                            sNewFile = outputFile(currentFile);
                            trivial(LANG.output_folder_log_copying_to_1p, new string[] { sNewFile });
                        }
                        catch (Exception er)
                        {                        
                            // A bad file that fails is written again without its corresponding
                            // copy, and a failing batch file rethrows and ends the loop.
                            if (currentFile.isBadFile())                        
                            {                            
                                ((FABadFile)currentFile).setWithCorrespondingFile(false);                        
                            }                                    
                            else 
                            {                            
                                if (currentFile.isBatchFile())                            
                                {                                
                                    throw;
                                }                            
                                // Any other file that fails becomes a bad file carrying the error
                                // message and stack trace, and the bad-file count goes up by one
                                // while the file count goes down by one.
                                currentFile = new FABadFile(currentFile.exportVariables(), er.Message, er.StackTrace, false);                         
                                addToBadFileCount(1);
                                subtractFromFileCount(1);
                            }                                 
                            // This second write has no catch, so an exception here leaves the loop
                            // while the finally still unlocks both lists.
                            sNewFile = outputFile(currentFile);
                        }
                        trivial(LANG.output_folder_log_copying_to_1p, new string[] { sNewFile });
                        // The file leaves the prepare list and enters the post list only after one
                        // of the writes above has succeeded.
                        removeFirstPrepareFile();
                        addPostFile(true, new FAFileType[] { currentFile });
                        }
                        finally
                        {
                            // The lists are unlocked in the reverse order of locking.
                            unlockPostFiles();
                            unlockPrepareFiles();
                        }
                        setCompleted(true);
                    }
                    else
                    {
                        trivial(LANG.output_folder_log_busy, new string[] { });
                    }
                }
            }
            catch
            {
                throw;                
            }
        }

        /// <summary>
        /// These members pass straight through to the base process-file list.
        /// </summary>
        public FAFileType[] getAllFiles()
        {
            return getAllProcessFiles();
        }

        public FAFileType[] removeAllFiles()
        {
            return removeAllProcessFiles();
        }

        public FAFileType getFile(int i)
        {
            return getProcessFile(i);
        }

        public FAFileType getFirstFile()
        {
            return getFirstProcessFile();
        }

        public FAFileType getLastFile()
        {
            return getLastProcessFile();
        }

        public FAFileType removeFirstFile()
        {
            return removeFirstProcessFile();
        }

        public FAFileType removeFileAt(int i)
        {
            return removeProcessFileAt(i);
        }

        public void clearFiles()
        {
            clearProcessFiles();
        }

        public bool getOverwrite()
        {
            // Reads false when the overwrite variable is absent.
            return isVariableTrue(LANG.func_var_bool_overwrite, false);
        }

        public void setOverwrite(bool o)
        {
            setVariable<bool>(LANG.func_var_bool_overwrite, o, FAVariableType.BOOL);
        }

        public string getPath()
        {
            // Returns the output folder with a trailing backslash added when missing.
            string sReturn = getOutput();
            sReturn += sReturn.EndsWith("\\") ? "" : "\\";
            return sReturn;
        }

        public void setPath(string path)
        {
            setOutput(path);
        }
    }
}
