/*
 * Represents one file as a logged set of named variables and provides the disk operations the rest
 * of the pipeline runs on it. Construction (initFile) records the path, name, extension, MIME
 * type, archive flag, timestamps, read-only flag and size as variables. Path, old path, pending
 * path and new name live both as variables and as cached string fields; each getter fills its
 * cache from the variable on first use, and each setter writes both. Copy, move and delete act on
 * the file system and log each step. Batch and bad-file instances are recognised by flag variables
 * and read their content from formatted data instead of from disk.
 */
namespace MireTra.Native.Files
{
    using MireTra.Agnostic.Error;
    using MireTra.Agnostic.File;
    using MireTra.Agnostic.Lang;
    using MireTra.Agnostic.Proc;
    using MireTra.Agnostic.Variables;
    using MireTra.Native.Inheretance;
    using MireTra.Native.Variables;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;
    using Ionic.Zip;

    /// <summary>
    /// A file plus its variable store and log. Equality compares paths, and the implicit string
    /// conversion lets an instance be passed directly to System.IO calls.
    /// </summary>
    public class FAFileType : FAVariable_Log
    {
        /// <summary>
        /// Byte size captured in initFile only when the file existed then; otherwise it stays 0.
        /// </summary>
        private ulong lFileMem;
        private string sCurrentPath = "";
        private string sNewName = "";
        private string sOldPath = "";
        private string sPendingPath = "";
        /// <summary>
        /// Index at which processing of this file is held back; -1 means no particular index is
        /// set.
        /// </summary>
        private int iDelayedIndex = -1;
        /// <summary>
        /// Remaining retry budget, counted down by retry() and restored to 10 by resetTries().
        /// </summary>
        private int iRetryCount = 10;

        /// <summary>
        /// The log base path is normalised to end with a backslash, so "C:\logs" becomes "C:\logs\"
        /// and "C:\logs\" is passed on unchanged.
        /// </summary>
        public FAFileType(string id, string sPath, string sLogBase, string sType, bool bEnableFileLogging = true) : base(id, sLogBase.EndsWith(@"\") ? sLogBase : (sLogBase + @"\"), sType, bEnableFileLogging)
        {
            this.initFile(sPath, sType);
        }

        public FAFileType(string sPath, string sLogBase, string sType, bool bEnableFileLogging = true) : base(sLogBase.EndsWith(@"\") ? sLogBase : (sLogBase + @"\"), sType, bEnableFileLogging)
        {
            this.initFile(sPath, sType);
        }

        public FAFileType(string sPath, string sType) : base(sType)
        {
            this.initFile(sPath, sType);
        }

        /// <summary>
        /// Rebuilds the instance from exported XML through the base constructor; initFile is not
        /// run, so path-related values come only from the imported variables.
        /// </summary>
        public FAFileType(XElement e, string sType = "") : base(e, sType)
        {
        }

        public void cleanUp()
        {
            this.disableAndCleanUp();
        }

        /// <summary>
        /// Batch and bad-file instances return their formatted data instead of reading the file at
        /// the stored path. The casts rely on those flags being set only on instances of the
        /// matching subclasses.
        /// </summary>
        public string getFileContent()
        {
            if (this.isBatchFile())
            {
                return ((FABatchFile)this).getFormattedDataString();
            }
            if (this.isBadFile())
            {
                return ((FABadFile)this).getFormattedDataString();
            }
            return FAFileFunctions.getTextContent(this.getPath(), -1);
        }

        public override void importVariables(XElement e)
        {
            // Special files, and files that have no variables yet, take the base import unchanged.
            if (((this.isBadFile() || this.isBatchFile()) || this.isVariableFile()) || (this.getVariableCount() == 0))
            {
                base.importVariables(e);
            }
            else
            {
                // For a normal file that already has variables, the XML is staged in a separate
                // store first. The variable-file flag and the file path are dropped from it so the
                // import cannot reclassify this file or move its current path; every remaining
                // variable is then applied through setVariable.
                FAVariableDB db = new FAVariableDB();
                db.importAllVariablesFromXML(e);
                db.deleteAllVariablesWithName(LANG.func_var_bool_variable_file);
                db.deleteAllVariablesWithName(LANG.func_var_string_file_path);
                foreach (FAVariable variable in db.getAllVariables())
                {
                    this.setVariable(variable);
                }
            }
        }

        /// <summary>
        /// Special files split their formatted data on both '\r' and '\n', so a CRLF pair yields an
        /// empty entry between lines. iLineCount only applies to files read from disk.
        /// </summary>
        public string[] getFileContentAsTextLines(int iLineCount = -1)
        {
            if (this.isBatchFile())
            {
                return ((FABatchFile)this).getFormattedDataString().Split(new char[] { '\r', '\n' });
            }
            if (this.isBadFile())
            {
                return ((FABadFile)this).getFormattedDataString().Split(new char[] { '\r', '\n' });
            }
            return FAFileFunctions.getTextContentAsLineArray(this.getPath(), iLineCount);
        }

        public ulong getLongFileSize()
        {
            return this.lFileMem;
        }

        private void setFileSize(ulong fs)
        {
            this.lFileMem = fs;
        }

        /// <summary>
        /// Returns true for any index when no delay index is set. After setDelayed(3), isDelayed(3)
        /// is true and isDelayed(2) is false, until resetDelayed().
        /// </summary>
        public bool isDelayed(int iIndex)
        {
            return ((iIndex == this.iDelayedIndex) || (this.iDelayedIndex == -1));
        }

        public void setDelayed(int iIndex)
        {
            this.trivial(LANG.file_log_delayed_index_1p, new string[] { iIndex.ToString() });
            this.iDelayedIndex = iIndex;
        }

        public void resetDelayed()
        {
            this.iDelayedIndex = -1;
        }

        /// <summary>
        /// Stores the page count as an int variable. If counting throws but the file exists, the
        /// count falls back to 1. If the file is missing, the exception is rethrown, but the
        /// finally block still stores 0 first.
        /// </summary>
        protected virtual void calculatePageCount()
        {
            int pageCount = 0;
            try
            {
                pageCount = MireTra.Native.Utility.FAFileFunctions.getPageCount(this);
            }
            catch (Exception exception)
            {
                // File.Exists receives this instance through the implicit string conversion, that
                // is, its current path.
                if (File.Exists(this))
                {
                    pageCount = 1;
                }
                else
                {
                    throw exception;
                }
            }
            finally
            {
                this.setVariable<int>(LANG.func_var_file_page_count, pageCount, FAVariableType.INT);
            }
        }

        /// <summary>
        /// Fills the same date, time, flag and size variables as initFile with made-up values. Each
        /// timestamp steps back 1 day, 2 hours, 3 minutes and 5 seconds from the previous one: read
        /// time is one step before now, write time two steps, and creation time three. The size is
        /// 0x400, which is 1024 bytes.
        /// </summary>
        protected virtual void fillExampleVars()
        {
            DateTime now = DateTime.Now;
            DateTime time2 = now.Subtract(new TimeSpan(1, 2, 3, 5));
            DateTime time3 = time2.Subtract(new TimeSpan(1, 2, 3, 5));
            DateTime time4 = time3.Subtract(new TimeSpan(1, 2, 3, 5));
            this.addVariable<string>(LANG.func_var_file_creation_date, time4.Year + "_" + time4.Month + "_" + time4.Day, FAVariableType.DATE);
            this.addVariable<string>(LANG.func_var_file_creation_time, time4.Hour + ":" + time4.Minute + ":" + time4.Second, FAVariableType.TIME);
            this.addVariable<string>(LANG.func_var_file_last_read_date, time2.Year + "_" + time2.Month + "_" + time2.Day, FAVariableType.DATE);
            this.addVariable<string>(LANG.func_var_file_last_read_time, time2.Hour + ":" + time2.Minute + ":" + time2.Second, FAVariableType.TIME);
            this.addVariable<string>(LANG.func_var_file_last_write_date, time3.Year + "_" + time3.Month + "_" + time3.Day, FAVariableType.DATE);
            this.addVariable<string>(LANG.func_var_file_last_write_time, time3.Hour + ":" + time3.Minute + ":" + time3.Second, FAVariableType.TIME);
            this.addVariable<string>(LANG.func_var_file_read_only, false.ToString(), FAVariableType.BOOL);
            this.addVariable<string>(LANG.func_var_file_file_size_bytes, 0x400.ToString(), FAVariableType.INT);
        }

        /// <summary>
        /// Order matters here. setPath comes first so that getPath, used below, returns sPath. The
        /// "original" name and extension variables are added once at this point, while setFileName
        /// writes the "current" ones that later renames can change.
        /// </summary>
        protected virtual void initFile(string sPath, string sType)
        {
            this.trivial(LANG.file_log_created_1p, new string[] { Path.GetFileName(sPath) });
            this.setPath(sPath);
            this.addVariable(new FAVariable(LANG.func_var_file_type, sType));
            // ID and log path variables are only written when the base class holds non-empty
            // values, so a file built without logging gets neither.
            if (this.getID() != "")
            {
                this.setVariable(new FAVariable(LANG.func_var_log_id, this.getID()));
            }
            if (this.getBasePath() != "")
            {
                this.setVariable(new FAVariable(LANG.func_var_log_path, this.getBasePath()));
            }
            this.addVariable<string>(LANG.func_var_file_name, Path.GetFileName(this.getPath()), FAVariableType.STRING);
            this.setFileName(sPath);
            // Path.GetExtension keeps the leading dot, so "report.PDF" yields ".PDF", which is
            // stored as "PDF". A file without an extension yields "".
            string extension = Path.GetExtension(this.getPath());
            if (extension.StartsWith("."))
            {
                extension = extension.Substring(1, extension.Length - 1);
            }
            this.addVariable<string>(LANG.func_var_file_extension_original, extension, FAVariableType.STRING);
            this.addVariable<string>(LANG.func_var_file_name_without_extension_original, Path.GetFileNameWithoutExtension(sPath), FAVariableType.STRING);
            // The archive flag is derived from the original extension only.
            this.setArchive(extension);
            this.setMIMEType(sPath);
            try
            {
                // A missing file only produces a warning, and the timestamp and size variables are
                // then left unset. I/O or permission exceptions are logged as errors and not
                // rethrown, so construction always completes.
                FileInfo info = new FileInfo(sPath);
                if (!info.Exists)
                {
                    this.warning(LANG.file_log_error_not_exist_1p, new string[] { sPath });
                }
                else
                {
                    // Dates are written as Year_Month_Day and times as Hour:Minute:Second with no
                    // zero padding, so month 3 and minute 5 appear as "3" and "5".
                    this.addVariable<string>(LANG.func_var_file_creation_date, info.CreationTime.Year + "_" + info.CreationTime.Month + "_" + info.CreationTime.Day, FAVariableType.DATE);
                    this.addVariable<string>(LANG.func_var_file_creation_time, info.CreationTime.Hour + ":" + info.CreationTime.Minute + ":" + info.CreationTime.Second, FAVariableType.TIME);
                    this.addVariable<string>(LANG.func_var_file_last_read_date, info.LastAccessTime.Year + "_" + info.LastAccessTime.Month + "_" + info.LastAccessTime.Day, FAVariableType.DATE);
                    this.addVariable<string>(LANG.func_var_file_last_read_time, info.LastAccessTime.Hour + ":" + info.LastAccessTime.Minute + ":" + info.LastAccessTime.Second, FAVariableType.TIME);
                    this.addVariable<string>(LANG.func_var_file_last_write_date, info.LastWriteTime.Year + "_" + info.LastWriteTime.Month + "_" + info.LastWriteTime.Day, FAVariableType.DATE);
                    this.addVariable<string>(LANG.func_var_file_last_write_time, info.LastWriteTime.Hour + ":" + info.LastWriteTime.Minute + ":" + info.LastWriteTime.Second, FAVariableType.TIME);
                    this.addVariable<string>(LANG.func_var_file_read_only, info.IsReadOnly.ToString(), FAVariableType.BOOL);
                    this.addVariable<string>(LANG.func_var_file_file_size_bytes, info.Length.ToString(), FAVariableType.INT);
                    this.setFileSize((ulong)info.Length);
                }
            }
            catch (Exception exception)
            {
                this.error(LANG.file_log_error_access_exception_2p, new string[] { exception.Message, exception.StackTrace });
            }
            this.trivial(LANG.file_log_entered_1p, new string[] { this.getPath() });
        }

        public virtual void setMIMEType(string sPath)
        {
            this.setVariable<string>(LANG.func_var_string_mime_type, FAFileFunctions.getMimeType(sPath), FAVariableType.STRING);
        }

        public string getMIMEType()
        {
            return this.getVariableSafe(LANG.func_var_string_mime_type, FAVariableType.STRING).getValue();
        }

        /// <summary>
        /// Reads the size variable, so unlike getLongFileSize it reflects any later change to that
        /// variable.
        /// </summary>
        public long getFileSize()
        {
            return this.getVariableSafe(LANG.func_var_file_file_size_bytes, FAVariableType.LONGINT).getValueAsLongInt();
        }

        public bool isVariableFile()
        {
            return this.getVariableSafe(LANG.func_var_bool_variable_file, FAVariableType.BOOL).getValueAsBool();
        }

        public bool isBatchFile()
        {
            return this.getVariableSafe(LANG.func_var_bool_batch_file, FAVariableType.BOOL).getValueAsBool();
        }

        public bool isBadFile()
        {
            return this.getVariableSafe(LANG.func_var_bool_bad_file, FAVariableType.BOOL).getValueAsBool();
        }

        public bool isArchive()
        {
            return this.getVariableSafe(LANG.func_var_file_is_archive, FAVariableType.BOOL).getValueAsBool();
        }

        /// <summary>
        /// A normal file is one with none of the variable, batch or bad flags set.
        /// </summary>
        public virtual bool isNormalFile()
        {
            return ((!this.isVariableFile() && !this.isBatchFile()) && !this.isBadFile());
        }

        public virtual bool exists()
        {
            FileInfo info = new FileInfo(this.getPath());
            return info.Exists;
        }

        public void setFolderOutputPath(string sPath)
        {
            this.setVariable<string>(LANG.func_var_file_folder_output_path, sPath, FAVariableType.STRING);
        }

        /// <summary>
        /// Updates only the current extension and name variables. The dot is stripped the same way
        /// as in initFile, so "a.tar.gz" gives extension "gz" and name "a.tar".
        /// </summary>
        public void setFileName(string sPath)
        {
            string extension = Path.GetExtension(sPath);
            if (extension.StartsWith("."))
            {
                extension = extension.Substring(1, extension.Length - 1);
            }
            this.setVariable<string>(LANG.func_var_file_extension, extension, FAVariableType.STRING);
            this.setVariable<string>(LANG.func_var_file_name_without_extension, Path.GetFileNameWithoutExtension(sPath), FAVariableType.STRING);
        }

        public void setOrderReceived(int i)
        {
            this.setVariable(new FAVariable(LANG.func_var_int_file_order_received, i));
        }

        /// <summary>
        /// Matching ignores case, so "ZIP" and "zip" both set the archive flag; any other
        /// extension, including "", clears it.
        /// </summary>
        public void setArchive(string sExt)
        {
            bool flag = false;
            string str = sExt.ToLower();
            if (str != null)
            {
                if ((str == "zip") || (str == "cbz") || (str == "pst") || (str == "msg"))
                {
                    flag = true;
                }
            }
            this.setVariable<bool>(LANG.func_var_file_is_archive, flag, FAVariableType.BOOL);
        }

        /// <summary>
        /// With bOverwrite the target is deleted first; otherwise a unique name is derived from it.
        /// The variables are written under a root element named with the lower-case "file" noun of
        /// the current language.
        /// </summary>
        public void exportVariableFile(string sVarFilePath, bool bOverwrite)
        {
            if (bOverwrite)
            {
                FAFileFunctions.deleteFile(sVarFilePath);
            }
            else
            {
                sVarFilePath = FAFileFunctions.getUniqueName(sVarFilePath, "");
            }
            XDocument document = new XDocument();
            document.Add(new XElement(Languages.getTextLower(LANG.func_noun_file), this.exportVariables()));
            document.Save(sVarFilePath);
        }

        /// <summary>
        /// Decrements and returns the remaining count. Starting from 10, the tenth call returns 0,
        /// and further calls go below zero.
        /// </summary>
        public int retry()
        {
            this.iRetryCount--;
            return this.getRemainingRetries();
        }

        public void resetTries()
        {
            this.iRetryCount = 10;
        }

        public int getRemainingRetries()
        {
            return this.iRetryCount;
        }

        /// <summary>
        /// An empty cache means "not loaded yet", so the variable is read again on each call until
        /// a non-empty path is found.
        /// </summary>
        public string getPath()
        {
            if (!(this.sCurrentPath == ""))
            {
                return this.sCurrentPath;
            }
            return this.sCurrentPath = this.getVariableSafe(LANG.func_var_string_file_path, FAVariableType.STRING).getValue();
        }

        public void setPath(string p)
        {
            this.sCurrentPath = p;
            this.setVariable(new FAVariable(LANG.func_var_string_file_path, p));
        }

        public string getFileName()
        {
            return Path.GetFileName(this.getPath());
        }

        private string getOldPath()
        {
            if (!(this.sOldPath == ""))
            {
                return this.sOldPath;
            }
            return this.sOldPath = this.getVariableSafe(LANG.func_var_string_file_old_path, FAVariableType.STRING).getValue();
        }

        private void setOldPath(string p)
        {
            this.sOldPath = p;
            this.setVariable(new FAVariable(LANG.func_var_string_file_old_path, p));
        }

        public string getPendingPath()
        {
            if (!(this.sPendingPath == ""))
            {
                return this.sPendingPath;
            }
            return this.sPendingPath = this.getVariableSafe(LANG.func_var_string_file_pending_path, FAVariableType.STRING).getValue();
        }

        public void setPendingPath(string p)
        {
            this.sPendingPath = p;
            this.setVariable(new FAVariable(LANG.func_var_string_file_pending_path, p));
        }

        /// <summary>
        /// getOriginalFileName always contains the dot, so it is "." exactly when both original
        /// parts are missing. In that case the ID is used: ID "42" gives "42_" plus the lower-case
        /// file noun plus ".txt".
        /// </summary>
        public virtual string tryToGetOriginalFileName()
        {
            string text = this.getOriginalFileName();
            if ((text.Length == 1) || (text == "."))
            {
                text = this.getID();
            }
            return ((text + "_") + Languages.getTextLower(LANG.func_noun_file) + ".txt");
        }

        /// <summary>
        /// Joins the stored original parts with a dot, so a file with no extension gives "name.".
        /// </summary>
        public string getOriginalFileName()
        {
            return (this.getOriginalFileNameWithoutExtension() + "." + this.getOriginalFileExtension());
        }

        public string getOriginalFileNameWithoutExtension()
        {
            FAVariable variableByName = this.getVariableByName(LANG.func_var_file_name_without_extension_original);
            if (variableByName == null)
            {
                return "";
            }
            return variableByName.getValue();
        }

        public string getOriginalFileExtension()
        {
            FAVariable variableByName = this.getVariableByName(LANG.func_var_file_extension_original);
            if (variableByName == null)
            {
                return "";
            }
            return variableByName.getValue();
        }

        public string getCurrentFileName()
        {
            return (this.getCurrentFileNameWithoutExtension() + "." + this.getCurrentFileExtension());
        }

        public string getCurrentFileNameWithoutExtension()
        {
            return this.tryToGetVariableValue(LANG.func_var_file_name_without_extension);
        }

        public string getCurrentFileExtension()
        {
            return this.tryToGetVariableValue(LANG.func_var_file_extension);
        }

        public string getCurrentDirectoryPath()
        {
            return Path.GetDirectoryName(this.getPath());
        }

        /// <summary>
        /// A file is renamed on output only when a non-empty new name has been set or imported.
        /// </summary>
        public bool renameOnOutput()
        {
            return (this.getNewName().Length > 0);
        }

        public string getNewName()
        {
            if (!(this.sNewName == ""))
            {
                return this.sNewName;
            }
            return this.sNewName = this.getVariableSafe(LANG.func_var_string_file_new_name, FAVariableType.STRING).getValue();
        }

        public void setNewName(string n)
        {
            this.sNewName = n;
            this.setVariable(new FAVariable(LANG.func_var_string_file_new_name, n));
        }

        /// <summary>
        /// Reading this flag also consumes a pending removal request. If the remove-from-batch flag
        /// is set, part-of-batch is cleared and the request deleted, so later calls return false
        /// without the request.
        /// </summary>
        public bool isPartOfBatch()
        {
            if (this.getVariableSafe(LANG.func_var_file_remove_from_batch, FAVariableType.BOOL).getValueAsBool())
            {
                this.setVariable<bool>(LANG.func_var_file_part_of_batch, false, FAVariableType.BOOL);
                this.deleteVariable(LANG.func_var_file_remove_from_batch);
            }
            return this.getVariableSafe(LANG.func_var_file_part_of_batch, FAVariableType.BOOL).getValueAsBool();
        }

        /// <summary>
        /// Falls back to the batch ID variable when the batch name is empty.
        /// </summary>
        public string getBatchNameOrID()
        {
            string str = this.getVariableSafe(LANG.func_var_string_batch_name, FAVariableType.STRING).getValue();
            if (str == "")
            {
                str = this.getVariableByName(LANG.func_var_string_batch_id).getValue();
            }
            return str;
        }

        /// <summary>
        /// Ensures the target's folder exists before a copy. On failure it logs the folder, or the
        /// full target when the folder name could not be worked out, and rethrows.
        /// </summary>
        private void createNewPath(string newPath)
        {
            string path = "";
            try
            {
                path = Path.GetDirectoryName(newPath);
                if (Directory.Exists(path))
                {
                    this.trivial(LANG.file_log_folder_create_skipped_1p, new string[] { path });
                }
                else
                {
                    Directory.CreateDirectory(path);
                    this.trivial(LANG.file_log_folder_create_success_1p, new string[] { path });
                }
            }
            catch
            {
                this.warning(LANG.file_log_folder_create_failure_1p, new string[] { (path.Length > 0) ? path : newPath });
                throw;
            }
        }

        /// <summary>
        /// A bad file with a corresponding file removes only its pending copy. A normal or variable
        /// file also removes every non-empty path listed under the also-delete variable. A batch
        /// file deletes nothing but still logs success. Any failure is logged and rethrown.
        /// </summary>
        public void deleteFromPending()
        {
            this.trivial(LANG.file_log_delete_attempt);
            try
            {
                if (this.isBadFile() && ((FABadFile)this).getWithCorresponsingFile())
                {
                    File.Delete(this.getPendingPath());
                }
                else if (!this.isBatchFile())
                {
                    File.Delete(this.getPendingPath());
                    foreach (FAVariable variable in this.getAllVariablesWithName(LANG.func_var_file_also_delete_path))
                    {
                        if ((variable != null) && (variable.getValue() != ""))
                        {
                            File.Delete(variable.getValue());
                        }
                    }
                }
                this.information(LANG.file_log_delete_success);
            }
            catch (Exception exception)
            {
                this.warning(LANG.file_log_delete_pending_fail_1p, new string[] { exception.Message });
                throw exception;
            }
        }

        /// <summary>
        /// With bExceptionIfNotExist the delete is attempted even for a missing file, so the
        /// failure surfaces as an exception. Clearing the attributes first lets read-only files be
        /// removed.
        /// </summary>
        public void deleteOld(bool bExceptionIfNotExist)
        {
            this.trivial(LANG.file_log_delete_attempt);
            try
            {
                FileInfo info = new FileInfo(this.getOldPath());
                if (info.Exists || bExceptionIfNotExist)
                {
                    info.Attributes = FileAttributes.Normal;
                    info.Delete();
                    this.information(LANG.file_log_delete_success);
                }
                else
                {
                    this.trivial(LANG.file_log_delete_not_exist);
                }
            }
            catch (Exception exception)
            {
                this.warning(LANG.file_log_delete_old_fail_1p, new string[] { exception.Message });
                throw exception;
            }
        }

        /// <summary>
        /// Deletes the file at the current path; failures are logged as warnings and rethrown.
        /// </summary>
        public virtual void delete()
        {
            this.trivial(LANG.file_log_delete_attempt);
            try
            {
                File.Delete(this.getPath());
                this.information(LANG.file_log_delete_success);
            }
            catch (Exception exception)
            {
                this.warning(LANG.file_log_delete_fail_1p, new string[] { exception.Message });
                throw exception;
            }
        }

        /// <summary>
        /// Returns the path actually written, which can differ from sNewPath when a name clash
        /// forces a rename.
        /// </summary>
        public string copyTo(string sNewPath, bool bOverwrite, bool bUseOrigFileIfFound = false)
        {
            this.trivial(LANG.file_log_copy_attempt_1p, new string[] { sNewPath });
            FAStackLogger.testStack();
            try
            {
                this.createNewPath(sNewPath);
                // Without overwrite, an existing target is renamed with a numeric suffix. For
                // "out\a.txt", one match gives num 1 and the first candidate "out\a_1.txt"; if
                // that exists too, "a_2.txt" is tried, and so on. With more than one match, num
                // restarts at one plus the count of files matching "a.txt_*".
                if (!bOverwrite)
                {
                    int num = 0;
                    if (File.Exists(sNewPath))
                    {
                        DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(sNewPath));
                        string searchPattern = Path.GetFileName(sNewPath);
                        num = info.GetFiles(searchPattern).Length;
                        if (num > 1)
                        {
                            num = info.GetFiles(Path.GetFileName(sNewPath) + "_*").Length + 1;
                        }
                        string str2 = sNewPath;
                        do
                        {
                            sNewPath = string.Format(Path.GetDirectoryName(sNewPath) + @"\" + Path.GetFileNameWithoutExtension(str2) + "_" + num.ToString() + Path.GetExtension(sNewPath), new object[0]);
                            num++;
                        }
                        while (File.Exists(sNewPath));
                        this.trivial(LANG.file_log_copy_exists_rename_1p, new string[] { Path.GetFileName(sNewPath) });
                    }
                }
                else
                {
                    // When overwriting, the target's attributes are cleared so a read-only
                    // destination does not block File.Copy.
                    FileInfo info2 = new FileInfo(sNewPath);
                    if (info2.Exists)
                    {
                        info2.Attributes = FileAttributes.Normal;
                    }
                }
                string path = this.getPath();
                // When asked, the copy source becomes the folder output path variable if it is
                // non-empty; otherwise it is the current path.
                if (bUseOrigFileIfFound)
                {
                    FAVariable variableSafe = this.getVariableSafe(LANG.func_var_file_folder_output_path, FAVariableType.STRING);
                    if ((variableSafe != null) && (variableSafe.getValue() != ""))
                    {
                        path = variableSafe.getValue();
                    }
                }
                File.Copy(path, sNewPath, bOverwrite);
                this.information(LANG.file_log_copy_success_1p, new string[] { sNewPath });
            }
            catch
            {
                this.warning(LANG.file_log_copy_fail_1p, new string[] { sNewPath });
                throw;
            }
            return sNewPath;
        }

        /// <summary>
        /// Implemented as copy then delete. After the copy, the old path is recorded and the
        /// current path switched to the new copy before the source is removed. If the delete fails,
        /// FAError_CopiedButNotDeleted is thrown while the instance already points at the new
        /// location. Copy failures propagate unchanged, since copyTo logs them itself.
        /// </summary>
        public void moveTo(string sNewPath, bool bOverwrite)
        {
            this.trivial(LANG.file_log_move_attempt_1p, new string[] { sNewPath });
            FAStackLogger.testStack();
            try
            {
                sNewPath = this.copyTo(sNewPath, bOverwrite, false);
                this.setOldPath(this.getPath());
                this.setPath(sNewPath);
                try
                {
                    // Passing true makes a missing source count as a failure, not a silent skip.
                    this.deleteOld(true);
                    this.information(LANG.file_log_move_success_1p, new string[] { sNewPath });
                }
                catch
                {
                    throw new FAError_CopiedButNotDeleted();
                }
            }
            catch (FAError_CopiedButNotDeleted)
            {
                this.warning(LANG.file_log_move_fail_1p, new string[] { sNewPath });
                throw;
            }
            catch
            {
                throw;
            }
        }

        public override string ToString()
        {
            return this.getPath();
        }

        public static implicit operator string(FAFileType f)
        {
            return f.getPath();
        }

        public bool Equals(FAFileType obj)
        {
            return this.getPath().Equals(obj.getPath());
        }

        public override bool Equals(object obj)
        {
            return this.Equals((FAFileType)obj);
        }

        /// <summary>
        /// Hashes the cached path field, which is only filled after setPath or a getPath call.
        /// </summary>
        public override int GetHashCode()
        {
            return this.sCurrentPath.GetHashCode();
        }

        public override void clearVariables()
        {
            this.trivial(LANG.file_log_var_clear);
            base.clearVariables();
        }

        public override bool hasVariable(string sVarName)
        {
            bool flag = base.hasVariable(sVarName);
            this.trivial(flag ? LANG.file_log_var_check_true_1p : LANG.file_log_var_check_false_1p, new string[] { sVarName });
            return flag;
        }

        public override int getVariableCount()
        {
            int variableCount = base.getVariableCount();
            this.trivial(LANG.file_log_var_count_1p, new string[] { variableCount.ToString() });
            return variableCount;
        }

        /// <summary>
        /// Logs the attempt before and the addition after the base call, so a failing add leaves
        /// only the attempt entry in the log.
        /// </summary>
        public override void addVariable<T>(string sName, T sVal, FAVariableType vType)
        {
            this.trivial(LANG.file_log_var_add_attempt_2p, new string[] { sName, sVal.ToString() });
            base.addVariable<T>(sName, sVal, vType);
            this.information(LANG.file_log_var_add_2p, new string[] { sName, sVal.ToString() });
        }

        public override void deleteVariable(string sName)
        {
            this.trivial(LANG.file_log_var_del_attempt_1p, new string[] { sName });
            base.deleteVariable(sName);
            this.information(LANG.file_log_var_del_1p, new string[] { sName });
        }
    }
}
