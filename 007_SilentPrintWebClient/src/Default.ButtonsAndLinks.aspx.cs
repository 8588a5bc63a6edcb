/*
 * Handles the Default page's buttons and links: resetting the new-task and edit-task areas, hiding
 * option panels, saving batch jobs as text files in the job files folder, and passing requests to
 * the system tray process. The tray requests (open a web page, save or import a licence, change
 * start-up) are not carried out by the page itself. Each writes a one-line "command,argument" text
 * into a dialogue file in the results folder, named after the session's computer name, and only
 * when IsSystemTrayRunning reports true. Failures are traced, then either handed to ResetForError
 * or shown to the user as a JavaScript alert registered through ScriptManager. Many paths also set
 * hidFade to "True".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using SilentPrintConfiguration;
using static SilentPrintWebClient.Exceptions;
using SilentPrintTracer;
using System.Text.RegularExpressions;

namespace SilentPrintWebClient {
    public partial class Default : System.Web.UI.Page {

        /// <summary>
        /// Both branches stop the results timer and enable the new-task controls. If the edit panel
        /// is hidden, it reruns the create-task handler with null arguments. Otherwise it puts the
        /// edit dropdown back on its placeholder and reruns that dropdown's selection handler.
        /// </summary>
        protected void btnClearNewTask_Click(object sender, EventArgs e) {

            try {
                // Clear all the boxes for a new task
                if (!editTaskPanel.Visible)
                {
                    resultsTimer.Enabled = false;  //Disable the refresh timer
                    EnableNewTaskControls();
                    btnCreateTask_Click(null, null);
                }
                else
                {
                    resultsTimer.Enabled = false;  //Disable the refresh timer
                    EnableNewTaskControls();

                    //Reset the edit task to a new task
                    ddEditTaskList.Text = "Please select Task";
                    // The sender passed here is the clear button, not null, unlike the other
                    // direct handler calls in this class.
                    ddEditTaskList_SelectedIndexChanged(btnClearNewTask, EventArgs.Empty);
                }
            } catch (Exception ex) {
                Tracer.Error(ex);
                ResetForError("btnClearNewTask_Click", ex, "");
            }
            // Set after the try/catch, so it happens whether the reset worked or ResetForError
            // ran.
            hidFade.Value = "True";
        }

        /// <summary>
        /// Hides the four option panels and the save and clear buttons; nothing here makes them
        /// visible again.
        /// </summary>
        protected void hidBtnHidePrinterOptions_Click(object sender, EventArgs e) {
            printerOptionsPanel.Visible = false;
            postProcessPanel.Visible = false;
            outputFolderPanel.Visible = false;
            failedFolderPanel.Visible = false;
            
            btnSaveNewTask.Visible = false;
            btnClearNewTask.Visible = false;
        }


        protected void hidBtnHideTriggerOptions_Click(object sender, EventArgs e) {

        }

        protected void hidBtnShowTriggerOptions_Click(object sender, EventArgs e) {
            //Show the trigger settings
            pnlTaskTriggerSettings.Visible = true;
        }


        /// <summary>
        /// Picks update or create by comparing the selected saved job with the name box. For
        /// example, "Weekly" in both updates the existing job through SaveUpdatedBatchFile.
        /// "Monthly" in the box creates Monthly.txt instead. Each failed check registers an alert
        /// and returns early.
        /// </summary>
        protected void btnSaveBatchJob_Click(object sender, EventArgs e) {
            try {

                if (ddSavedBatchJobs.Text == txtNewBatchJobName.Text) {
                    // Check a task has been selected to process this job
                    if (ddBatchTaskList.Text == "Please select Task") {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a task to process this job');", true);
                        // An early return still runs the finally block, so hidFade is set and the
                        // batch table is refreshed even when nothing was saved.
                        return;
                    }

                    // Save this batch job to the existing file
                    bool saved = SaveUpdatedBatchFile(ddSavedBatchJobs.Text, ddBatchTaskList.Text, hidBatchFileList.Value);
                    if (saved) ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Batch job file saved successfully');", true);
                } else {
                    // Check a name has been entered for the batch job
                    if (string.IsNullOrEmpty(txtNewBatchJobName.Text)) {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a name for the batch job');", true);
                        return;
                    }

                    // Accepts only letters, digits, spaces and hyphens, with at least one
                    // character. "Run-2 A" passes, while "run.1" or "a/b" fails. This matters
                    // because the name becomes part of the file path below.
                    Regex reg = new Regex(@"^[a-zA-Z0-9 \-]+$");
                    if (!reg.IsMatch(txtNewBatchJobName.Text))
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The file name contains one or more invalid characters');", true);
                        return;
                    }

                    // Check a task has been selected to process this job
                    if (ddBatchTaskList.Text == "Please select Task") {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a task to process this job');", true);
                        return;
                    }

                    //Write this new batch job to file
                    string job_files_folder = Server.MapPath("~/" + WebFolders.Job_Files);
                    try {
                        // The false argument overwrites any file with the same name instead of
                        // appending to it.
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(job_files_folder + "//" + txtNewBatchJobName.Text + ".txt", false)) {
                            // The file holds the hidden file list followed by the task. A list
                            // value "a.pdf,b.pdf" with task "Print" is written as
                            // "a.pdf,b.pdf,task=Print".
                            file.Write(hidBatchFileList.Value + ",task=" + ddBatchTaskList.Text);
                            Tracer.Trace("Written to " + job_files_folder + "//" + txtNewBatchJobName.Text + ".txt = " + hidBatchFileList.Value + ",task=" + ddBatchTaskList.Text);
                        }
                    } catch (Exception ex) {
                        Tracer.Error(ex);
                        throw new WriteToFileException(ex.Message, ex.InnerException);
                    }

                    // The dropdown is reloaded first so the file just written can be found among
                    // its items.
                    LoadBatchJobsDropDown(true);

                    // Focus on the new batch file
                    bool exists = false;
                    // Matches on item text; the new job is selected only when a loaded item
                    // carries exactly the name typed.
                    for (int i = 0; i < ddSavedBatchJobs.Items.Count; i++) {
                        if (ddSavedBatchJobs.Items[i].Text == txtNewBatchJobName.Text) {
                            exists = true;
                            break;
                        }
                    }

                    if (exists) {
                        ddSavedBatchJobs.Text = txtNewBatchJobName.Text;
                        // Runs the selection handler with null arguments so the new job's details
                        // load as if the user had picked it.
                        ddSavedBatchJobs_SelectedIndexChanged(null, null);
                    }

                    // Inform user that new batch job file has been saved successfully
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Batch job saved successfully');", true);
                }
            } catch (Exception ex) {
                // Errors from the checks, the write (rethrown as WriteToFileException) or the
                // reload all end here and go to ResetForError under this method's name.
                Tracer.Error(ex);
                ResetForError("btnSaveBatchJob_Click", ex, "");
            } finally {
                hidFade.Value = "True";
                UpdateBatchJobTable();
            }
        }

        protected void btnReturnToSP_Click(object sender, EventArgs e) {

        }



        /// <summary>
        /// Does not redirect the browser; it asks the system tray process to open the URL by
        /// writing "openwebpage,&lt;url&gt;" to the dialogue file. A null or empty URL raises
        /// MissingConfigurationException, and a stopped tray raises SystemTrayNotRunningException.
        /// Both are caught at the end of this method, so callers never see an exception.
        /// </summary>
        private void OpenExternalWebsite(string Url) {
            try {
                if (!string.IsNullOrEmpty(Url)) {
                    Tracer.Trace("Url = " + Url);
                    hidFade.Value = "True";
                    if (IsSystemTrayRunning()) {
                        try {
                            // Write to the dialogue file to let System Tray know to call the function
                            using (System.IO.StreamWriter file = new System.IO.StreamWriter(Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt"))) {
                                file.Write("openwebpage," + Url);
                                Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt") + " = openwebpage," + Url);
                            }
                        } catch (Exception ex) {
                            Tracer.Error(ex);
                            throw new WriteToFileException(ex.Message, ex.InnerException);
                        }
                    } else {
                        // Thrown inside this method's own try, so it becomes a user alert rather
                        // than leaving the method.
                        throw new SystemTrayNotRunningException("The browse website facility is not available when the system tray is not running.Please launch the system tray and try again.", null);
                    }

                } else {
                    throw new MissingConfigurationException("Unable to locate a url for the selected website link", null);
                }
            } catch (Exception ex) {
                Tracer.Error(ex);
                // The message goes through CleanStringForJScriptAlert before it is placed inside
                // the single-quoted alert script.
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(ex.Message) + "');", true);
            }
        }



        /// <summary>
        /// Each link handler differs only in the configuration key it reads; an empty value ends as
        /// an alert raised inside OpenExternalWebsite.
        /// </summary>
        protected void btnHome_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorHome"]);
        }

        protected void btnUserAccount_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorUserAccount"]);
        }

        protected void btnDownloads_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorDownloads"]);
        }

        protected void btnSupport_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorSupport"]);
        }

        protected void btnKnowledge_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorKnowledge"]);
        }

        protected void btnHelp_Click(object sender, ImageClickEventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorHelp"]);
        }

        /// <summary>
        /// Shows the log file by name, and any error is reported through ResetForError with context
        /// text naming the website log.
        /// </summary>
        protected void btnViewWebsiteLogs_Click(object sender, EventArgs e) {
            try {
                ShowSystemLog("interface_log.txt");
            } catch (Exception ex) {
                Tracer.Error(ex);
                ResetForError("btnViewWebsiteLogs_Click", ex, "when opening the website log");
            }
        }

        protected void btnShowUpgrades_Click(object sender, EventArgs e) {
            OpenExternalWebsite(SPGlobalVariables.SPConfig["BrimelorUpdates"]);
        }

        /// <summary>
        /// Forwards the same sender and arguments to the task status handler.
        /// </summary>
        protected void hidbtnTaskStatus_Click(object sender, ImageClickEventArgs e) {
            btnTaskStatus_Click(sender, e);
        }


        /// <summary>
        /// Uses the same dialogue-file pattern as OpenExternalWebsite, but writes the fixed command
        /// "savelicence,file".
        /// </summary>
        protected void btnSaveLicenceToFile_Click(object sender, EventArgs e) {
            try {
                Tracer.Trace("()");
                hidFade.Value = "True";
                if (IsSystemTrayRunning()) {
                    try {
                        // Write to the dialogue file to let System Tray know to call the function
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt"))) {
                            file.Write("savelicence,file");
                            Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt") + " = savelicence,file");
                        }
                    } catch (Exception ex) {
                        Tracer.Error(ex);
                        throw new WriteToFileException(ex.Message, ex.InnerException);
                    }
                } else {
                    throw new SystemTrayNotRunningException("The save licence facility is not available when the system tray is not running.Please launch the system tray and try again.", null);
                }
            } catch (Exception ex) {
                Tracer.Error(ex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(ex.Message) + "');", true);
            }
        }

        /// <summary>
        /// Same dialogue-file pattern, writing the fixed command "importlicence,file" for the tray
        /// to act on.
        /// </summary>
        protected void btnImportLicenceFile_Click(object sender, EventArgs e) {
            try {
                Tracer.Trace("()");
                hidFade.Value = "True";
                if (IsSystemTrayRunning()) {
                    try {
                        // Write to the dialogue file to let System Tray know to call the function
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt"))) {
                            file.Write("importlicence,file");
                            Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt") + " = importlicence,file");
                        }
                    } catch (Exception ex) {
                        Tracer.Error(ex);
                        throw new WriteToFileException(ex.Message, ex.InnerException);
                    }
                } else {
                    throw new SystemTrayNotRunningException("The import licence facility is not available when the system tray is not running.Please launch the system tray and try again.", null);
                }
            } catch (Exception ex) {
                Tracer.Error(ex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(ex.Message) + "');", true);
            }
        }




        protected void ddTriggerChoice_PreRender(object sender, EventArgs e) {
            if (ddTriggerChoice.Visible = true) {
                ShouldWeDisableTriggers();
            }
        }



        /// <summary>
        /// bool.ToString gives "True" or "False", so the tray receives "updatestartup,True" or
        /// "updatestartup,False" for the checkbox's new state.
        /// </summary>
        protected void chkAutoStart_CheckedChanged(object sender, EventArgs e) {
            try {
                Tracer.Trace("()");
                hidFade.Value = "True";
                if (IsSystemTrayRunning()) {
                    try {
                        // Write to the dialogue file to let System Tray know to call the function
                        using (System.IO.StreamWriter file = new System.IO.StreamWriter(Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt"))) {
                            file.Write("updatestartup," + chkAutoStart.Checked.ToString());
                            Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/" + WebFolders.Results + "/Dialogue_" + Session["computername"] + ".txt") + " = updatestartup," + chkAutoStart.Checked.ToString());
                        }
                    } catch (Exception ex) {
                        Tracer.Error(ex);
                        throw new WriteToFileException(ex.Message, ex.InnerException);
                    }
                } else {
                    throw new SystemTrayNotRunningException("The update start up options facility is not available when the system tray is not running.Please launch the system tray and try again.", null);
                }
            } catch (Exception ex) {
                Tracer.Error(ex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(ex.Message) + "');", true);
            }
        }


        /// <summary>
        /// Clears both hidden file lists and flags hidNewBatchJob as "true" before selecting "None"
        /// and rerunning the selection handler. The batch table is then refreshed, the details
        /// panel is shown, and focus moves to the name box.
        /// </summary>
        protected void btnNewBatchJob_Click(object sender, EventArgs e) {
            try {
                Tracer.Trace("()");

                hidBatchFileList.Value = "";
                hidBatchFileListOriginal.Value = "";

                hidNewBatchJob.Value = "true";
                ddSavedBatchJobs.Text = "None";
                ddSavedBatchJobs_SelectedIndexChanged(null, null);

                pnlBatchJobDetails.Visible = true;

                UpdateBatchJobTable();

                txtNewBatchJobName.Focus();
            } catch (Exception ex) {
                Tracer.Error(ex);
                ResetForError("btnNewBatchJob_Click", ex, "");
            }
        }


        /// <summary>
        /// Created empty with every page instance, mapping one string to another.
        /// </summary>
        public Dictionary<string, string> dicToolTips = new Dictionary<string, string>();

        /// <summary>
        /// Concatenating a member with a string uses its name, so Job_Files yields the path
        /// "~/Job_Files".
        /// </summary>
        public enum WebFolders
        {
            Job_Files,
            Logs,
            Results,
            Templates
        }

        /// <summary>
        /// Members take the values 0 to 8 in declared order, so inserting one shifts the number of
        /// every member after it.
        /// </summary>
        public enum IPOTypesEnum
        {
            FAInput_Folder,
            FAOutput_PrinterCombi,
            FAOutput_DeleteFromPending,
            FAOutput_Folder,
            FAOutput_FailedFolder,
            FAOutput_ServerBatch,
            FAInput_ServerBatch,    
            FAProcess_BatchFileSort,
            FAOutput_ConvertToPDF
        }

    }
}
