/*
 * Drives the advanced task editor page: a tree of a task's inputs, outputs and processes, the
 * detail fields of the selected item, task and item cloning and deletion, variable rows,
 * folder-browse requests and the logging level. Most handlers read the task being edited from
 * Session["AdvancedTaskConfig"], change it through its methods, then rebuild the affected
 * controls. The variable grid's rows are kept in Session["CurrentVariableTable"], and the
 * templates for new variables are cached in Session under "variable type|IPO type" keys. Handlers
 * often call each other directly with null arguments to reuse a refresh, such as
 * ddAdvEditorTaskList_SelectedIndexChanged to reload a task. Errors are sorted by type:
 * busy-server errors raise an alert, an expired session goes to ResetControlsForSessionException,
 * and anything else goes to ResetForError.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Xml.XPath;
using System.Xml.Linq;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Recovers the page after the session copy of the task is lost. For the advanced editor
        /// panel it disables every edit control and then enables only the controls used to create a
        /// new task or open an existing one, so the user can reload a task. Any other panel ID
        /// skips that reset. In every case the message is shown as an alert and contentPanel is
        /// refreshed.
        /// </summary>
        private void ResetControlsForSessionException(string message, string activePanelID)
        {
            if (activePanelID == "advEditorPanel")
            {
                // The order matters. If the broad disable ran after the selective enables below,
                // it would switch them off again and leave the panel unusable.
                DisableAdvanceEditControls();
                btnAdvEditorCreateNewTask.Enabled = true;
                txtAdvEditorNewTaskname.Enabled = true;
                btnAdvEditorSubmitNewTaskName.Enabled = true;
                btnAdvEditorEditTask.Enabled = true;
                ddAdvEditorTaskList.Enabled = true;
            }
            // Registering the script against contentPanel ties the alert to that panel's partial
            // update, so it runs on the asynchronous postback that refreshes the panel.
            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + message + "');", true);
            contentPanel.Update();
        }

        /// <summary>
        /// Fills the item detail controls from the clicked tree node. Only nodes that have a parent
        /// (the items under the category headings) are handled, and clicking a heading does
        /// nothing. The item kind comes from the heading text: a parent called "Inputs" lowercases
        /// to "inputs", so the kind becomes "input". SelectTaskTreeIPONode also calls this handler
        /// after selecting a node in code.
        /// </summary>
        protected void TaskTreeView_SelectedNodeChanged(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                // Every editing handler needs the loaded task held in session. If it has expired,
                // the handler throws SessionVariableException, and the matching catch below resets
                // the panel so the task can be reloaded.
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                }

                string strIPONodeType = "";
                string strIPONodeParentType = "";

                TreeNode selectedNode = null;
                try
                {
                    selectedNode = TaskTreeView.SelectedNode;
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exception("An error occurred when storing the task tree selected node");
                }
                // Heading nodes sit at the root and have no parent, so selecting one leaves the
                // detail fields unchanged.
                if (selectedNode.Parent != null)
                {
                    strIPONodeParentType = selectedNode.Parent.Text.ToLower();
                    // The three checks run in sequence and do not stop at the first match, so a
                    // heading containing more than one keyword takes the last one that matches. A
                    // heading containing none of them leaves the kind as an empty string.
                    if (strIPONodeParentType.LastIndexOf("inputs") != -1) strIPONodeType = "input";
                    if (strIPONodeParentType.LastIndexOf("outputs") != -1) strIPONodeType = "output";
                    if (strIPONodeParentType.LastIndexOf("processes") != -1) strIPONodeType = "process";
                    SilentPrintTracer.Tracer.Trace("IPO types = " + strIPONodeType);
                    // The type dropdown is rebuilt for this kind first. Then the node's text
                    // becomes the item name, and the type that the configuration stores for that
                    // name is selected in the dropdown.
                    UpdateIPOTypeDropDown(strIPONodeType);
                    txtAdvEditorIPOName.Text = selectedNode.Text;
                    ddAdvEditorIPOType.Text = taskConfigFile.ReturnIPOTypeName(txtAdvEditorIPOName.Text);
                    // The printer-combination output takes its source from a list of printers, not
                    // from free text. The text box is hidden and the dropdown is filled and shown
                    // in its place.
                    if (ddAdvEditorIPOType.Text == "FAOutput_PrinterCombi")
                    {
                        txtAdvEditorIPOSource.Visible = false;
                        PrinterList(ddAdvEditorIPOSource);
                        try
                        {
                            // If the stored source cannot be looked up or selected in the printer
                            // list, the catch falls back to the first entry in the list.
                            ddAdvEditorIPOSource.Text = taskConfigFile.ReturnIPOSource(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text);
                        }
                        catch
                        {
                            ddAdvEditorIPOSource.SelectedIndex = 0;
                        }
                        ddAdvEditorIPOSource.Visible = true;
                    }
                    else
                    {
                        txtAdvEditorIPOSource.Visible = true;
                        // Clearing the items stops an earlier printer list from lingering once a
                        // non-printer item is shown.
                        ddAdvEditorIPOSource.Items.Clear();
                        ddAdvEditorIPOSource.Visible = false;
                    }
                    txtAdvEditorIPOProcessFolder.Text = taskConfigFile.ReturnIPOProcessingFolder(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text);
                    // The source text box is filled in both branches. For printer outputs it is
                    // hidden but still holds the stored value.
                    txtAdvEditorIPOSource.Text = taskConfigFile.ReturnIPOSource(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text);
                    // Reuses the file-match variables handler to refresh the variables for the
                    // newly shown item, then enables the item editing controls.
                    btnFileMatchVariables_Click(null, null);
                    EnableDisableAdvancedIPOControls(true, false);
                    contentPanel.Update();
                }
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exceptions.SessionVariableException SessionEx)
            {
                SilentPrintTracer.Tracer.Error(SessionEx);
                ResetControlsForSessionException(SessionEx.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("TaskTreeView_SelectedNodeChanged", ex, "when selecting a task node");
            }
        }

        /// <summary>
        /// Creates a new task from the typed name. An empty name or the placeholder "Task name
        /// here" is rejected, and so is any name already in the task list. A new configuration is
        /// then built, its XML is posted, and the normal edit flow is replayed so the task opens as
        /// if the user had picked it.
        /// </summary>
        protected void btnAdvEditorSubmitNewTaskName_Click(object sender, System.EventArgs e)
        {
            // The task list is hidden and hidFade is set before validation, so both take effect
            // even when the name is rejected.
            ddAdvEditorTaskList.Visible = false;
            hidFade.Value = "True";
            string taskName = txtAdvEditorNewTaskname.Text;
            try
            {
                if (string.IsNullOrEmpty(taskName) || taskName == "Task name here")
                {
                    throw new Exceptions.InvalidTaskNameException("'" + taskName + "' is not a valid task name", null);
                }
                List<string> existingTaskList = GetTaskList(btnAdvEditorSubmitNewTaskName);
                foreach (string existingTask in existingTaskList)
                {
                    // The == comparison is ordinal and case-sensitive, so "Report" is accepted
                    // when only "report" exists.
                    if (existingTask == taskName) throw new Exceptions.InvalidTaskNameException(taskName + " already exists. Please enter a unique task name", null);
                }
                TaskConfigurationFile newTaskConfigFile = new TaskConfigurationFile(taskName, true, false, false);
                string newTaskXMLData = newTaskConfigFile.ReturnXmlContent();
                PostNewTask(taskName, newTaskXMLData, false, true);
                // Replays the steps a user would take: press the edit button, pick the new name in
                // the task list, and run the list's change handler so the new task loads into the
                // tree.
                btnAdvEditorEditTask_Click(null, null);
                ddAdvEditorTaskList.Text = taskName;
                ddAdvEditorTaskList_SelectedIndexChanged(null, null);
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exceptions.InvalidTaskNameException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // The message contains the name the user typed, so it is passed through
                // CleanStringForJScriptAlert before it goes into the alert script.
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(ex.Message) + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorSubmitNewTaskName", ex, "when attempting to create a new advanced task");
            }
        }

        /// <summary>
        /// Asks the system tray to show a folder dialog for the item's source. The request is a
        /// text file under ~/Results named after the session's computer name. For example, computer
        /// "PC01" with result ID "7" produces Dialogue_PC01.txt containing "iposource,7".
        /// resultsTimer is then enabled so the page can poll for the answer. If the tray is not
        /// running, the user is told instead.
        /// </summary>
        protected void btnAdvEditorBrowseIPOSourceFolder_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (IsSystemTrayRunning())
                {
                    btnFileMatchVariables_Click(null, null);
                    DisableAdvanceEditControls();
                    // Use appended unique ID to identify what dialogue result file is required
                    using (StreamWriter listResult = new StreamWriter(Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt")))
                    {
                        listResult.Write("iposource," + hidResultsFileID.Value);
                        SilentPrintTracer.Tracer.Trace("Written to dialogue.txt file at " + Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt") + ": iposource," + hidResultsFileID.Value);
                    }
                    // The timer is only enabled after the using block has closed the file, so the
                    // request is fully written before polling begins.
                    resultsTimer.Enabled = true;
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorBrowseIPOSourceFolder_Click", ex, "when browsing for an IPO source folder");
            }
        }

        /// <summary>
        /// Works the same way as the source browse handler but writes the keyword "processfolder".
        /// The keyword is what tells the reply apart as a processing-folder choice.
        /// </summary>
        protected void btnAdvEditorBrowseIPOProcessFolder_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (IsSystemTrayRunning())
                {
                    btnFileMatchVariables_Click(null, null);
                    DisableAdvanceEditControls();
                    using (StreamWriter listResult = new StreamWriter(Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt")))
                    {
                        // Use appended unique ID to identify what dialogue result file is required
                        listResult.Write("processfolder," + hidResultsFileID.Value);
                        SilentPrintTracer.Tracer.Trace("Written to dialogue.txt file at " + Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt") + ": processfolder," + hidResultsFileID.Value);
                    }
                    resultsTimer.Enabled = true;
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorBrowseIPOProcessFolder_Click", ex, "when browsing for an IPO process folder");
            }
        }

        /// <summary>
        /// Selects an item node in code and loads its details. The search looks through the
        /// top-level headings whose lowercased text contains strIPOType, then for a child whose
        /// text equals strIPOName exactly. Only the first match is selected, and blnResult turning
        /// false stops the outer loop. Any failure is rethrown as a plain Exception carrying the
        /// original message and inner exception, so callers receive it in their general catch.
        /// </summary>
        private void SelectTaskTreeIPONode(string strIPOType, string strIPOName)
        {
            try
            {
                bool blnResult = true;
                foreach (TreeNode parentNode in TaskTreeView.Nodes)
                {
                    if (!blnResult) break;
                    // Heading text is lowercased before the substring test, so strIPOType has to
                    // be given in lower case to match.
                    if (parentNode.Text.ToLower().LastIndexOf(strIPOType) != -1)
                    {
                        foreach (TreeNode IPONode in parentNode.ChildNodes)
                        {
                            if (IPONode.Text == strIPOName)
                            {
                                IPONode.Select();
                                // Node.Select() does not raise the tree's change event on the
                                // server, so the handler is called directly to fill the detail
                                // controls.
                                TaskTreeView_SelectedNodeChanged(null, System.EventArgs.Empty);
                                blnResult = false;
                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Stores the printer chosen for a printer-type item as that item's "source" value in the
        /// session configuration. The "Select Printer" prompt entry is ignored, so choosing the
        /// prompt changes nothing.
        /// </summary>
        protected void ddAdvEditorIPOSource_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (ddAdvEditorIPOSource.Text != "Select Printer")
                {
                    TaskConfigurationFile taskConfigFile = null;
                    if (Session["AdvancedTaskConfig"] != null)
                    {
                        taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                    }
                    else
                    {
                        throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                    }
                    taskConfigFile.UpdateSingleVariableValue(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, null, "source", ddAdvEditorIPOSource.Text, false, false);
                }
            }
            catch (Exceptions.SessionVariableException SessionEx)
            {
                SilentPrintTracer.Tracer.Error(SessionEx);
                ResetControlsForSessionException(SessionEx.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                ResetForError("ddAdvEditorIPOSource_SelectedIndexChanged", ex, "when selecting a printer in advanced edit mode");
            }
        }

        /// <summary>
        /// The clone button has two modes, chosen by its caption. With "Clone Task" it only
        /// switches the panel into clone mode. Otherwise it validates the new name, clones the
        /// loaded task under that name, refreshes the status listing and opens the clone. The outer
        /// finally refreshes contentPanel on every path, including the error paths.
        /// </summary>
        protected void btnAdvEditorCloneTask_Click(object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    hidFade.Value = "True";
                    // Everything is disabled first. In the first mode, ShowTaskCloneControls then
                    // re-enables only the name box and the two clone buttons.
                    DisableAdvanceEditControls();
                    if (btnAdvEditorCloneTask.Text == "Clone Task")
                    {
                        ShowTaskCloneControls();
                    }
                    else
                    {
                        string taskName = txtAdvEditorTaskName.Text;
                        // Rejects an empty name and the placeholder text that
                        // ShowTaskCloneControls puts in the box.
                        if (string.IsNullOrEmpty(taskName) || taskName == "Enter cloned task name here")
                        {
                            throw new Exceptions.InvalidTaskNameException("Please select a valid task name", null);
                        }
                        List<string> existingTaskList = GetTaskList(btnAdvEditorCloneTask);
                        foreach (string existingTask in existingTaskList)
                        {
                            if (txtAdvEditorTaskName.Text == existingTask) throw new Exceptions.InvalidTaskNameException(taskName + " already exists. Please select a different task name", null);
                        }
                        TaskConfigurationFile taskConfigFile = null;
                        if (Session["AdvancedTaskConfig"] != null)
                        {
                            taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                        }
                        else
                        {
                            throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                        }
                        // CloneMe works on the task currently loaded in session, so the clone
                        // starts from that task's current state.
                        taskConfigFile.CloneMe(taskName, true);
                        UpdateTasksStatusListing(false);
                        string strMessage = txtAdvEditorTaskName.Text + " has been succesfully created";
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(strMessage) + "');", true);
                        // Resets the panel, then selects the new name and runs the list's change
                        // handler so the clone opens in the editor.
                        ResetAdvEditorPanel();
                        ddAdvEditorTaskList.Text = taskName;
                        ddAdvEditorTaskList_SelectedIndexChanged(null, null);
                        ddAdvEditorTaskList.Visible = true;
                    }
                }
                catch (Exceptions.ServerBusyException Busyex)
                {
                    SilentPrintTracer.Tracer.Error(Busyex);
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
                }
                catch (Exceptions.InvalidTaskNameException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    // After a bad name, clone mode is restored so the user can try again. This
                    // also puts the placeholder back in the name box.
                    ShowTaskCloneControls();
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');", true);
                }
                catch (Exceptions.TaskRenamedException RenEx)
                {
                    SilentPrintTracer.Tracer.Error(RenEx);
                    // The exception message carries two parts split by '|': index 0 is the name
                    // the task ended up with, and index 1 is the text to show. "Copy_2|Renamed"
                    // selects Copy_2 and alerts "Renamed". A message without '|' would make
                    // exMessage[1] throw.
                    string[] exMessage = RenEx.Message.Split('|');
                    UpdateTasksStatusListing(false);
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(exMessage[1]) + "');", true);
                    ResetAdvEditorPanel();
                    ddAdvEditorTaskList.Text = exMessage[0];
                    ddAdvEditorTaskList_SelectedIndexChanged(null, null);
                }
                catch (Exceptions.SessionVariableException SessionEx)
                {
                    SilentPrintTracer.Tracer.Error(SessionEx);
                    ShowTaskCloneControls();
                    ResetControlsForSessionException(SessionEx.Message, "advEditorPanel");
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    ResetForError("btnAdvEditorCloneTask_Click", ex, "when attempting to clone a task in advanced edit mode");
                }
            }
            finally
            {
                contentPanel.Update();
            }
        }

        /// <summary>
        /// Puts the two task buttons into clone mode. The captions "Submit Clone" and "Clear Clone"
        /// are exactly what btnAdvEditorCloneTask_Click and btnAdvEditorDeleteTask_Click test to
        /// pick their branch. The name box is made editable and reset to the placeholder, which the
        /// clone handler rejects as a name.
        /// </summary>
        private void ShowTaskCloneControls()
        {
            txtAdvEditorTaskName.Text = "Enter cloned task name here";
            txtAdvEditorTaskName.Enabled = true;
            txtAdvEditorTaskName.ReadOnly = false;
            btnAdvEditorCloneTask.Text = "Submit Clone";
            btnAdvEditorCloneTask.Enabled = true;
            btnAdvEditorDeleteTask.Text = "Clear Clone";
            btnAdvEditorDeleteTask.Enabled = true;
        }

        /// <summary>
        /// Adds another instance of the selected item's type, then rebuilds the tree and selects
        /// the new node. The new node's name is worked out before it is created: the type's real
        /// name, plus "_" and the current instance count when that count is above zero. A count of
        /// 2 for a type whose real name is "FAOutput" gives "FAOutput_2", and a count of 0 gives
        /// plain "FAOutput".
        /// </summary>
        protected void btnAdvEditorCloneIPO_Click(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                }
                string strCloneType = taskConfigFile.ReturnRealName(ddAdvEditorIPOType.Text);

                // The count must be read before CreateNewIPONode runs. Taken afterwards, it would
                // include the new instance and point at a name one higher.
                int intInstanceNumber = taskConfigFile.HowManyIPOInstances(txtAdvEditorTaskName.Text, ddAdvEditorIPOType.Text, "");
                string strClonedNodeName = (intInstanceNumber > 0) ? strCloneType + "_" + intInstanceNumber : strCloneType;
                taskConfigFile.CreateNewIPONode(txtAdvEditorTaskName.Text, ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, true, false);
                // The tree is cleared and rebuilt from the configuration's XML so that the new
                // node exists before SelectTaskTreeIPONode searches for it.
                TaskTreeView.Nodes.Clear();
                FormatTheTaskTree(taskConfigFile.ReturnXmlContent(), "task");
                // The heading to search under is derived from the type. The node text to match is
                // the "name" variable stored for the predicted node name.
                SelectTaskTreeIPONode(taskConfigFile.ConvertIPOTypeToNodeToFind(ddAdvEditorIPOType.Text, false), taskConfigFile.ReturnSingleVariableValue(ddAdvEditorIPOType.Text, strClonedNodeName, null, "name", false));
                EnableDisableAdvancedIPOControls(true, false);
                btnFileMatchVariables_Click(null, null);
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exceptions.InvalidTaskNameException TaskNameEx)
            {
                SilentPrintTracer.Tracer.Error(TaskNameEx);
                ddAdvEditorIPOType.SelectedIndex = 0;
                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please select a valid task name');", true);
            }
            catch (Exceptions.SessionVariableException SessionEx)
            {
                SilentPrintTracer.Tracer.Error(SessionEx);
                ResetControlsForSessionException(SessionEx.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex.Message);
                ResetForError("btnAdvEditorCloneIPO_Click", ex, "when cloning an IPO");
            }
        }

        /// <summary>
        /// Writes the typed source into the current item's "source" value in the session
        /// configuration, which is the same key the printer dropdown writes. There is no
        /// SessionVariableException catch here, so an expired session ends in ResetForError.
        /// </summary>
        protected void txtAdvEditorIPOSource_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                }
                taskConfigFile.UpdateSingleVariableValue(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, null, "source", txtAdvEditorIPOSource.Text, false, false);
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("txtAdvEditorIPOSource_TextChanged", ex, "when updating the source value in advanced edit mode");
            }
        }

        /// <summary>
        /// Writes the typed processing folder into the current item's "processfolder" value. An
        /// expired session is handled by the general catch, as in the source handler.
        /// </summary>
        protected void txtAdvEditorIPOProcessFolder_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                }
                taskConfigFile.UpdateSingleVariableValue(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, null, "processfolder", txtAdvEditorIPOProcessFolder.Text, false, false);
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("txtAdvEditorIPOProcessFolder_TextChanged", ex, "when updating the process folder value in advanced edit mode");
            }
        }

        /// <summary>
        /// The delete button has two modes, chosen by its caption. "Delete Task" deletes the loaded
        /// task, refreshes the separate status panel and resets the editor. Any other caption (the
        /// "Clear Clone" set by ShowTaskCloneControls) leaves clone mode and restores normal
        /// editing of the selected task.
        /// </summary>
        protected void btnAdvEditorDeleteTask_Click(object sender, System.EventArgs e)
        {
            hidFade.Value = "True";
            try
            {
                if (btnAdvEditorDeleteTask.Text == "Delete Task")
                {
                    TaskConfigurationFile taskConfigFile = null;
                    if (Session["AdvancedTaskConfig"] != null)
                    {
                        taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                    }
                    else
                    {
                        throw new Exceptions.SessionVariableException("Task configuration file session has expired. Please re-load the task within the editor and try again", null);
                    }

                    // The text box still holds the task name after DeleteTask returns, so the
                    // success message below can use it.
                    taskConfigFile.DeleteTask(txtAdvEditorTaskName.Text);
                    UpdateTasksStatusListing(false);
                    // The task status listing sits in its own update panel, so it has to be
                    // refreshed explicitly to drop the deleted task.
                    taskStatusPanel.Update();
                    string strMessage = txtAdvEditorTaskName.Text + " has been successfully deleted";
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(strMessage) + "');", true);
                    ResetAdvEditorPanel();
                }
                else
                {
                    EnableAdvanceEditControls();
                    txtAdvEditorTaskName.ReadOnly = true;
                    txtAdvEditorTaskName.Enabled = true;
                    // Puts the selected task's name back in the read-only name box, replacing the
                    // clone placeholder, and restores the captions both buttons test.
                    txtAdvEditorTaskName.Text = ddAdvEditorTaskList.Text;
                    btnAdvEditorCloneTask.Text = "Clone Task";
                    btnAdvEditorCloneTask.Enabled = true;
                    btnAdvEditorDeleteTask.Text = "Delete Task";
                    btnAdvEditorDeleteTask.Enabled = true;
                    btnFileMatchVariables_Click(null, null);
                }
                contentPanel.Update();
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exceptions.SessionVariableException SessionEx)
            {
                SilentPrintTracer.Tracer.Error(SessionEx);
                ResetControlsForSessionException(SessionEx.Message, "advEditorPanel");
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorDeleteTask_Click", ex, "when attempting to delete a task in advanced edit mode");
            }
        }

        /// <summary>
        /// Adds one variable of the active variable type to the current item. The template comes
        /// from row 0 of a two-dimensional array of possible variables: the second dimension's
        /// length is the attribute count, and each template node's inner text becomes the new row's
        /// starting values. The row is added to the grid table held in session, a matching variable
        /// node is created in the configuration, and the grid is rebuilt.
        /// </summary>
        protected void btnAdvEditorNewVariable_Click(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    // Without a session copy, a configuration is built from the task name shown in
                    // the editor so the handler can still continue.
                    taskConfigFile = new TaskConfigurationFile(txtAdvEditorTaskName.Text, true, true, true);
                }

                DataTable dtVariables = (DataTable)Session["CurrentVariableTable"];
                XmlNode[,] allVariables;
                int intAttributeCount = 0;
                // Possible variables are cached per variable type and item type, so they are
                // computed once per session for each pair. For example, active type "A" with item
                // type "B" uses the key "A|B".
                string strPossVarKey = hidActiveVariableType.Value + "|" + ddAdvEditorIPOType.Text;
                if (Session[strPossVarKey] == null)
                {
                    allVariables = taskConfigFile.PopulateAllPossibleVariables(hidActiveVariableType.Value, ddAdvEditorIPOType.Text);
                    Session[strPossVarKey] = allVariables;
                }
                else
                {
                    allVariables = (XmlNode[,])Session[strPossVarKey];
                }
                intAttributeCount = allVariables.GetLength(1);
                DataRow newRow;
                // When no grid table is in session yet, one is created with a column for each
                // template attribute. The column name is "Variable " plus the attribute name with
                // its first letter capitalised, so "name" becomes "Variable Name".
                if (dtVariables != null)
                {
                    newRow = dtVariables.NewRow();
                }
                else
                {
                    dtVariables = new DataTable();
                    for (int columnCount = 0; columnCount < intAttributeCount; columnCount++)
                    {
                        dtVariables.Columns.Add("Variable " + allVariables[0, columnCount].Name.First().ToString().ToUpper() + allVariables[0, columnCount].Name.Substring(1));
                    }
                    newRow = dtVariables.NewRow();
                }

                XmlNode[] newAttributeList = new XmlNode[intAttributeCount];
                for (int attributeCount = 0; attributeCount < intAttributeCount; attributeCount++)
                {
                    // Column index and attribute index line up, so cell i of the new row holds the
                    // text of template attribute i.
                    newRow[attributeCount] = allVariables[0, attributeCount].InnerText;
                    newAttributeList[attributeCount] = allVariables[0, attributeCount];
                }
                dtVariables.Rows.Add(newRow);
                // The table is written back to session before the configuration is changed, so the
                // grid state already includes the new row.
                Session["CurrentVariableTable"] = dtVariables;

                taskConfigFile.CreateNewVariableNode(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value, newAttributeList);
                PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                contentPanel.Update();
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorNewVariable_Click", ex, "when attempting to add a new variable in advanced edit mode");
            }

        }

        /// <summary>
        /// Deletes the variable in the selected grid row. The hidden field holds text such as
        /// "Row3", which becomes index 3. The variable name is read from column 0 of that row in
        /// the session table, and then the configuration node, the cached table and the selection
        /// are cleared before the grid is rebuilt. The outer try catches busy errors raised inside
        /// the inner catch blocks, and its finally always refreshes contentPanel.
        /// </summary>
        protected void btnAdvEditorDeleteVariable_Click(object sender, System.EventArgs e)
        {
            try
            {
                try
                {
                    // With no row selected, or with text that is not a number once "Row" is
                    // removed, the handler throws RowSelectionException. Its catch rebuilds the
                    // grid and alerts the user without changing anything.
                    if (string.IsNullOrEmpty(hidVaribleRowSelected.Value))
                    {
                        throw new Exceptions.RowSelectionException("Please select a variable to delete", null);
                    }
                    else
                    {
                        int varRow = 0;
                        try
                        {
                            // Replace removes every "Row", and Convert.ToInt32 throws on anything
                            // left that is not numeric. The range of the index is not checked
                            // here.
                            varRow = Convert.ToInt32(hidVaribleRowSelected.Value.Replace("Row", ""));
                        }
                        catch (Exception ex)
                        {
                            SilentPrintTracer.Tracer.Error(ex);
                            throw new Exceptions.RowSelectionException("Please select a variable to delete", null);
                        }
                        TaskConfigurationFile taskConfigFile = null;
                        if (Session["AdvancedTaskConfig"] != null)
                        {
                            taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                        }
                        else
                        {
                            taskConfigFile = new TaskConfigurationFile(txtAdvEditorTaskName.Text, true, true, true);
                        }

                        var dtRowData = new DataTable();
                        if (Session["CurrentVariableTable"] != null)
                        {
                            dtRowData = (DataTable)Session["CurrentVariableTable"];
                        }
                        else
                        {
                            // Rebuilding the grid is expected to put the table back into session.
                            // If it does not, the empty table is used, and Rows[varRow] then
                            // throws into the general catch.
                            PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                            dtRowData = (DataTable)Session["CurrentVariableTable"] ?? dtRowData;
                        }
                        string strVariableName = dtRowData.Rows[varRow].ItemArray[0].ToString();
                        // Both the name and the row index are passed, so the configuration can
                        // tell apart variables with the same name.
                        taskConfigFile.DeleteVariableNode(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value, strVariableName, varRow);

                        // The cached table is cleared before the grid is rebuilt, so the rebuilt
                        // grid reflects the configuration after the deletion.
                        ClearVariableDataTable();
                        hidVaribleRowSelected.Value = "";
                        PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                    }
                }
                catch (Exceptions.ServerBusyException Busyex)
                {
                    SilentPrintTracer.Tracer.Error(Busyex);
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
                }
                catch (Exceptions.RowSelectionException RowSelEx)
                {
                    PopulateVariablesGrid(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text, hidActiveVariableType.Value);
                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + RowSelEx.Message + "');", true);
                }
                catch (Exception ex)
                {
                    ResetForError("btnAdvEditorDeleteVariable_Click", ex, "when attempting to delete a variable in advanced edit mode");
                }
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            finally
            {
                contentPanel.Update();
            }

        }

        /// <summary>
        /// Removes the selected item from the task. The task is then reloaded by selecting its name
        /// in the task list and running the list's change handler, which rebuilds the tree without
        /// the deleted item.
        /// </summary>
        protected void btnAdvEditorDeleteIPO_Click(object sender, System.EventArgs e)
        {
            try
            {
                TaskConfigurationFile taskConfigFile = null;
                if (Session["AdvancedTaskConfig"] != null)
                {
                    taskConfigFile = (TaskConfigurationFile)Session["AdvancedTaskConfig"];
                }
                else
                {
                    taskConfigFile = new TaskConfigurationFile(txtAdvEditorTaskName.Text, true, true, true);
                }
                taskConfigFile.DeleteIPO(ddAdvEditorIPOType.Text, txtAdvEditorIPOName.Text);

                ddAdvEditorTaskList.Text = txtAdvEditorTaskName.Text;
                ddAdvEditorTaskList_SelectedIndexChanged(null, null);
            }
            catch (Exceptions.ServerBusyException Busyex)
            {
                SilentPrintTracer.Tracer.Error(Busyex);
                ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + Busyex.Message + "');", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnAdvEditorDeleteIPO_Click", ex, "when attempting to delete an IPO in advanced edit mode");
            }
        }

        /// <summary>
        /// Sets the global trace level from the logging dropdown. The text is compared in lower
        /// case: "none" maps to "off", "error only" to "error", "full" to "full", and anything else
        /// to "error". The level is stored in the shared configuration and in a hidden field. The
        /// status timer is off while this runs and is switched back on in finally, even if the
        /// change fails.
        /// </summary>
        protected void ddLogTracing_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            hidFade.Value = "True";
            hidTimerTicker.Value = "True";
            // The status listing refresh runs before the try, so an exception from it is not
            // handled by this handler's catch.
            UpdateTasksStatusListing(false);
            taskStatusTimer.Enabled = false;
            try
            {
                string tracerLevel = "error";
                switch (ddLogTracing.Text.ToLower())
                {
                    case "none":
                        tracerLevel = "off";
                        break;
                    case "error only":
                        tracerLevel = "error";
                        break;
                    case "full":
                        tracerLevel = "full";
                        break;
                    default:
                        tracerLevel = "error";
                        break;
                }

                // SPConfig is shared application state, so the new level applies outside this page
                // as well.
                SPGlobalVariables.SPConfig["logLevel"] = tracerLevel;
                SilentPrintTracer.Tracer.Trace("New logging level set to " + tracerLevel);
                hidTraceLevel.Value = tracerLevel;
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("ddLogTracing_SelectedIndexChanged", ex, "when selecting the level of logging");
            }
            finally
            {
                taskStatusTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Tries to parse value as a whole number. On success it returns true and stores the number
        /// in nCovertedNumber. On failure, Convert.ToInt32 throws before the assignment, so the
        /// caller's variable keeps its old value and false is returned. For example, "42" gives
        /// true and 42, "4x" and "99999999999" (format and overflow errors) give false, and a null
        /// value gives true and 0, because Convert.ToInt32 returns 0 for a null string.
        /// </summary>
        private Boolean IsNumeric(String value, ref Int32 nCovertedNumber)
        {
            SilentPrintTracer.Tracer.Trace(value);
            Boolean result = true;
            try
            {
                nCovertedNumber = Convert.ToInt32(value);
            }
            catch
            {
                result = false;
            }
            SilentPrintTracer.Tracer.Trace("Returned " + result);
            return result;
        }
    }
}
