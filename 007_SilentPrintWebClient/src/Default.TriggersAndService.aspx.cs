/*
 * Handles page events for the Default page's trigger, batch re-ordering, log viewing, file-mask
 * and advanced-editor sections, as part of a partial page class. Most event handlers trace a
 * failure and pass it to ResetForError with their own name and a phrase describing the action,
 * while the private helpers rethrow so the calling handler decides how to report it. Trigger
 * controls all go through ClearTriggers and UpdateTriggerStatus, which show or hide panels and set
 * the status image from the current control values. Requests to the system tray are written as a
 * single comma-separated line to a dialogue file under ~/Results whose name includes the session's
 * computername value. The status timer runs its refresh on a background worker but waits for it,
 * and a recent stopTimer file pauses that refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Xml;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// This function formats the printer options for convert to PDF based on whether or not convert to pdf has been selected / is running
        /// </summary>
        /// <param name="bSelected">Flag to indicate whether or not convert to pdf has been selected</param>
        private void FormatPrinterOptionsForConvertToPDF(bool bSelected)
        {
            try
            {
                SilentPrintTracer.Tracer.Trace("Formatting printer options for convert to pdf. Selected = " + bSelected);
                // Selecting convert-to-PDF forces print-to-file on and then hides its checkbox, so
                // the user cannot turn it off. Only the output path row stays visible, and the
                // duplex, scale, orientation, copies, paper source, paper size and batch sheet
                // rows are all hidden.
                if (bSelected)
                {
                    chkPrintToFile.Checked = true;
                    // The change handler is called directly with null arguments so the
                    // print-to-file rows react to the new Checked value in this same request. The
                    // visibility assignments below run after it, so they decide the final state of
                    // those rows.
                    chkPrintToFile_CheckedChanged(null, null);
                    chkPrintToFile.Visible = false;
                    trPrintToFile.Visible = false;
                    trPrintToFileOutputPath.Visible = true;
                    trPrintToFileOutputExtension.Visible = false;
                    // This label text also marks PDF mode: the else branch tests for "Output path"
                    // to decide whether print-to-file has to be undone.
                    lblPrintToFile.Text = "Output path";
                    // Setting Text on a list control selects the item with that value. If no item
                    // matches, ASP.NET throws, and the catch below traces and rethrows the error.
                    ddPrinterList.Text = "Convert To PDF";
                    rowDuplex.Visible = false;
                    rowScale.Visible = false;
                    rowOrientation.Visible = false;
                    rowCopies.Visible = false;
                    rowPaperSources.Visible = false;
                    rowPaperSize.Visible = false;
                    rowBatchSheet.Visible = false;
                    chkPrintBatchSummary.Checked = false;
                }
                else
                {
                    // Print-to-file is unchecked only when the label still shows the PDF marker. A
                    // user who ticked print-to-file for a normal printer therefore keeps that
                    // choice.
                    if (lblPrintToFile.Text == "Output path")
                    {
                        chkPrintToFile.Checked = false;
                        chkPrintToFile_CheckedChanged(null, null);
                        trPrintToFile.Visible = true;
                        chkPrintToFile.Visible = true;
                        lblPrintToFile.Text = "Print to file";

                    }
                    rowDuplex.Visible = true;
                    rowScale.Visible = true;
                    rowOrientation.Visible = true;
                    rowCopies.Visible = true;
                    rowPaperSources.Visible = true;
                    rowPaperSize.Visible = true;
                    rowBatchSheet.Visible = true;
                    // The batch summary is cleared on both branches, so every switch between modes
                    // resets it.
                    chkPrintBatchSummary.Checked = false;
                }
                // This runs after both branches, so the batch sheet row stays hidden for the
                // "Home" version even when the rows above were just made visible.
                if ((Session["SPVersion"] != null) && (Session["SPVersion"].ToString() == "Home"))
                {
                    rowBatchSheet.Visible = false;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // The new exception keeps the original message and inner exception, and the
                // calling handler reports it.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// This function formats the sort order display to the user
        /// </summary>
        /// <param name="strSortVariable">The variable which was being sorted</param>
        /// <param name="strSortOrder">The sort order</param>
        /// <returns>String containing the formatted text</returns>
        private string FormatSortOrderText(string strSortVariable, string strSortOrder)
        {
            // "Default" is the fallback text. The sort order is parsed before the switch, so a
            // value other than "true" or "false" (in any case) throws FormatException even for an
            // unknown sort variable. A null sort order converts to false.
            string strReturn = "";
            bool bSortOrder = true;

            try
            {
                SilentPrintTracer.Tracer.Trace("Sort variable = " + strSortVariable + ", Sort order = " + strSortOrder);
                // true means ascending. For example, ("func_var_file_last_write_date", "True")
                // returns "Date Modified (Oldest First)", while "False" returns "Newest First".
                bSortOrder = Convert.ToBoolean(strSortOrder);
                switch (strSortVariable)
                {
                    case "func_var_file_name_without_extension":
                        if (bSortOrder == true)
                        {
                            strReturn = "File Name (A-Z)";
                        }
                        else
                        {
                            strReturn = "File Name (Z-A)";
                        }
                        break;
                    case "func_var_file_last_write_date":
                        if (bSortOrder == true)
                        {
                            strReturn = "Date Modified (Oldest First)";
                        }
                        else
                        {
                            strReturn = "Date Modified (Newest First)";
                        }
                        break;
                    case "func_var_file_file_size_bytes":
                        if (bSortOrder == true)
                        {
                            strReturn = "File Size (Smallest First)";
                        }
                        else
                        {
                            strReturn = "File Size (Largest First)";
                        }
                        break;
                    case "func_var_file_extension":
                        if (bSortOrder == true)
                        {
                            strReturn = "File Type (A-Z)";
                        }
                        else
                        {
                            strReturn = "File Type (Z-A)";
                        }
                        break;
                    // Any unrecognised sort variable, including null, gives "Default" whatever the
                    // sort order.
                    default:
                        strReturn = "Default";
                        break;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
            SilentPrintTracer.Tracer.Trace("Returned = " + strReturn);
            return strReturn;
        }

        protected void btnTaskTriggers_Click(object sender, EventArgs e)
        {

        }

        protected void btnSlideTrigger_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// This function updates the display to inform the user whether or not triggers are currently active for the selected task
        /// </summary>
        private void UpdateTriggerStatus()
        {
            // Triggers count as active when the choice is one of the three day/time kinds, or when
            // either file trigger box holds any text. Choosing "File Count" or "File Name" alone
            // does not count; only text in the matching box does.
            bool bTriggers = false;
            try
            {
                if ((ddTriggerChoice.Text == "Day") || (ddTriggerChoice.Text == "Time") ||
                    (ddTriggerChoice.Text == "Day / Time") ||
                    (txtNumberOfFiles.Text.Length > 0) || (txtFileTrigger.Text.Length > 0))
                {
                    bTriggers = true;
                }

                // The clear-triggers button is shown only while something is active. The status
                // image and its alternate text switch together between the running and stopped
                // icons.
                if (bTriggers)
                {
                    btnClearTriggers.Visible = true;
                    this.pctTriggerStatus.ImageUrl = "Images/taskRunning.png";
                    this.pctTriggerStatus.AlternateText = "Triggers are currently active for this task";
                }
                else
                {
                    btnClearTriggers.Visible = false;
                    this.pctTriggerStatus.ImageUrl = "Images/taskStopped.png";
                    this.pctTriggerStatus.AlternateText = "Triggers are currently inactive for this task";
                }
            }
            catch (Exception ex)
            {
                // Unlike the handlers, this helper does not trace the error; each calling handler
                // traces it and passes it to ResetForError.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The day, date and time handlers only refresh the status indicator. Each gives
        /// ResetForError its own name and a phrase describing what the user was doing.
        /// </summary>
        protected void ddDayOfWeek_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateTriggerStatus();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddDayOfWeek_SelectedIndexChanged", ex, "while selecting a day trigger");
            }
        }

        protected void calTriggerDate_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateTriggerStatus();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("calTriggerDate_SelectionChanged", ex, "");
            }
        }

        protected void ddTimeOfDay_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateTriggerStatus();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("ddTimeOfDay_SelectedIndexChanged", ex, "while selecting a time trigger");
            }
        }

        protected void txtNumberOfFiles_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // An empty box is allowed and simply turns the file count trigger off in the
                // status display.
                if (txtNumberOfFiles.Text != "")
                {
                    try
                    {
                        // The parsed value is discarded. Convert.ToInt32 is used only to reject
                        // text such as "abc" or "2.5"; values outside the Int32 range also reach
                        // the catch.
                        int temp = Convert.ToInt32(txtNumberOfFiles.Text);
                    }
                    catch
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please enter a valid value for the number of files');", true);
                        // The box is emptied and the method returns without refreshing the status,
                        // so the indicator keeps its last state until another change.
                        txtNumberOfFiles.Text = "";
                        return;
                    }

                    UpdateTriggerStatus();
                    // Registers a client call to SetCursorToEnd so the caret returns to the end of
                    // the box after the partial postback re-renders it.
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "ResetCursor", "SetCursorToEnd('txtNumberOfFiles');", true);
                }
                else
                {
                    UpdateTriggerStatus();
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("txtNumberOfFiles_TextChanged", ex, "while selecting a file count trigger");
            }
        }

        protected void txtFileTrigger_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Both branches refresh the status; only a non-empty name also restores the caret
                // position.
                if (txtFileTrigger.Text != "")
                {
                    UpdateTriggerStatus();
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "ResetCursor", "SetCursorToEnd('txtFileTrigger');", true);
                }
                else
                {
                    UpdateTriggerStatus();
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("txtFileTrigger_TextChanged", ex, "while selecting a file name trigger");
            }
        }

        protected void btnStopService_Click(object sender, EventArgs e)
        {
            // Stopping and starting the service reuse the processing handlers, passing null sender
            // and arguments.
            btnStopProcessing_Click(null, null);
        }

        protected void btnStartService_Click(object sender, EventArgs e)
        {
            btnStartProcessing_Click(null, null);
        }

        protected void btnRefresh_Click(object sender, ImageClickEventArgs e)
        {
            string strURL = "";
            try
            {
                SilentPrintTracer.Tracer.Trace("Refresshing the page");
                // The redirect URL rebuilds the query string from session. "tray=true" is carried
                // over when the tray flag is set. The button value is then appended after "&" or
                // "?", depending on whether a query string already exists. For example, tray
                // "true" and button "btnA" give "~/Default.aspx?tray=true&button=btnA".
                if ((Session["tray"] != null) && (Session["tray"].ToString() == "true"))
                {
                    strURL = strURL + "~/Default.aspx?tray=true";
                }
                else
                {
                    strURL = strURL + "~/Default.aspx";
                }

                if ((Session["button"] != null) && (Session["button"].ToString().Length > 0))
                {
                    if (strURL == "~/Default.aspx?tray=true")
                    {
                        strURL = strURL + "&button=" + Session["button"].ToString();
                    }
                    else
                    {
                        strURL = strURL + "?button=" + Session["button"].ToString();
                    }
                    SilentPrintTracer.Tracer.Trace("Session['button'] value is " + Session["button"].ToString());
                }
                else
                {
                    SilentPrintTracer.Tracer.Trace("Session['button'] value is empty");
                }

                // The stored task status XML is removed from session, so the reloaded page cannot
                // reuse it.
                Session["TaskStatusXML"] = null;

                // Passing false for endResponse lets the request finish normally instead of ending
                // it with a ThreadAbortException.
                Response.Redirect(strURL, false);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("btnRefresh_Click", ex, "when refreshing the page");
            }
        }

        protected void ddTriggerChoice_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Each flag passed to ClearTriggers means "clear and hide", so the chosen kind
                // gets false to stay visible. For example, "Day / Time" passes false, false, true,
                // true: the day and time rows stay and both file triggers are cleared. A choice
                // not listed in the switch leaves every control unchanged.
                if (ddTriggerChoice.Text == "None")
                {
                    ClearTriggers(true, true, true, true);
                }
                else
                {
                    switch (ddTriggerChoice.Text)
                    {
                        case "Day":
                            ClearTriggers(false, true, true, true);
                            break;
                        case "Time":
                            ClearTriggers(true, false, true, true);
                            break;
                        case "Day / Time":
                            ClearTriggers(false, false, true, true);
                            break;
                        case "File Count":
                            ClearTriggers(true, true, false, true);
                            break;
                        case "File Name":
                            ClearTriggers(true, true, true, false);
                            break;
                    }
                }
                // The status is refreshed after clearing, so the indicator reflects the controls
                // just reset.
                this.UpdateTriggerStatus();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddTriggerChoice_SelectedIndexChanged", ex, "when selecting the type of trigger");
            }
        }

        /// <summary>
        /// This function clears any selected triggers
        /// </summary>
        /// <param name="bDay">Flag to indicate whether or not to clear the day trigger</param>
        /// <param name="bTime">Flag to indicate whether or not to clear the time trigger</param>
        /// <param name="bFileCount">Flag to indicate whether or not to clear the file count trigger</param>
        /// <param name="bFileName">Flag to indicate whether or not to clear the file name trigger</param>
        private void ClearTriggers(bool bDay, bool bTime, bool bFileCount, bool bFileName)
        {
            // Day and time share pnlDayTimeTrigger, which this method only ever shows and never
            // hides. Hiding works through the separate rows trDayOfWeek and trTimeOfDay.
            if (bDay)
            {
                trDayOfWeek.Visible = false;
                ddDayOfWeek.ClearSelection();
            }
            else
            {
                this.trDayOfWeek.Visible = true;
                pnlDayTimeTrigger.Visible = true;
            }
            if (bTime)
            {
                this.trTimeOfDay.Visible = false;
                // Clearing the time resets the hour and minute boxes to "00". hidTriggerHour
                // receives the same value on both branches.
                triggerHour.Text = "00";
                triggerMinute.Text = "00";
                hidTriggerHour.Value = "triggerHour";
            }
            else
            {
                hidTriggerHour.Value = "triggerHour";
                this.trTimeOfDay.Visible = true;
                pnlDayTimeTrigger.Visible = true;
            }
            // Clearing a file trigger empties its text box as well as hiding its panel.
            // UpdateTriggerStatus reads those text lengths, so it then treats that trigger as
            // inactive.
            if (bFileCount)
            {
                txtNumberOfFiles.Text = "";
                pnlFileCountTrigger.Visible = false;
            }
            else if (!bFileCount)
            {
                pnlFileCountTrigger.Visible = true;
            }
            if (bFileName)
            {
                txtFileTrigger.Text = "";
                pnlFileNameTrigger.Visible = false;
            }
            else if (!bFileName)
            {
                pnlFileNameTrigger.Visible = true;
            }
        }



        protected void btnUpdateBatchPanel_Click(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            UpdateBatchJobTable();
        }

        protected void ddBatchOrderBy_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Re-ordering is only offered while the system tray is running. Otherwise the
                // selection is cleared and the user is alerted.
                if (this.IsSystemTrayRunning())
                {
                    if (ddBatchOrderBy.SelectedValue == "0")
                    {
                        hidBatchFileList.Value = hidBatchFileListOriginal.Value;
                    }
                    else
                    {
                        try
                        {
                            // Constructing a StreamWriter from a path creates or overwrites the
                            // file, so each request replaces the previous one.
                            using (StreamWriter outFile = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt")))
                            {
                                outFile.Write("BatchOrder," + hidResultsFileID.Value + "," + ddBatchOrderBy.SelectedValue + "," + hidBatchFileList.Value);
                                SilentPrintTracer.Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt = BatchOrder," + ddBatchOrderBy.SelectedValue + "," + hidResultsFileID.Value));
                            }
                            // The batch job timer is enabled only after the request has been
                            // written successfully.
                            tmrBatchJob.Enabled = true;
                        }
                        catch (Exception ex)
                        {
                            SilentPrintTracer.Tracer.Error(ex);
                            // The inner exception is not passed on, so only the message survives.
                            // The outer catch hands the error to ResetForError.
                            throw new Exceptions.WriteToFileException(ex.Message + " - when browsing for a batch job file", null);
                        }
                    }
                }
                else
                {
                    ddBatchOrderBy.ClearSelection();
                    SilentPrintTracer.Tracer.Trace("System tray running flag not identified");
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The re-order facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    // The return still runs the finally block. The batch table is therefore
                    // rebuilt on every path, including errors.
                    return;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("ddBatchOrderBy_SelectedIndexChanged", ex, "when re-ordering the list of batch job files");
            }
            finally
            {
                hidFade.Value = "True";
                UpdateBatchJobTable();
            }
        }

        /// <summary>
        /// This function updates the status div
        /// </summary>
        /// <param name="sender">Object which requested the status update</param>
        /// <param name="e">Event arguments</param>
        private void UpdateStatusDiv(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // bStop records that a recent stopTimer file suppressed this refresh. In that case the
            // finally block skips restarting the tray timer.
            bool bStop = false;
            try
            {
                {
                    // A stopTimer file written less than 40 seconds ago pauses this refresh. An
                    // older file is deleted, and a failed delete is only traced, so the refresh
                    // still runs. For example, a file written 10 seconds ago causes an early
                    // return, while one written 60 seconds ago is removed.
                    FileInfo fileStopFile = new FileInfo(Server.MapPath("~/Results/stopTimer"));
                    if (fileStopFile.Exists)
                    {
                        DateTime dt = File.GetLastWriteTime(fileStopFile.FullName);
                        if (dt < DateTime.Now.AddSeconds(-40))
                        {

                            try
                            {
                                fileStopFile.Delete();
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                            }
                        }
                        else
                        {
                            bStop = true;

                            SilentPrintTracer.Tracer.Trace("Website did not make the following call as stopTimer was in place - " + "http_func_tasks_get");
                            return;
                        }
                    }

                    hidFade.Value = "True";
                    hidTimerTicker.Value = "True";

                    // The tray timer is stopped around UpdateTasksStatusListing and started again
                    // straight after. It is started once more in the finally block whenever bStop
                    // is false.
                    SPGlobalVariables.StopTrayTimer();

                    UpdateTasksStatusListing(false);
                    SPGlobalVariables.StartTrayTimer();
                    UpdateServiceStatusBox();
                    // GetUsersComputerName is called only when the session has no computer name.
                    // The dialogue file paths in this class include that session value.
                    if (Session["computername"] == null)
                    {
                        GetUsersComputerName();
                    }
                    // A successful refresh sets a 3-second interval; the catch below sets 30
                    // seconds after a failure.
                    taskStatusTimer.Interval = 3000;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                taskStatusTimer.Interval = 30000;

                ResetForError("taskStatusTimer_Tick", ex, "");
            }
            finally
            {
                // CheckLastUsed is registered on every path, including the early return for a
                // stopTimer file.
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "CheckUsage", "CheckLastUsed();", true);
                if (!bStop)
                {
                    SPGlobalVariables.StartTrayTimer();
                }
            }
        }

        /// <summary>
        /// This function updates the tasks status list
        /// </summary>
        /// <param name="sender">Object which requested the update</param>
        /// <param name="e">Event arguments</param>
        protected void taskStatusTimer_Tick(object sender, EventArgs e)
        {
            // A tick does nothing while the shared bServiceCallInProgress flag is set, so the
            // timer does not start a refresh during another service call.
            if (!SPGlobalVariables.bServiceCallInProgress)
            {
                System.ComponentModel.BackgroundWorker bgUpdateStatusDiv = new System.ComponentModel.BackgroundWorker();
                try
                {
                    bgUpdateStatusDiv.DoWork += new System.ComponentModel.DoWorkEventHandler(UpdateStatusDiv);
                    // RunWorkerAsync queues UpdateStatusDiv on a thread-pool thread; the handler
                    // waits for it so that its updates are rendered with this response.
                    bgUpdateStatusDiv.RunWorkerAsync();
                    while (bgUpdateStatusDiv.IsBusy) System.Threading.Thread.Sleep(20);
                }
                catch (Exception ex)
                {
                    // BackgroundWorker captures exceptions thrown inside DoWork, so this catch
                    // only covers creating and starting the worker. UpdateStatusDiv handles its
                    // own failures.
                    SilentPrintTracer.Tracer.Error(ex);
                    ResetForError("taskStatusTimer_Tick", ex, "");
                }
                finally
                {
                    // Dispose runs after the wait loop, so the worker has already finished when it
                    // is released.
                    bgUpdateStatusDiv.Dispose();
                }
            }
        }

        /// <summary>
        /// This function asks the system tray, via the dialogue file, to display the relevant log file
        /// </summary>
        /// <param name="logname">The name of the log file</param>
        private void ShowSystemLog(string logname)
        {
            SilentPrintTracer.Tracer.Trace("Log Name = " + logname);
            try
            {
                if (IsSystemTrayRunning())
                {
                    SilentPrintTracer.Tracer.Trace("System Tray is running");

                    // Registers a script that sets the client-side hidFade field to 'True'.
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "fade", "$('#hidFade').val('True');", true);

                    // The log path defaults to ~/Logs/<logname>. A non-empty strServiceLogPath
                    // replaces it entirely, so the existence check then tests that path, while the
                    // dialogue request still names logname.
                    string strLogsPath = Server.MapPath("~/Logs/");
                    string strLogFile = strLogsPath + logname;
                    if (!String.IsNullOrEmpty(SPGlobalVariables.strServiceLogPath))
                    {
                        strLogFile = SPGlobalVariables.strServiceLogPath;

                    }
                    SilentPrintTracer.Tracer.Trace("The log file being located is " + strLogFile);

                    FileInfo fileLog = new FileInfo(strLogFile);

                    if (fileLog.Exists)
                    {
                        SilentPrintTracer.Tracer.Trace("Log file: " + strLogFile + " exists.");
                        // Up to three attempts are made to write the dialogue file. Only
                        // IOException is retried; any other failure ends the loop with a
                        // WriteToFileException. A successful write ends the loop because
                        // bSuccessfulWrite becomes true.
                        int iRetryCount = 0;
                        bool bSuccessfulWrite = false;
                        while ((bSuccessfulWrite == false) && (iRetryCount < 3))
                        {
                            try
                            {
                                using (StreamWriter outFile = new StreamWriter(Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt")))
                                {
                                    // The request line is "viewlog,<logname>". The file is
                                    // overwritten, so only the latest request remains in it.
                                    outFile.Write("viewlog," + logname);
                                    SilentPrintTracer.Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt") + " = viewlog," + logname);
                                    bSuccessfulWrite = true;
                                }
                                iRetryCount++;
                            }
                            catch (System.IO.IOException ioEx)
                            {
                                SilentPrintTracer.Tracer.Error(ioEx);
                                iRetryCount++;
                            }
                            catch (Exception ex)
                            {
                                SilentPrintTracer.Tracer.Error(ex);
                                throw new Exceptions.WriteToFileException(ex.Message + " - when showing a system log file named: " + strLogFile, ex.InnerException);
                            }
                        }
                        if (!bSuccessfulWrite)
                        {
                            throw new Exceptions.WriteToFileException("Unable to the dialogue text file to request the log file", null);
                        }
                    }
                    else
                    {
                        SilentPrintTracer.Tracer.Trace("Log file: " + strLogFile + " does not exist.");
                        // A missing log file raises the project's FileNotFoundException. The outer
                        // catch rewraps it as a plain Exception for the calling handler.
                        throw new Exceptions.FileNotFoundException(fileLog.FullName + " could not be located.", null);
                    }
                }
                else
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The view logs facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                    return;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // Every failure reaches the caller as a base Exception with the original message
                // and inner exception.
                throw new System.Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // ClearWaitCursor is registered on every path, including the early return when the
                // tray is not running.
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "clear", "ClearWaitCursor();", true);
            }
        }

        /// <summary>
        /// This function updates the hidden field used to store the file types selected by the user
        /// </summary>
        /// <param name="sender">Object which triggered the change</param>
        /// <param name="e">Event arguments</param>
        protected void chkLstFileMaskInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // hidFileTypes is rebuilt from scratch on each change as a comma-separated list of
                // the ticked item texts. For example, ticking pdf and zip gives "pdf,zip".
                bool bDoNotAllowUnCheck = false;
                hidFileTypes.Value = "";
                foreach (ListItem item in chkLstFileMaskInput.Items)
                {
                    if (item.Selected)
                    {
                        hidFileTypes.Value = hidFileTypes.Value + item.Text + ",";
                        // The text is compared in lower case, so "ZIP" or "Pst" also force the
                        // sub-folder option.
                        if ((item.Text.ToLower() == "zip") || (item.Text.ToLower() == "pst"))
                        {
                            bDoNotAllowUnCheck = true;
                        }
                    }
                }

                // Removes the trailing comma left by the loop; when nothing is ticked, the value
                // stays empty.
                if ((hidFileTypes.Value.Length > 0) && (hidFileTypes.Value.Substring(hidFileTypes.Value.Length - 1, 1) == ","))
                {
                    hidFileTypes.Value = hidFileTypes.Value.Substring(0, hidFileTypes.Value.Length - 1);
                }

                if (bDoNotAllowUnCheck)
                {
                    // The alert appears only when the box was not already ticked, but the box is
                    // set ticked either way. Unticking zip and pst later does not untick it.
                    if (!chkInputSubFolders.Checked)
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "informUser", "alert('The \\'Look for files to process within sub folders?\\' option has been automatically selected as zip and pst files require this to process correctly.');", true);
                    }
                    chkInputSubFolders.Checked = true;
                }

            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);

                ResetForError("chkLstFileMaskInput_SelectedIndexChanged", ex, "");
            }

        }

        protected void btnCancelBatchJob_Click(object sender, EventArgs e)
        {
            try
            {
                ResetBatchJobPanel();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnCancelBatchJob_Click", ex, "while cancelling a batch job");
            }
        }

        protected void btnAdvancedEditing_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                // When the session has no version yet, CheckSPVersion is called to set it. If it
                // is still missing, an InvalidSPVersionException is reported through
                // ResetForError.
                if (!(Session["SPVersion"] != null))
                {
                    this.CheckSPVersion();
                    if (!(Session["SPVersion"] != null && Session["SPVersion"] != null))
                    {
                        throw new Exceptions.InvalidSPVersionException("Unable to establish which version of SilentPrint is currently is use", null);
                    }
                }
                // Only the "Enterprise" version opens the editor. Every other version shows the
                // advert panel, with a different HidePanels flag pattern and the response div
                // hidden.
                if (Session["SPVersion"].ToString() == "Enterprise")
                {
                    this.HidePanels(true, true, true, true, true, true, true, true, true);
                    this.ResetSideBarButtons(btnAdvancedEditing);
                    ResetAdvEditorPanel();
                    SetSessionButton(btnAdvancedEditing);

                    // A task name stored in hidTaskStatusClicked preselects that task and loads it
                    // by calling the selection handler directly. ResetAdvEditorPanel must refill
                    // the list first, because setting Text needs a matching item.
                    if (hidTaskStatusClicked.Value.Length > 0)
                    {
                        ddAdvEditorTaskList.Text = hidTaskStatusClicked.Value;
                        this.ddAdvEditorTaskList_SelectedIndexChanged(null, null);
                        this.ddAdvEditorTaskList.Visible = true;
                    }
                    

                }
                else
                {
                    this.HidePanels(true, true, true, true, true, true, true, false, true);
                    this.ResetSideBarButtons(btnAdvancedEditing);
                    SetSessionButton(btnAdvancedEditing);
                    responseDiv.Visible = false;
                    EnterpriseAdvertPanel.Visible = true;
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvancedEditing_Click", ex, "");
            }
        }

        protected void ddAdvEditorTaskList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                bool bRunning = false;
                XmlDocument xmlTasks = new XmlDocument();
                // The task status XML is searched for a task element whose name child equals the
                // selected text. A match whose running child is "true" sets bRunning and stops the
                // search; a match that is not running leaves it false.
                xmlTasks.LoadXml(this.GetWebResponse("http_func_tasks_get", ddAdvEditorTaskList, false, true));

                foreach (XmlNode node in xmlTasks.DocumentElement.ChildNodes)
                {
                    if (node.Name.ToLower() == "task")
                    {
                        XmlNode nodeTaskName = node["name"];
                        if (nodeTaskName != null)
                        {
                            if (nodeTaskName.InnerText == ddAdvEditorTaskList.Text)
                            {
                                if ((node["running"] != null) && (node["running"].InnerText.ToLower() == "true"))
                                {
                                    bRunning = true;
                                    break;
                                }
                            }
                        }

                    }
                }

                if (bRunning)
                {
                    // The task name is JavaScript-string-encoded before it goes inside the quoted
                    // script argument, so quotes or backslashes in the name cannot break the
                    // script.
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "disableEdit", "DisableEditControls('" + HttpUtility.JavaScriptStringEncode(ddAdvEditorTaskList.Text) + "',true);", true);
                }
                else
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "enableEdit", "EnableEditControls('" + HttpUtility.JavaScriptStringEncode(ddAdvEditorTaskList.Text) + "');", true);
                }

                // "Please select Task" is the placeholder entry; selecting it resets the editor
                // instead of loading a configuration.
                if ((ddAdvEditorTaskList.Text != "Please select Task"))
                {
                    // The task's XML configuration is read and rendered into TaskTreeView after
                    // any previous tree is cleared.
                    TaskConfigurationFile tcf = new TaskConfigurationFile(ddAdvEditorTaskList.Text, false, true, true);
                    string TaskXML = tcf.ReturnXmlContent();

                    TaskTreeView.Nodes.Clear();
                    this.FormatTheTaskTree(TaskXML, "Task");
                    // Only the first child of the first top-level node that has children is
                    // selected, and its details load through TaskTreeView_SelectedNodeChanged.
                    // bSelect stops both loops after that one selection; top-level nodes without
                    // children are skipped.
                    bool bSelect = true;
                    foreach (TreeNode tnNode in TaskTreeView.Nodes)
                    {
                        if (!bSelect)
                        {
                            break;
                        }
                        foreach (TreeNode tnChildNode in tnNode.ChildNodes)
                        {
                            tnChildNode.Select();
                            this.TaskTreeView_SelectedNodeChanged(null, null);
                            bSelect = false;
                            break;
                        }
                    }

                    // The fade-in script is registered only when the details panel was hidden
                    // before. Reloading a task while its details are already shown does not fade
                    // them in again.
                    if (!advEditorTaskDetailsPanel.Visible && ddAdvEditorTaskList.Text != "Please select Task")
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "FadeIn", "FadeControlIn('AdvEditorDiv');", true);
                    }
                    advEditorTaskDetailsPanel.Visible = true;
                }
                else
                {
                    this.ResetAdvEditorPanel();
                    this.ddAdvEditorTaskList.Visible = true;
                }

                // A running task's tree is disabled so its nodes cannot be selected, alongside the
                // DisableEditControls script registered above.
                if (bRunning)
                {
                    TaskTreeView.Enabled = false;
                }
                else
                {
                    TaskTreeView.Enabled = true;
                }
            }
            catch (Exceptions.ServerBusyException ex)
            {
                // A ServerBusyException only alerts the user with its message and does not call
                // ResetForError, unlike the other failures here.
                SilentPrintTracer.Tracer.Error(ex);
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddAdvEditorTaskList_SelectedIndexChanged", ex, "whilst selecting a task to edit");
            }
        }

        protected void btnAdvEditorEditTask_Click(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            try
            {
                // Both branches do the same reset and show the task list, so the button always
                // reloads the list whatever its current visibility.
                if (!ddAdvEditorTaskList.Visible)
                {
                    ResetAdvEditorPanel();
                    ddAdvEditorTaskList.Visible = true;
                }
                else
                {
                    ResetAdvEditorPanel();
                    ddAdvEditorTaskList.Visible = true;
                }
                // Calling Update refreshes contentPanel in the partial postback.
                contentPanel.Update();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        protected void btnAdvEditorCreateNewTask_Click(object sender, EventArgs e)
        {
            hidFade.Value = "True";
            try
            {
                // The new-task name panel toggles. It opens when the name box is hidden; a second
                // click only resets the editor, which hides the panel again.
                if (!(txtAdvEditorNewTaskname.Visible))
                {
                    ResetAdvEditorPanel();
                    pnlAdvEditorNewTaskName.Visible = true;
                }
                else
                {
                    ResetAdvEditorPanel();
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        private void DisableEditTaskOnlyControls()
        {
            btnAdvEditorCloneTask.Enabled = false;
            btnAdvEditorDeleteTask.Enabled = false;
        }

        /// <summary>
        /// Returns the editor to its empty state: edit controls enabled, task list hidden and
        /// refilled from GetTaskList, details and new-name panels hidden, and the placeholder name
        /// restored. Callers that want the list shown set ddAdvEditorTaskList.Visible afterwards.
        /// </summary>
        private void ResetAdvEditorPanel()
        {
            EnableAdvanceEditControls();
            ddAdvEditorTaskList.Visible = false;
            // The items are cleared before refilling, so repeated resets do not duplicate task
            // names.
            if (ddAdvEditorTaskList.Items.Count > 0)
            {
                ddAdvEditorTaskList.Items.Clear();
            }
            advEditorPanel.Visible = true;
            List<string> tasks = this.GetTaskList(btnAdvancedEditing);
            foreach (string task in tasks)
            {
                ddAdvEditorTaskList.Items.Add(task);
            }
            advEditorTaskDetailsPanel.Visible = false;
            pnlAdvEditorNewTaskName.Visible = false;
            txtAdvEditorNewTaskname.Text = "Task name here";
            // The task name box is disabled and read-only, and the clone and delete buttons get
            // their default texts back.
            txtAdvEditorTaskName.Enabled = false;
            txtAdvEditorTaskName.ReadOnly = true;
            btnAdvEditorCloneTask.Text = "Clone Task";
            btnAdvEditorDeleteTask.Text = "Delete Task";
        }

        /// <summary>
        /// Parses a task's XML and adds one top-level tree node each for the inputs, processes and
        /// outputs elements under the root, each listing its items' names. Nodes are built only
        /// when IPOType is "task" in any case; other values just expand the existing tree.
        /// </summary>
        private void FormatTheTaskTree(string xml, string IPOType)
        {
            XmlDocument xdoc = new XmlDocument();
            int iInputs = 0;
            int iProcesses = 0;
            int iOutputs = 0;
            try
            {
                xdoc.LoadXml(xml);


                if (IPOType.ToLower() == "task")
                {
                    // Root children with other names are ignored. "name" copies a non-empty task
                    // name into txtAdvEditorTaskName.
                    foreach (XmlNode node in xdoc.DocumentElement.ChildNodes)
                    {

                        switch (node.Name)
                        {
                            case "name":
                                if (node.InnerText.Length > 0)
                                {
                                    txtAdvEditorTaskName.Text = node.InnerText;
                                }
                                break;
                            case "inputs":
                                TreeNode InputsNode = new TreeNode("Inputs (0)");
                                foreach (XmlNode inputsNode in node.ChildNodes)
                                {
                                    // The count includes every child of the inputs element, but
                                    // only non-empty name children become tree nodes. "Inputs (3)"
                                    // can therefore list fewer than three entries.
                                    iInputs++;
                                    foreach (XmlNode inputNameNode in inputsNode.ChildNodes)
                                    {
                                        if (inputNameNode.Name == "name" && inputNameNode.InnerText.Length > 0)
                                        {
                                            TreeNode newNode = new TreeNode(inputNameNode.InnerText);
                                            InputsNode.ChildNodes.Add(newNode);
                                        }
                                    }
                                }
                                InputsNode.Text = "Inputs (" + iInputs.ToString() + ")";
                                // The count heading is wrapped in a span with an inline colour,
                                // and SortTreeNode runs after all children have been added.
                                InputsNode.Text = "<span style='color:#55C2EE'>" + InputsNode.Text + "</span>";
                                SortTreeNode(InputsNode);
                                TaskTreeView.Nodes.Add(InputsNode);

                                break;
                            case "processes":
                                TreeNode ProcessesNode = new TreeNode("Processes (0)");
                                foreach (XmlNode processesNode in node.ChildNodes)
                                {
                                    iProcesses++;
                                    foreach (XmlNode processNameNode in processesNode.ChildNodes)
                                    {
                                        if (processNameNode.Name == "name" && processNameNode.InnerText.Length > 0)
                                        {
                                            TreeNode newNode = new TreeNode(processNameNode.InnerText);
                                            ProcessesNode.ChildNodes.Add(newNode);
                                        }
                                    }
                                }
                                ProcessesNode.Text = "Processes (" + iProcesses.ToString() + ")";
                                ProcessesNode.Text = "<span style='color:#55C2EE'>" + ProcessesNode.Text + "</span>";
                                SortTreeNode(ProcessesNode);
                                TaskTreeView.Nodes.Add(ProcessesNode);
                                break;
                            case "outputs":
                                TreeNode OutputsNode = new TreeNode("Outputs (0)");
                                foreach (XmlNode outputsNode in node.ChildNodes)
                                {
                                    iOutputs++;
                                    foreach (XmlNode outputNameNode in outputsNode.ChildNodes)
                                    {
                                        if (outputNameNode.Name == "name" && outputNameNode.InnerText.Length > 0)
                                        {
                                            TreeNode newNode = new TreeNode(outputNameNode.InnerText);
                                            OutputsNode.ChildNodes.Add(newNode);
                                        }
                                    }
                                }
                                OutputsNode.Text = "Outputs (" + iOutputs.ToString() + ")";
                                OutputsNode.Text = "<span style='color:#55C2EE'>" + OutputsNode.Text + "</span>";
                                SortTreeNode(OutputsNode);
                                TaskTreeView.Nodes.Add(OutputsNode);

                                break;
                        }
                    }
                }
                // ExpandAll opens every node, so all item names show without clicking.
                TaskTreeView.ExpandAll();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // Only the message and a context phrase are kept; the original exception is not
                // attached.
                throw new Exception(ex.Message + " - when formatting the task tree view");
            }
        }

    }
}
