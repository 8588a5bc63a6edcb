/*
 * Defines four kinds of file records built on the program's file base types: a batch that tracks
 * child files, a file made only of variables that can be written out, a record for a file that
 * failed, and an ordinary file. The batch stores each child's ID, display name, size and page
 * count as variables whose names end in "_" plus a slot index. A file count variable sets the next
 * slot and bounds every reader loop. addFile tags the child with batch membership, ID and name
 * before recording it, and refreshBatchWithFiles resets the counters and rebuilds the slots.
 * setEndBatchVariables has to run before getFormattedDataString, or the end time and elapsed time
 * are not filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MireTra.Agnostic;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.Variables;
using MireTra.Native.Utility;
using System.IO;

namespace MireTra.Native.Files {
	/// <summary>
	/// A batch that keeps one group of indexed variables per child file, plus totals and timing for
	/// the whole batch.
	/// </summary>
	public class FABatchFile : FAMetaFile {
		public FABatchFile(string sName, string sLogBase) : base(sName, sLogBase, Languages.getText(LANG.func_noun_batch)) {
			initFile(sName, Languages.getTextLower(LANG.func_noun_batch));
		}
		public FABatchFile(string sName) : base(sName, Languages.getText(LANG.func_noun_batch)) {
			initFile(sName, Languages.getTextLower(LANG.func_noun_batch));
		}
		/// <summary>
		/// This constructor skips initFile, so none of the batch variables below are seeded here.
		/// </summary>
		public FABatchFile(XElement e) : base(e, "") {

		}

		/// <summary>
		/// Counts the adds since the last refresh and is written to the total-file-count variable.
		/// It is reset together with the file count in refreshBatchWithFiles.
		/// </summary>
		int iQuickCount = 0;


		/// <summary>
		/// Sets both the path and the friendly name to sName, then seeds the batch variables. The
		/// total starts at "0". Creation date and time share one DateTime.Now value, and
		/// setEndBatchVariables later measures elapsed time from it.
		/// </summary>
		protected override void initFile(string sName, string sType) {
			trivial(LANG.file_log_created_1p, Path.GetFileName(sName));
			setPath(sName);
			setName(sName);
			addVariable(LANG.func_var_string_batch_name, sName, FAVariableType.STRING);
			addVariable(LANG.func_var_bool_batch_file, true, FAVariableType.BOOL);
			addVariable(LANG.func_var_file_extension, Path.GetExtension(getPath()), FAVariableType.STRING);
			addVariable(LANG.func_var_file_name_without_extension, Path.GetFileNameWithoutExtension(getPath()), FAVariableType.STRING);
			addVariable(LANG.func_var_file_page_count, FAFileFunctions.getPageCount(this), FAVariableType.INT);
			setVariable(LANG.func_var_batch_order_total_file_count, "0", FAVariableType.INT);
			setVariable(new FAVariable(LANG.func_var_file_part_of_batch, true));
			// An exception in this block is logged with its message and stack, not rethrown, and
			// initFile carries on to the final log line.
			try {
				DateTime now = DateTime.Now;
				addVariable(LANG.func_var_file_creation_date, now, FAVariableType.DATE);
				addVariable(LANG.func_var_file_creation_time, now, FAVariableType.TIME);
				addVariable(LANG.func_var_file_read_only, false.ToString(), FAVariableType.BOOL);
			} catch (Exception ex) {
				error(LANG.file_log_error_access_exception_2p, ex.Message, ex.StackTrace);
			}

			trivial(LANG.file_log_entered_1p, getPath());
		}

		/// <summary>
		/// Adds child file to batch
		/// </summary>
		/// <param name="fs"></param>
		/// <returns></returns>
		public FAFileType addFile(FAFileType fs) {
			// The child is tagged before it is recorded, so it carries the batch ID from getID and
			// the friendly name from getName.
			fs.setVariable(new FAVariable(LANG.func_var_file_part_of_batch, true));

			fs.setVariable(new FAVariable(LANG.func_var_string_batch_id, getID()));
			fs.setVariable(new FAVariable(LANG.func_var_string_batch_name, getName()));
			addFileToBatch(fs);

			return fs;
		}

		string sFriendlyName = "";

		public string getName() {
			return sFriendlyName;
		}

		public void setName(string n) {
			sFriendlyName = n;
		}

		/// <summary>
		/// Registers children files to batch
		/// </summary>
		/// <param name="fs"></param>
		/// <returns></returns>
		public FAFileType[] addFile(FAFileType[] fs) {
			// A null array is returned as null. Each element is replaced by what addFile returns,
			// which is the same object after tagging.
			if(fs != null) {
				for(int i = 0; i < fs.Length; i++) {
					fs[i] = addFile(fs[i]);
				}
			}
			return fs;
		}

		protected void addFilesToBatch(FAFileType[] files) {
			foreach(FAFileType f in files) {
				addFileToBatch(f);
			}
		}

		protected void addFileToBatch(FAFileType f) {
			// The slot index is the file count before it is incremented. For example, with a count
			// of 2 the keys end in "_2" and the count then becomes 3, so slots run from 0 to
			// count-1, matching the readers.
			setVariable(new FAVariable(LANG.func_var_string_file_id + "_" + getFileCount(), f.getID()));
			string sName = "";
			// The cast assumes isBadFile is true only for FABadFile instances. A bad file with a
			// corresponding file shows its current name plus the uppercase bad noun; otherwise it
			// shows its bad-name text file.
			if(f.isBadFile()) {
				if(((FABadFile)f).getWithCorresponsingFile()) {
					sName = "(*) " + f.getCurrentFileName() + " " + Languages.getTextUpper(LANG.func_noun_bad);
				} else {
					sName = "(*) " + ((FABadFile)f).tryToGetCurrentFileName();
				}
			}
			// Only files that are not bad reach this fallback, since both bad-file branches give a
			// name that starts with "(*) ".
			if(sName == "")
				sName = f.getCurrentFileName();
			setVariable(new FAVariable(LANG.func_var_string_file_name + "_" + getFileCount(), sName));
			// Size and page count are read as strings through getVariableSafe and copied as they
			// stand.
			setVariable(new FAVariable(LANG.func_var_string_file_size + "_" + getFileCount(), f.getVariableSafe(LANG.func_var_file_file_size_bytes, FAVariableType.STRING).getValue()));
			setVariable(new FAVariable(LANG.func_var_string_file_page_count + "_" + getFileCount(), f.getVariableSafe(LANG.func_var_file_page_count, FAVariableType.STRING).getValue()));
			// The pre-increment stores the count after this add, so the third add stores 3.
			setVariable(new FAVariable(LANG.func_var_batch_order_total_file_count, ++iQuickCount));
			incrementFileCount();
		}

		public int getTotalFileCountInBatch() {
			return getVariableSafe(LANG.func_var_batch_order_total_file_count, FAVariableType.INT).getValueAsInt();
		}

		/// <summary>
		/// Both counters return to zero before the rebuild. Slot variables above the new count are
		/// left as they are here, but they fall outside the range the readers loop over.
		/// </summary>
		public void refreshBatchWithFiles(FAFileType[] files) {
			iQuickCount = 0;
			setFileCount(0);
			addFilesToBatch(files);
		}

		/// <summary>
		/// Joins the stored creation date with the creation time to get the start. Elapsed seconds
		/// are cut to an int: from 10:00:00 to 10:01:30.7 gives 90.
		/// </summary>
		public void setEndBatchVariables() {
			DateTime dtStart = getVariableByName(LANG.func_var_file_creation_date).getValueAsDate();
			dtStart = getVariableByName(LANG.func_var_file_creation_time).getValueAsTime(dtStart);

			DateTime dtEnd = DateTime.Now;

			TimeSpan ts = new System.TimeSpan(dtEnd.Ticks - dtStart.Ticks);

			setVariable(new FAVariable(LANG.func_var_batch_end_date, dtEnd, FAVariableType.DATE));
			setVariable(new FAVariable(LANG.func_var_batch_end_time, dtEnd, FAVariableType.TIME));
			setVariable(new FAVariable(LANG.func_var_batch_time_to_complete, (int)ts.TotalSeconds));
		}

		/// <summary>
		/// Capacity comes from the file count, and any missing slot variable comes back as an empty
		/// string.
		/// </summary>
		public List<Tuple<string, string, string, string>> getAllBatchDataAsTupleList() {
			List<Tuple<string, string, string, string>> lsData = new List<Tuple<string, string, string, string>>(getFileCount());

			for(int i = 0; i < getFileCount(); i++) {
				lsData.Add(new Tuple<string, string, string, string>(getFileIDByIndex(i), getFileNameByIndex(i), getFileSizeByIndex(i), getFileLengthByIndex(i)));
			}

			return lsData;
		}

		/// <summary>
		/// Lines end in CRLF. A header row is followed by one row per file, with the variable
		/// separator replaced by spaces. Elapsed time is split into parts: 3725 seconds prints 0
		/// days, 1 hours, 2 minutes, 5 seconds.
		/// </summary>
		public override string getFormattedDataString() {
			string sn = "\r\n";
			string sData = Languages.getTextUpper(LANG.func_noun_id) + ": " + getID() + sn;
			sData += Languages.getTextUpper(LANG.func_noun_name) + ": " + getName() + sn;
			sData += Languages.getTextUpper(LANG.func_noun_total) + ": " + getTotalFileCountInBatch() + sn;
			DateTime dtStart = getVariableSafe(LANG.func_var_file_creation_date, FAVariableType.DATE).getValueAsDate(getVariableSafe(LANG.func_var_file_creation_time, FAVariableType.TIME).getValueAsTime());
			DateTime dtEnd = getVariableSafe(LANG.func_var_batch_end_date, FAVariableType.DATE).getValueAsDate(getVariableSafe(LANG.func_var_batch_end_time, FAVariableType.TIME).getValueAsTime());
			TimeSpan ts = TimeSpan.FromSeconds(getVariableSafe(LANG.func_var_batch_time_to_complete, FAVariableType.INT).getValueAsInt());

			sData += Languages.getTextUpper(LANG.func_noun_started) + ": " + dtStart.ToShortDateString() + " " + dtStart.ToLongTimeString() + sn;
			sData += Languages.getTextUpper(LANG.func_noun_ended) + ": " + dtEnd.ToShortDateString() + " " + dtEnd.ToLongTimeString() + sn;
			sData += Languages.getTextUpper(LANG.func_noun_elapsed) + ": " + ts.Days + " " + Languages.getText(LANG.func_noun_days) + ", " + ts.Hours + " " + Languages.getText(LANG.func_noun_hours) + ", " + ts.Minutes + " " + Languages.getText(LANG.func_noun_minutes) + ", " + ts.Seconds + " " + Languages.getText(LANG.func_noun_seconds) + sn;

			sData += sn + Languages.getTextUpper(LANG.func_noun_id) + " " + Languages.getTextUpper(LANG.func_noun_name) + " " + Languages.getTextUpper(LANG.func_noun_size) + " " + Languages.getTextUpper(LANG.func_noun_pages) + sn;
			foreach(String s in getAllBatchDataAsStringArray())
				sData += s.Replace(getVariableCharacter(), " ") + sn;
			return sData;
		}

		/// <summary>
		/// Fields are joined by getVariableCharacter in the order ID, name, size, page count.
		/// </summary>
		public string[] getAllBatchDataAsStringArray() {
			List<string> a = new List<string>(getFileCount());
			string ss = getVariableCharacter();
			for(int i = 0; i < getFileCount(); i++) {
				a.Add(getFileIDByIndex(i) + ss + getFileNameByIndex(i) + ss + getFileSizeByIndex(i) + ss + getFileLengthByIndex(i));
			}
			return a.ToArray();
		}

		public string[] getAllBatchFileNames() {
			List<string> a = new List<string>(getFileCount());
			for(int i = 0; i < getFileCount(); i++) {
				// Appending "" gives the variable's ToString text, or an empty string when the
				// lookup returns null.
				a.Add(getVariableByName(LANG.func_var_string_file_name + "_" + i) + "");
			}
			return a.ToArray();
		}

		public string getFileIDByIndex(int i) {
			// The hasVariable check makes a missing slot return "" rather than fail.
			if(hasVariable(LANG.func_var_string_file_id + "_" + i))
				return getVariableByName(LANG.func_var_string_file_id + "_" + i).getValue();
			return "";
		}

		public string getFileNameByIndex(int i) {
			if(hasVariable(LANG.func_var_string_file_name + "_" + i))
				return getVariableByName(LANG.func_var_string_file_name + "_" + i).getValue();
			return "";
		}

		public string getFileSizeByIndex(int i) {
			if(hasVariable(LANG.func_var_string_file_size + "_" + i))
				return getVariableByName(LANG.func_var_string_file_size + "_" + i).getValue();
			return "";
		}

		public string getFileLengthByIndex(int i) {
			if(hasVariable(LANG.func_var_string_file_page_count + "_" + i))
				return getVariableByName(LANG.func_var_string_file_page_count + "_" + i).getValue();
			return "";
		}

		public void incrementFileCount() {
			setFileCount(getFileCount() + 1);
		}

		public void setFileCount(int i) {
			setVariable(new FAVariable(LANG.func_var_int_file_count, i));
		}

		/// <summary>
		/// With no count variable yet, the count is 0, so a new batch starts filling at slot 0.
		/// </summary>
		public int getFileCount() {
			FAVariable getvar = getVariableByName(LANG.func_var_int_file_count);
			if(getvar == null)
				return 0;
			return getvar.getValueAsInt();
		}

	}


	/// <summary>
	/// A record made only of variables, flagged as a variable file, that can be exported to a path.
	/// </summary>
	public class FAVariableFile : FAMetaFile {

		public FAVariableFile(string sPath, XElement e) : base(e, Languages.getText(LANG.func_noun_variable)) {
			setPath(sPath);
			initVariableFile();
		}

		public FAVariableFile(string sPath, params FAVariable[] vars) : base(new XElement(Languages.getText(LANG.func_noun_variables)), Languages.getText(LANG.func_noun_variable)) {
			setPath(sPath);

			// The given variables are set first, and initVariableFile runs after them.
			foreach(FAVariable v in vars) {
				setVariable(v);
			}
			initVariableFile();
		}

		protected void initVariableFile() {
			setVariable(new FAVariable(LANG.func_var_bool_variable_file, true));
		}

		/// <summary>
		/// This should only be used during the FlowAssist OUTPUT stage, not internally in functional pipelines
		/// </summary>
		/// <param name="sPath"></param>
		/// <param name="bOverwrite"></param>
		public void save(string sPath, bool bOverwrite = true) {
			// The bOverwrite flag is passed straight through to exportVariableFile.
			exportVariableFile(sPath, bOverwrite);
		}

		public void save(bool bOverwrite = true) {
			save(getPath(), bOverwrite);
		}

		public override void delete() {
			// Removes the file at the stored path. File.Delete does nothing when the file does not
			// exist.
			File.Delete(getPath());
		}

	}

	/// <summary>
	/// A record for a file that failed, holding the failure reason, the stack text and whether a
	/// matching file exists.
	/// </summary>
	public class FABadFile : FAMetaFile {

		public FABadFile(string id, string sPath, string sLogBase) : base(id, sPath, sLogBase, Languages.getText(LANG.func_noun_bad)) {
			initBadFile();
		}

		public FABadFile(string sPath, string sLogBase) : base(sPath, sLogBase, Languages.getText(LANG.func_noun_bad)) {
			initBadFile();
		}

		public FABadFile(string sPath) : base(sPath, Languages.getText(LANG.func_noun_bad)) {
			initBadFile();
		}

		public FABadFile(string sPath, XElement e) : base(e, "") {
			setPath(sPath);
			// For a ".spv" path the extension is stripped: "C:\out\scan.pdf.spv" sets the file
			// name "C:\out\scan.pdf".
			if(Path.GetExtension(sPath) == ".spv") {
				setFileName(Path.GetDirectoryName(sPath) + "\\" + Path.GetFileNameWithoutExtension(sPath));
			}

			initBadFile();
		}

		/// <summary>
		/// Copies the original's variables when f is not null. Its log lines are appended, and any
		/// error is logged as a warning. The finally block then disables and cleans up the original
		/// even if the log copy failed, catching its own errors too.
		/// </summary>
		public FABadFile(FAFileType f, string sException, string sStack, bool bWithFile = false) : base(f != null ? f.exportVariables() : null, "") {
			setFailureReason(sException);
			setFailureReasonDev(sStack);
			setWithCorrespondingFile(bWithFile);
			initBadFile();

			trivial(LANG.file_log_original_log_dump);
			try {
				appendLogLines(f.getLogLines());
			} catch(Exception e) {
				warning(LANG.file_log_original_log_dump_error_1p, e.Message);
				development(LANG.dev_log_stack_1p, e.StackTrace);
			} finally {
				try {
					f.disableAndCleanUp();
				} catch(Exception e) {
					warning(LANG.file_log_original_log_dump_error_1p, e.Message);
					development(LANG.dev_log_stack_1p, e.StackTrace);
				}
				trivial(LANG.file_log_original_log_dump_end);
			}
		}

		public FABadFile(XElement e) : base(e, "") {
			initBadFile();
		}

		public FABadFile(XElement e, string sException, string sStack, bool bWithFile = false) : base(e, "") {
			setFailureReason(sException);
			setFailureReasonDev(sStack);
			setWithCorrespondingFile(bWithFile);
			initBadFile();
		}

		public void setWithCorrespondingFile(bool b) {
			setVariable(new FAVariable(LANG.func_var_bool_bad_file_corresponding, b));
		}

		/// <summary>
		/// Reads the corresponding-file flag through getVariableSafe as a bool.
		/// </summary>
		public bool getWithCorresponsingFile() {
			return getVariableSafe(LANG.func_var_bool_bad_file_corresponding, FAVariableType.BOOL).getValueAsBool();
		}

		protected void initBadFile() {
			setVariable(LANG.func_var_bool_bad_file, true, FAVariableType.BOOL);
		}

		public void setFailureReason(string s) {
			setVariable(new FAVariable(LANG.func_var_bad_failure_reason, s));
		}

		public string getFailureReason() {
			return getVariableSafe(LANG.func_var_bad_failure_reason, FAVariableType.STRING).getValue();
		}

		public void setFailureReasonDev(string s) {
			setVariable(new FAVariable(LANG.func_var_bad_failure_reason_dev, s));
		}

		public string getFailureReasonDev() {
			return getVariableSafe(LANG.func_var_bad_failure_reason_dev, FAVariableType.STRING).getValue();
		}

		/// <summary>
		/// A one-character name or "." is replaced by the ID. The result is the name, "_", the
		/// lowercase bad noun and ".txt".
		/// </summary>
		public override string tryToGetOriginalFileName() {
			string s = getOriginalFileName();
			if(s.Length == 1 || s == ".")
				s = getID();
			return s + "_" + Languages.getTextLower(LANG.func_noun_bad) + ".txt";
		}

		public string tryToGetCurrentFileName() {
			return tryToGetBadName() + ".txt";
		}

		public string tryToGetBadName() {
			// An empty current name falls back to the ID before the bad suffix is added.
			string s = getCurrentFileName();
			if(s == "")
				s = getID();
			return s + "_" + Languages.getTextLower(LANG.func_noun_bad);
		}

		/// <summary>
		/// Lists the ID, original name, failure reason and stack text, one per CRLF-ended line,
		/// under a bad-file heading.
		/// </summary>
		public override string getFormattedDataString() {
			string sn = "\r\n";
			string s = Languages.getTextUpper(LANG.func_noun_bad) + " " + Languages.getTextUpper(LANG.func_noun_file) + sn;
			s += Languages.getTextUpper(LANG.func_noun_id) + ": " + getID() + sn;
			s += Languages.getTextUpper(LANG.func_noun_name) + ": " + getOriginalFileName() + sn;
			s += Languages.getTextUpper(LANG.func_noun_error) + ": " + getFailureReason() + sn;
			s += Languages.getTextUpper(LANG.func_noun_stack) + ": " + getFailureReasonDev() + sn;
			return s;
		}

		public override string ToString() {
			// A null or empty path falls back to the derived original bad file name.
			string s = getPath();
			if(s == null || s == "")
				s = tryToGetOriginalFileName();
			return s;
		}
	}

	public class FAFile : FAFileType {
		/// <summary>
		/// The log base gets a trailing backslash when it lacks one, so "C:\logs" becomes
		/// "C:\logs\". The page count is then worked out at once.
		/// </summary>
		public FAFile(string id, string sPath, string sLogBase, bool bEnableFileLogging = true) : base(id, sPath, sLogBase.EndsWith("\\") ? sLogBase : sLogBase + "\\", Languages.getText(LANG.func_noun_file), bEnableFileLogging) {
			calculatePageCount();
		}

		public FAFile(string sPath, string sLogBase, bool bEnableFileLogging = true) : base(sPath, sLogBase.EndsWith("\\") ? sLogBase : sLogBase + "\\", Languages.getText(LANG.func_noun_file), bEnableFileLogging) {
			calculatePageCount();
		}

		/// <summary>
		/// The path-only constructor fills example variables and does not work out a page count.
		/// </summary>
		public FAFile(string sPath) : base(sPath, Languages.getText(LANG.func_noun_file)) {
			fillExampleVars();
		}

		public FAFile(XElement e, string sType) : base(e, "") {

		}

		/// <summary>
		/// Overridden to report this as a normal file.
		/// </summary>
		public override bool isNormalFile() {
			return true;
		}
	}
}
