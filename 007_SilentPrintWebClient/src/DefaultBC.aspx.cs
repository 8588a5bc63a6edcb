/*
 * Manages batch print jobs on the page, keeping the current job's files as a comma-separated list
 * in hidBatchFileList that every handler reads or rewrites. tmrBatchJob_Tick polls a per-request
 * results file for "BatchSelect" and "BatchOrder" replies and writes requests to a dialogue file
 * named after the session's computer name. When an ordering is chosen, the timer keeps polling
 * until the "BatchOrder" reply arrives. Saved jobs are text files under ~/Job_Files holding the
 * list plus ",task=<name>". Most handlers end in UpdateBatchJobTable, which rebuilds the table
 * rows and button visibility from the hidden fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Web.Security;
using System.Web;
using System.Data.SqlClient;
using System.Web.SessionState;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        #region Batch Job Methods/Events
        /// <summary>
        /// Rows added in code to a Table control are not kept in view state, so each postback
        /// handler calls this to rebuild BatchJobTable from hidBatchFileList and set the panel and
        /// button visibility. Work happens only when a list exists or a new job is being built.
        /// </summary>
        private void UpdateBatchJobTable()
        {
            if (hidBatchFileList.Value.Length > 0 || hidNewBatchJob.Value == "true")
            {
                string[] sBatchFiles = null;
                if (!String.IsNullOrEmpty(hidBatchFileList.Value))
                {
                    // One Replace pass removes doubled commas, e.g. ",a.pdf,,b.pdf," becomes
                    // ",a.pdf,b.pdf,". The two trims below then give "a.pdf,b.pdf". Runs of three
                    // commas leave an empty entry after one pass, and the loop below skips it.
                    hidBatchFileList.Value = hidBatchFileList.Value.Replace(",,", ",");

                    if (hidBatchFileList.Value.Substring(hidBatchFileList.Value.Length - 1, 1) == ",")
                        hidBatchFileList.Value = hidBatchFileList.Value.Substring(0, hidBatchFileList.Value.Length - 1);
                    if (hidBatchFileList.Value.Substring(0, 1) == ",")
                        hidBatchFileList.Value = hidBatchFileList.Value.Substring(1, hidBatchFileList.Value.Length - 1);

                    // TrimEnd with an empty array trims trailing white space before the split.
                    sBatchFiles = hidBatchFileList.Value.TrimEnd(new char[0]).Split(',');

                    for (int i = 0; i < sBatchFiles.Length; i++)
                    {
                        if (sBatchFiles[i].Length > 0)
                        {
                            // Row number is i + 1 and the cell widths are 20, 520, 21, 21 and 21.
                            // The first row gets no up arrow and the last no down arrow. A single
                            // file gets neither, so only the remove button acts. The hov, moveup,
                            // movedown and deleteBF classes are the hooks for client-side
                            // handling.
                            AddRowToTable5Cells(BatchJobTable, (i + 1).ToString(), 20, sBatchFiles[i], 520,
                                (sBatchFiles.Length > 1) ? ((i == 0) ? "<img src='/Images/blank.png' alt=''/>" : "<img src='Images/btnUp.png' class='hov moveup' alt='Move Up'/>") : "<img src='/Images/blank.png' alt=''/>", 21,
                                (sBatchFiles.Length > 1) ? ((i == sBatchFiles.Length - 1) ? "<img src='Images/blank.png' alt=''/>" : "<img src='Images/btnDown.png' class='hov movedown' alt='Move Down'/>") : "<img src='Images/blank.png' alt=''/>", 21,
                                "<img src='Images/btnDeleteBatchJobFile.png' class='hov deleteBF' alt='Remove'/>", 21, null);
                        }
                    }
                }

                // Shown even when the list is empty, so a new job with no files still shows its
                // details panel.
                pnlBatchJobDetails.Visible = true;

                // sBatchFiles stays null when only hidNewBatchJob is "true". Split never returns
                // an empty array, so a non-null array always has at least one entry here.
                if ((sBatchFiles != null) && (sBatchFiles.Length > 0))
                {
                    pnlOrderBatchFiles.Visible = true;
                    BatchPrinterTable.Visible = true;
                    btnSaveBatchJob.Visible = true;
                    btnProcessBatchJob.Visible = true;

                    // Deleting is offered only for a saved job. The spacer cell fills the gap when
                    // the delete button is hidden.
                    if (ddSavedBatchJobs.Text != "None")
                    {
                        btnDeleteBatchJob.Visible = true;
                        tdSpacer.Visible = false;
                    }
                    else
                    {
                        btnDeleteBatchJob.Visible = false;
                        tdSpacer.Visible = true;
                    }
                }
                else
                {
                    pnlOrderBatchFiles.Visible = false;
                    BatchPrinterTable.Visible = false;
                    btnSaveBatchJob.Visible = false;
                    btnProcessBatchJob.Visible = false;
                    btnDeleteBatchJob.Visible = false;
                    tdSpacer.Visible = false;
                }
            }
            else
            {
                // No files and no new job, so the task choice returns to the prompt entry and all
                // job controls are hidden.
                ddBatchTaskList.Text = "Please select Task";
                pnlOrderBatchFiles.Visible = false;
                BatchPrinterTable.Visible = false;
                btnSaveBatchJob.Visible = false;
                btnProcessBatchJob.Visible = false;
                btnDeleteBatchJob.Visible = false;
                tdSpacer.Visible = false;
            }
            contentPanel.Update();
        }
        /// <summary>
        /// Each tick reads only the first line of Results_&lt;hidResultsFileID&gt;.txt. A
        /// "BatchSelect" reply appends files, and unless ordering is "0" the tick writes a
        /// BatchOrder request and keeps the timer running. A "BatchOrder" reply replaces the list
        /// and stops polling. After a read, the file is overwritten with an empty line so the same
        /// reply is not handled twice. Empty reads leave the timer state unchanged.
        /// </summary>
        protected void tmrBatchJob_Tick(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            string strLine = "";
            bool bGotResults = false;
            bool bContinueBatchJob = false;
            try
            {
                //QUERY AND READ THE RESULTS FILE
                string strResultsPath = GetPathInFolder(Server.MapPath("~/Results/"), "Results_" + hidResultsFileID.Value + ".txt");

                using (StreamReader sr = new StreamReader(strResultsPath))
                {
                    strLine = sr.ReadLine();
                    if ((strLine != null) && (strLine.Length > 0))
                    {
                        SilentPrintTracer.Tracer.Trace("Read from " + strResultsPath + " = " + strLine);
                        bGotResults = true;

                        // Element 0 is the reply kind and the rest are file names, e.g.
                        // "BatchSelect,a.pdf,b.pdf".
                        string[] aResults = strLine.Split(',');

                        if (aResults[0] == "BatchSelect")
                        {
                            for (int i = 1; i < aResults.Length; i++)
                            {
                                // Appends to any files already listed. A comma is added only when
                                // the list is non-empty, so "" plus a.pdf, b.pdf gives
                                // "a.pdf,b.pdf".
                                hidBatchFileList.Value += (hidBatchFileList.Value.Length < 1 ? "" : ",") + aResults[i];
                            }

                            //Immediately store the list as it is when returned from the Batch Assistant
                            //so that we can use it as it should be used if the user saves the Batch Job File
                            ScriptManager.RegisterStartupScript(this, typeof(string), "update", "$('#hidBatchFileListOriginal').val('" + HttpUtility.JavaScriptStringEncode(hidBatchFileList.Value) + "');", true);

                            SilentPrintTracer.Tracer.Trace("hidBatchFileListOriginal value updated to " + hidBatchFileList.Value);

                            // "0" means no ordering is wanted. Any other value asks for the
                            // selected files to be reordered before the table is filled.
                            if (ddBatchOrderBy.SelectedValue != "0")
                            {
                                StreamWriter sw = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt"));
                                try
                                {
                                    sw.Write("BatchOrder," + hidResultsFileID.Value + "," + ddBatchOrderBy.SelectedValue + "," + hidBatchFileList.Value);
                                    SilentPrintTracer.Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt = BatchOrder," + ddBatchOrderBy.SelectedValue + "," + hidResultsFileID.Value));
                                }
                                finally
                                {
                                    if (sw != null)
                                        ((IDisposable)sw).Dispose();
                                }
                                // Keeps the timer enabled so a later tick picks up the BatchOrder
                                // reply. Until then the finally block does not fill the table.
                                bContinueBatchJob = true;
                            }
                        }

                        if (aResults[0] == "BatchOrder")
                        {
                            // The ordered reply holds the full list, so it replaces the existing
                            // value rather than appending to it.
                            hidBatchFileList.Value = "";

                            for (int i = 1; i < aResults.Length; i++)
                            {
                                hidBatchFileList.Value += (hidBatchFileList.Value.Length < 1 ? "" : ",") + aResults[i];
                            }

                            bContinueBatchJob = false;
                        }
                    }
                }

                if (bGotResults)
                {
                    //EMPTY THE RESULTS FILE NOW THAT ITS CONTENTS HAVE BEEN READ
                    StreamWriter sw = new StreamWriter(strResultsPath, false);
                    try
                    {
                        // Overwrites the file with an empty line. The next tick then reads "" and
                        // sets bGotResults to false, which leaves the timer enabled while waiting.
                        sw.WriteLine("");
                        if ((strLine != null) && (strLine.Length > 0))
                        {
                            SilentPrintTracer.Tracer.Trace("Emptied the results file at " + strResultsPath);
                        }
                        // Set only after the overwrite opens the file. If the overwrite throws,
                        // the catch blocks disable the timer instead.
                        tmrBatchJob.Enabled = bContinueBatchJob;
                    }
                    finally
                    {
                        if (sw != null)
                            ((IDisposable)sw).Dispose();
                    }
                }
            }
            catch (IOException ex)
            {
                // Any I/O failure stops polling. A file locked by another process is only logged,
                // not treated as a page error.
                tmrBatchJob.Enabled = false;

                if (ex.Message.LastIndexOf("because it is being used by another process") == -1)
                {
                    ResetForError("tmrBatchJob_Tick", ex);
                }
                else
                {
                    SilentPrintTracer.Tracer.Error(ex);
                }
                return;
            }
            catch (Exception ex)
            {
                tmrBatchJob.Enabled = false;
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("tmrBatchJob_Tick", ex);
                return;
            }
            finally
            {
                // The finally block also runs after the returns in the catch blocks. The table is
                // refilled only when a reply was read and no further reply is awaited.
                if (!bContinueBatchJob)
                {
                    if (bGotResults)
                    {
                        //FILL THE TABLE WITH THE SELECTED BATCH FILES
                        UpdateBatchJobTable();
                    }
                }
                // When the task dropdown is hidden and holds exactly two items, the second is
                // selected automatically.
                if ((ddBatchTaskList.Items.Count == 2) && (!ddBatchTaskList.Visible))
                {
                    ddBatchTaskList.Text = ddBatchTaskList.Items[1].Text;
                }

                // Deleting the job after processing makes no sense without a saved job, so the
                // option is cleared and locked.
                if (ddSavedBatchJobs.Text == "None")
                {
                    chkDeleteJob.Checked = false;
                    chkDeleteJob.Enabled = false;
                }
            }
        }
        /// <summary>
        /// Overwrites &lt;strFileName&gt;.txt in ~/Job_Files with "&lt;list&gt;,task=&lt;task&gt;",
        /// the format ddSavedBatchJobs_SelectedIndexChanged parses. The read-only flag is cleared
        /// first so the overwrite can open the file. Failures surface as exceptions with " - when
        /// saving a batch job file" appended, so the method returns true whenever it returns.
        /// </summary>
        private bool SaveUpdatedBatchFile(string strFileName, string strTask, string strUpdateValue)
        {
            SilentPrintTracer.Tracer.Trace("File name=" + strFileName + ", Task=" + strTask + ", Update value=" + strUpdateValue);
            bool bSaved = false;
            try
            {
                string strPath = Server.MapPath("~/Job_Files");
                string strFilePath = GetPathInFolder(strPath, strFileName + ".txt");
                FileInfo objFileInfo = new FileInfo(strFilePath);
                // Only applies when the file already exists. For a new name, FileInfo reports
                // IsReadOnly as true, which would make this setter fail on the missing file.
                if (objFileInfo.IsReadOnly)
                    objFileInfo.IsReadOnly = false;

                try
                {
                    StreamWriter sw = new StreamWriter(strFilePath, false);
                    try
                    {
                        sw.Write(strUpdateValue + ",task=" + strTask);
                        SilentPrintTracer.Tracer.Trace("Written to " + strPath + @"\" + strFileName + ".txt = " + strUpdateValue + ",task=" + strTask);
                        bSaved = true;
                    }
                    finally
                    {
                        if (sw != null)
                            ((IDisposable)sw).Dispose();
                    }
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    // Wrapped as WriteToFileException so the outer catch adds the batch job
                    // context to the message.
                    throw new Exceptions.WriteToFileException(ex.Message, ex.InnerException);
                }
            }
            catch (Exceptions.WriteToFileException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.WriteToFileException(ex.Message + " - when saving a batch job file", ex.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message + " - when saving a batch job file", ex.InnerException);
            }
            SilentPrintTracer.Tracer.Trace("Returned=" + ((bSaved) ? "true" : "false"));
            return bSaved;
        }
        private string sanitize(string orig)
        {
            // Removes every '<' and '>' from the input, e.g. "<a>" becomes "a".
            return orig.Replace("<", "").Replace(">", "");
        }
        /// <summary>
        /// Resolves a file name against a folder and rejects any result outside it. For folder
        /// C:\site\Job_Files and name "..\x.txt", the full path is C:\site\x.txt. That does not
        /// start with C:\site\Job_Files\, so an ArgumentException is thrown.
        /// </summary>
        private static string GetPathInFolder(string strFolder, string strFileName)
        {
            // The added trailing separator stops a sibling folder such as Job_Files2 from passing
            // the prefix test.
            string strBase = Path.GetFullPath(strFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string strFull = Path.GetFullPath(Path.Combine(strBase, strFileName));
            if (!strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The file name " + strFileName + " is not valid");
            return strFull;
        }
        /// <summary>
        /// Fills ddSavedBatchJobs with one entry per *.txt file in ~/Job_Files, with ".txt" removed
        /// from the name. When bAddSelect is true, "None" goes first. The dropdown is made visible
        /// only when at least one job file exists. A missing folder raises
        /// DirectoryNotFoundException to the caller.
        /// </summary>
        private void LoadBatchJobsDropDown(bool bAddSelect)
        {
            SilentPrintTracer.Tracer.Trace("bAddSelect=" + ((bAddSelect) ? "true" : "false"));
            try
            {
                // Clearing first stops repeated loads from duplicating entries.
                if (ddSavedBatchJobs.Items.Count > 0)
                    ddSavedBatchJobs.Items.Clear();

                string strPath = Server.MapPath("~/Job_Files");
                DirectoryInfo objDirInfo = new DirectoryInfo(strPath);
                if (objDirInfo.Exists)
                {
                    if (bAddSelect)
                        ddSavedBatchJobs.Items.Add("None");

                    FileInfo[] jobFiles = objDirInfo.GetFiles("*.txt");
                    if ((jobFiles != null) && (jobFiles.Length > 0))
                    {
                        foreach (FileInfo jobFile in jobFiles)
                        {
                            ddSavedBatchJobs.Items.Add(jobFile.Name.Replace(".txt", ""));
                        }
                        ddSavedBatchJobs.Visible = true;
                    }
                }
                else
                {
                    throw new DirectoryNotFoundException(objDirInfo.FullName + " could not be located", null);
                }
            }
            catch (DirectoryNotFoundException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new DirectoryNotFoundException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Starts from an empty list and reloads the saved job names with "None" first.
        /// UpdateBatchJobTable runs in the finally block, so the job controls are hidden after a
        /// failed load too.
        /// </summary>
        protected void btnLoadBatchJob_Click(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            hidBatchFileList.Value = "";
            try
            {
                LoadBatchJobsDropDown(true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnLoadBatchJob_Click", ex, "when loading available batch jobs");
                return;
            }
            finally
            {
                UpdateBatchJobTable();
            }
        }
        /// <summary>
        /// Loading a saved job resets both delete options. The job file's content is split into the
        /// file list and its trailing task, and both hidden list fields are set to the same value.
        /// </summary>
        protected void ddSavedBatchJobs_SelectedIndexChanged(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            chkDeleteFiles.Checked = false;
            chkDeleteJob.Checked = false;

            try
            {
                hidBatchFileList.Value = "";
                hidBatchFileListOriginal.Value = "";
                string strListItem = ddSavedBatchJobs.Text;

                // "None" clears the job and hides the details. The early return still runs
                // UpdateBatchJobTable first so the controls are hidden.
                if (strListItem == "None")
                {
                    hidBatchFileList.Value = "";
                    pnlBatchJobDetails.Visible = false;
                    txtNewBatchJobName.Text = "";
                    UpdateBatchJobTable();
                    chkDeleteJob.Enabled = false;
                    return;
                }

                string strPath = Server.MapPath("~/Job_Files");

                // GetPathInFolder keeps the chosen name from resolving outside ~/Job_Files.
                FileInfo objFileInfo = new FileInfo(GetPathInFolder(strPath, strListItem + ".txt"));
                if (!objFileInfo.Exists)
                {
                    throw new Exceptions.FileNotFoundException(objFileInfo.FullName + " could not be located", null);
                }

                string strValue = "";
                try
                {
                    using (StreamReader sr = new StreamReader(objFileInfo.FullName))
                    {
                        strValue = sr.ReadToEnd();
                        SilentPrintTracer.Tracer.Trace("Read from " + objFileInfo.FullName + " = " + strValue);
                    }
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exceptions.WriteToFileException(ex.Message, ex.InnerException);
                }

                string strTask = "";
                // For "a.pdf,b.pdf,task=Print", strTask becomes "Print" and strValue becomes
                // "a.pdf,b.pdf". LastIndexOf picks the final task marker.
                int iIndex = strValue.LastIndexOf("task=");
                if (iIndex != -1)
                {
                    strTask = strValue.Substring(iIndex + 5, strValue.Length - (iIndex + 5));
                    strValue = strValue.Replace(",task=" + strTask, "");

                    bool bFound = false;
                    foreach (ListItem objItem in ddBatchTaskList.Items)
                    {
                        // Matches on the item text exactly. With no match, the task reverts to the
                        // prompt entry below.
                        if (objItem.Text == strTask)
                        {
                            ddBatchTaskList.Text = strTask;
                            bFound = true;
                        }
                    }

                    if (!bFound)
                    {
                        ddBatchTaskList.Text = "Please select Task";
                    }

                }
                else
                {
                    ddBatchTaskList.Text = "Please select Task";
                }

                hidBatchFileList.Value = strValue;
                // Stores the loaded list as the baseline, matching how tmrBatchJob_Tick records
                // the list before any reordering.
                hidBatchFileListOriginal.Value = strValue;
                chkDeleteJob.Enabled = true;

                //LOAD THE NAME
                txtNewBatchJobName.Text = objFileInfo.Name.Replace(".txt", "");
                // Marks the job as an existing saved one rather than a new one.
                hidNewBatchJob.Value = "false";

                UpdateBatchJobTable();

            }
            catch (Exception ex)
            {
                hidBatchFileList.Value = "";
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddSavedBatchJobs_SelectedIndexChanged", ex, "when loading batch job information");
                return;
            }
        }
        /// <summary>
        /// Fills dd with the input names of a task. It fetches the task's configuration XML and
        /// reads the name child of each node under the root's task/inputs element. With bEmpty set,
        /// dd holds only "None". Finding no inputs reports an error and returns without throwing.
        /// </summary>
        private void LoadInputsAndGetPrintBatchSheetStatus(DropDownList dd, string strTaskName, bool bEmpty)
        {
            SilentPrintTracer.Tracer.Trace("Dropdown=" + dd.ID + ", Task name=" + strTaskName + ", bEmpty=" + ((bEmpty) ? "true" : "false"));

            try
            {
                if (dd.Items.Count > 0)
                    dd.Items.Clear();

                if (!bEmpty)
                {
                    XmlDocument configDoc = new XmlDocument();
                    configDoc.LoadXml(GetWebResponse("http_func_config_get/" + strTaskName, ddSavedBatchJobs, false, true));

                    XmlNode nodeRoot = configDoc.DocumentElement["task"]["inputs"];

                    XmlNode input;
                    foreach (XmlNode node in nodeRoot.ChildNodes)
                    {
                        // Each child of inputs must have a name element. A child without one
                        // leaves input null and throws on the next line.
                        input = node["name"];
                        dd.Items.Add(input.InnerText);
                           SilentPrintTracer.Tracer.Trace("Input located = " + input.InnerText);
                    }

                    if (dd.Items.Count < 1)
                    {
                        ResetForError("LoadInputs", "No inputs could be located for the task named: " + strTaskName);
                        return;
                    }
                }
                else
                {
                    dd.Items.Add("None");
                }
            }
            catch (Exceptions.WebResponseException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Deletes the selected saved job file after clearing its read-only flag, then resets the
        /// batch panel and shows a confirmation. The table is rebuilt first so it still shows if
        /// the method returns early.
        /// </summary>
        protected void btnDeleteBatchJob_Click(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";
                UpdateBatchJobTable();

                if (ddSavedBatchJobs.Text == "None")
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a batch job to delete');", true);
                    return;
                }

                string strListItem = ddSavedBatchJobs.Text;

                string strPath = Server.MapPath("~/Job_Files");

                FileInfo objFileInfo = new FileInfo(GetPathInFolder(strPath, strListItem + ".txt"));
                if (!objFileInfo.Exists)
                {
                    throw new Exceptions.FileNotFoundException(objFileInfo.FullName + " could not be located", null);
                }
                try
                {
                    if (objFileInfo.IsReadOnly)
                        objFileInfo.IsReadOnly = false;

                    objFileInfo.Delete();
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exceptions.DeleteFileException(ex.Message + " - when deleting a batch job named " + objFileInfo.Name, ex.InnerException);
                }

                ResetBatchJobPanel();
                SilentPrintTracer.Tracer.Trace("Batch job deleted successfully");
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Batch job deleted successfully');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnDeleteBatchJob_Click", ex, "when deleting a batch job");
            }
        }
        /// <summary>
        /// Sends a batch job to the system tray by writing
        /// "BatchProcess,&lt;job&gt;,&lt;task&gt;,&lt;delete files&gt;,&lt;delete
        /// job&gt;,&lt;list&gt;" to the dialogue file. For example, it writes
        /// "BatchProcess,Undefined Batch Job,Print,false,false,a.pdf,b.pdf" for an unsaved job. It
        /// then clears the page state by calling btnHidFinishBatchProcess_Click directly.
        /// </summary>
        protected void btnProcessBatchJob_Click(object sender, EventArgs e)
        {
            try
            {
                string strBatchJob = "";
                string strTaskName = "";

                hidFade.Value = "True";
                UpdateBatchJobTable();

                // Processing needs the system tray running, so only an alert is shown when it is
                // not.
                if (IsSystemTrayRunning())
                {
                      if (ddBatchTaskList.Text == "Please select Task")
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a task to process this batch job');", true);
                        return;
                    }

                    strTaskName = ddBatchTaskList.Text;

                    if (ddSavedBatchJobs.Text != "None")
                    {
                        strBatchJob = ddSavedBatchJobs.Text;
                    }
                    else
                    {
                        // An unsaved job still needs a job name field, so this fixed name is sent
                        // instead.
                        strBatchJob = "Undefined Batch Job";
                    }

                    try
                    {
                        using (StreamWriter sw = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"].ToString() + ".txt")))
                        {
                            SilentPrintTracer.Tracer.Trace("Written to " + Server.MapPath("~/Results/Dialogue_" + Session["computername"].ToString() + ".txt") + " = " + "BatchProcess," + strBatchJob + "," + strTaskName + "," + ((chkDeleteFiles.Checked) ? "true" : "false") + "," + ((chkDeleteJob.Checked) ? "true" : "false") + "," + hidBatchFileList.Value);
                            sw.WriteLine("BatchProcess," + strBatchJob + "," + strTaskName + "," + ((chkDeleteFiles.Checked) ? "true" : "false") + "," + ((chkDeleteJob.Checked) ? "true" : "false") + "," + hidBatchFileList.Value);
                        }
                    }
                    catch (Exception ex)
                    {
                        SilentPrintTracer.Tracer.Error(ex);
                        throw new Exceptions.WriteToFileException(ex.Message, ex.InnerException);
                    }

                    btnRefresh.Enabled = false;
                    btnHidFinishBatchProcess_Click(null, null);
                      chkDeleteFiles.Checked = false;
                    chkDeleteJob.Checked = false;
                    ResetBatchJobPanel();
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The batch process facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    return;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnProcessBatchJob_Click", ex, "when processing a batch job");
            }
        }
        /// <summary>
        /// Changing the task causes a postback, so the dynamic table rows must be rebuilt.
        /// </summary>
        protected void ddBatchTaskList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";
                UpdateBatchJobTable();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddBatchTaskList_SelectedIndexChanged", ex, "when selecting a task for the chosen batch job");
            }
        }
        /// <summary>
        /// Returns true in every case.
        /// </summary>
        private bool GetPrintBatchSummaryStatus()
        {
            bool bStatus = true;

            return bStatus;
        }
        /// <summary>
        /// Clears the file list and rebuilds the table, which hides the job controls unless
        /// hidNewBatchJob is "true". It empties and hides the saved job dropdown, then registers a
        /// confirmation alert against contentPanel. btnRefresh is re-enabled in the finally block
        /// whether or not this succeeds.
        /// </summary>
        protected void btnHidFinishBatchProcess_Click(object sender, EventArgs e)
        {
            try
            {
                hidBatchFileList.Value = "";
                hidFade.Value = "True";
                UpdateBatchJobTable();

                if (ddSavedBatchJobs.Items.Count > 0)
                    ddSavedBatchJobs.Items.Clear();
                ddSavedBatchJobs.Visible = false;

                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Batch job successfully sent for processing');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnHidFinishBatchProcess_Click", ex);
                return;
            }
            finally
            {
                btnRefresh.Enabled = true;
            }
        }
        #endregion
    }
}
