/*
 * Handles the save button on the task form: it checks every field, then either builds a new task
 * configuration or changes an existing one, and sends it to the service. The checks run top to
 * bottom and stop at the first problem by registering a browser alert and returning, so nothing is
 * written until every check has passed. The configuration is then assembled through a
 * TaskConfigurationFile object, whose watch-folder input, printer or PDF output, archive output
 * and failed-folder output are updated in turn before its XML is posted. The tray timer is stopped
 * on entry and restarted in the finally block, so every exit path restarts it and refreshes the
 * task status listing, including early returns and caught exceptions.
 */
using SilentPrintTracer;
using System;
using System.Xml;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Web.UI;
using static SilentPrintWebClient.Exceptions;
    
namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Whether the form is creating or editing is read from editTaskPanel visibility. When
        /// editing, the task is identified by the name selected in ddEditTaskList, and the name box
        /// may hold a new name for it. Errors from the service calls are caught by type below; each
        /// is traced, then either shown in a plain alert or passed to ResetForError.
        /// </summary>
        protected void btnSaveNewTask_Click(object sender, EventArgs e)
        {
            // Set before any check, so it holds this value on every path, including checks that
            // fail and return early.
            hidFade.Value = "True";
            // Stays empty for new tasks. When editing it receives the task listing XML, which is
            // checked again for an error element just before the configuration is built.
            string response = "";

            try
            {
                try
                {
                    // Paired with StartTrayTimer in the outer finally. Return statements inside
                    // try still run finally, so each early return from a failed check restarts the
                    // timer.
                    SPGlobalVariables.StopTrayTimer();

                    string newTaskName = "";
                    bool iAmEditing = false;

                    #region validate new task entries and build output dictionaries
                    //name
                    if (txtTaskName.Text.Length < 1)
                    {
                        // The empty check uses the raw text length. The character check below also
                        // runs on the untrimmed text, and trimming happens only after both pass.
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter a name for the task');", true);
                        return;
                    }
                    else
                    {
                        // Accepts only ASCII letters, digits, underscore and whitespace. For
                        // example "Daily_Run 2" passes, while "Run-2" is rejected because of the
                        // hyphen.
                        Regex code = new Regex("^[a-zA-Z0-9_\\s]*$");

                        if (!code.IsMatch(txtTaskName.Text))
                        {
                            string message = "The task name selected contains invalid characters.";
                            ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(message) + "');", true);
                            return;
                        }
                        else
                        {
                            newTaskName = txtTaskName.Text.Trim();

                            // Mode switch used throughout the method. True means the configuration
                            // of the task selected in ddEditTaskList is loaded and changed rather
                            // than created.
                            iAmEditing = editTaskPanel.Visible;

                            // check whether the task being edited is already running
                            if (iAmEditing)
                            {
                                bool taskAlreadyRunning = false;
                                XmlDocument taskDoc = new XmlDocument();

                                // Fetches the service's current task list as XML. The same string
                                // is kept in response for the error check before saving.
                                response = GetWebResponse("http_func_tasks_get", btnSaveNewTask, false, true);

                                taskDoc.LoadXml(response);
                                foreach (XmlNode tasksNode in taskDoc.DocumentElement.ChildNodes)
                                {
                                    // A node counts only if its name is task (case-insensitively),
                                    // its name element equals the selected task and it has a
                                    // running element. The first match ends the loop, and if no
                                    // task matches, taskAlreadyRunning stays false.
                                    if (tasksNode.Name.ToLower() == "task" && tasksNode["name"] != null && tasksNode["name"].InnerText == this.ddEditTaskList.Text && tasksNode["running"] != null)
                                    {
                                        // Convert.ToBoolean accepts "True" or "False" in any
                                        // letter case. Any other text throws FormatException,
                                        // which the general catch below passes to ResetForError.
                                        taskAlreadyRunning = Convert.ToBoolean(tasksNode["running"].InnerText);
                                        break;
                                    }
                                }

                                if (taskAlreadyRunning == true)
                                {
                                    string message = "You will need to stop the Tasked named'" + this.ddEditTaskList.Text + "' before attempting to save any changes.";
                                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(message) + "');", true);
                                    return;
                                }
                            }

                            // Duplicate names are checked only when creating. The comparison
                            // against SPGlobalVariables.TaskListing is exact and case-sensitive,
                            // so "Print" and "print" count as different names.
                            if (!iAmEditing)
                            {
                                // place where task name exists check is performed
                                foreach (string taskName in SPGlobalVariables.TaskListing)
                                {
                                    if (taskName == newTaskName)
                                    {
                                        string message = "A task named " + taskName + " already exists. Please use a different task name.";
                                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + CleanStringForJScriptAlert(message) + "');", true);
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    //inputs
                    string inputFolder = string.Empty;
                    // Read before the watch folder check so it is ready later for the
                    // func_var_bool_recursive variable.
                    bool includeSubFolders = chkInputSubFolders.Checked;
                    if (txtInputName.Text.Length < 1)
                    {
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please select a watch folder');", true);
                        return;
                    }
                    else
                    {
                        bool readOnly = false;
                        bool optionChange = false;
                        bool folderFound = false;
                        // The three flags come back through ref. When the check fails and readOnly
                        // is true, the method returns without raising an alert here; only the
                        // readOnly false case shows the access message.
                        if (IsPathVisibleToTheService(txtInputName.Text.Trim(), "watch folder", ref readOnly, ref optionChange, ref folderFound) == false)
                        {
                            if (readOnly == false)
                            {
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint is unable to access the folder at " + CleanStringForJScriptAlert(txtInputName.Text) + "\\n\\n" +
                                    "Please check that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                return;
                            }
                            return;
                        }
                        // Even when the folder check passes, optionChange set to true stops the
                        // save. The user sees the deselection message and must press save again
                        // with the changed file-type list.
                        if (optionChange == true)
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('The selected watch folder does not have write permissions." +
                                "<br /><br />The file extensions .zip and .pst file extensions have been deselected as they require write permission when being processed." +
                                "<br /><br />Please save the task again to confirm the changes.');", true);
                            return;
                        }
                        inputFolder = txtInputName.Text.Trim();

                        //file masks
                        int selectMaskTotal = 0;
                        // At least one checked file type is required. The same checklist is read
                        // again later to build the comma-separated mask list, which relies on this
                        // check to be non-empty.
                        foreach (ListItem fileMask in chkLstFileMaskInput.Items)
                        {
                            if (fileMask.Selected)
                            {
                                selectMaskTotal++;
                            }
                        }
                        if (selectMaskTotal < 1)
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please select at least one file type to be processed by this task');", true);
                            return;
                        }
                    }

                    //printToFile
                    string printToFileFolder = string.Empty;
                    string printerName = string.Empty;
                    string printToFileExtension = string.Empty;
                    string ignoreDuplex = string.Empty;
                    string ignoreScale = string.Empty;
                    string ignoreOrientation = string.Empty;
                    string ignoreNumberOfCopies = string.Empty;
                    string ignorePaperSource = string.Empty;
                    string ignorePaperSize = string.Empty;
                    bool overwrite = false;
                    bool printToFile = chkPrintToFile.Checked;
                    bool convertFormat = false;

                    // "Select Printer" is treated as the unselected placeholder. A printer name is
                    // required even when the task converts to PDF instead of printing.
                    if (ddPrinterList.Text == "Select Printer")
                    {
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please select a printer');", true);
                        return;
                    }
                    else
                    {
                        printerName = ddPrinterList.Text;

                        // The output mode is taken from the label text: when it reads "Output
                        // path" the task converts format. printToFile is then forced false even if
                        // its box is checked, so at most one of the two modes is active.
                        convertFormat = lblPrintToFile.Text == "Output path";

                        printToFile = chkPrintToFile.Checked && !convertFormat;
                        if (printToFile == true || convertFormat == true)
                        {
                            // outputType feeds both the alert wording and the description passed
                            // to the folder check, e.g. "pdf output folder" in convert mode.
                            string outputType = "";
                            overwrite = chkOverwrite.Checked;
                            if (printToFile == true)
                            {
                                outputType = "print to file output";
                            }
                            else
                            {
                                outputType = "pdf output";
                            }
                            if (string.IsNullOrEmpty(txtPrintToFilePath.Text))
                            {
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter a path for the " + outputType + "');", true);
                                return;
                            }

                            bool readOnly = false;
                            bool optionChange = false;
                            bool folderFound = false;
                            if (IsPathVisibleToTheService(txtPrintToFilePath.Text.Trim(), outputType + " folder", ref readOnly, ref optionChange, ref folderFound) == false)
                            {
                                if (readOnly == false)
                                {
                                    // folderFound separates a folder that exists but cannot be
                                    // written to from one that cannot be reached at all, and each
                                    // case gets its own message.
                                    if (folderFound == true)
                                    {
                                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint does not have write permissions for the folder at " + CleanStringForJScriptAlert(txtPrintToFilePath.Text) + "\\n\\n" +
                                        "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                        return;
                                    }
                                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint is unable to access the folder at " + CleanStringForJScriptAlert(txtPrintToFilePath.Text) + "\\n\\n" +
                                        "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                    return;
                                }
                                return;
                            }
                            printToFileFolder = txtPrintToFilePath.Text.Trim();

                            // Paths are compared as exact strings after trimming, so only
                            // identical text is rejected as matching the watch folder.
                            if (inputFolder == printToFileFolder)
                            {
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please ensure that the " + outputType +
                                    " folder path is different to the input folder path');", true);
                                return;
                            }
                        }
                        // The extension is required and must pass the same character rule as the
                        // task name, even when neither print-to-file nor conversion is on. It is
                        // stored in the printer variables either way.
                        printToFileExtension = txtPrintToFileExtension.Text;
                        if (string.IsNullOrEmpty(printToFileExtension))
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter an output extension');", true);
                            return;
                        }
                        else
                        {
                            Regex code = new Regex("^[a-zA-Z0-9_\\s]*$");

                            if (!code.IsMatch(printToFileExtension))
                            {
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('The output extension contains invalid characters.');", true);
                                return;
                            }
                        }

                        ignoreDuplex = ddDuplexOptions.Text.Trim();
                        // The scale choice goes through GetConfigurationVersion before it is
                        // stored, while the other dropdown values are stored as trimmed text.
                        ignoreScale = GetConfigurationVersion(ddScaleImage.Text.Trim());
                        ignoreOrientation = ddOrientation.Text.Trim();
                        ignoreNumberOfCopies = txtCopies.Text.Trim();
                        try
                        {
                            // The parse only checks the value; the copy count is kept and stored
                            // as the original string. "3" passes, while "" or "three" throw
                            // FormatException and trigger the alert below.
                            Convert.ToInt32(ignoreNumberOfCopies);
                        }
                        catch (Exception ex)
                        {
                            SilentPrintTracer.Tracer.Error(ex);
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter a valid amount for copies');", true);
                            return;
                        }
                        ignorePaperSource = ddPaperSources.Text.Trim();
                        ignorePaperSize = ddPaperSizes.Text.Trim();
                    }

                    //postProcess
                    bool moveFilesToArchive = ddPostProcessAction.Text == "Archive";
                    bool overwriteArchive = false;
                    string archiveFolder = string.Empty;
                    // The archive branch runs only when the post-process action is exactly
                    // "Archive". Otherwise archiveFolder stays empty and the archive output is
                    // deleted when the configuration is built.
                    if (moveFilesToArchive == true)
                    {
                        archiveFolder = txtArchiveName.Text.Trim();

                        if (txtArchiveName.Text.Trim().Length < 1)
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter an archive folder path');", true);
                            return;
                        }

                        bool readOnly = false;
                        bool optionChange = false;
                        bool folderFound = false;
                        if (IsPathVisibleToTheService(txtArchiveName.Text.Trim(), "archive folder", ref readOnly, ref optionChange, ref folderFound) == false)
                        {
                            if (readOnly == false)
                            {
                                if (folderFound == true)
                                {
                                    ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint does not have write permissions for the folder at " + CleanStringForJScriptAlert(txtArchiveName.Text) + "\\n\\n" +
                                    "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                    return;
                                }
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint is unable to access the folder at " + CleanStringForJScriptAlert(txtArchiveName.Text) + "\\n\\n" +
                                    "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                return;
                            }
                            return;
                        }
                        archiveFolder = txtArchiveName.Text.Trim();
                        // The archive overwrite flag comes from chkOverwriteOutput. chkOverwrite
                        // belongs to the print-to-file or PDF output.
                        overwriteArchive = chkOverwriteOutput.Checked;

                        if (inputFolder == archiveFolder)
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please ensure that the archive folder path is different to the input folder path');", true);
                            return;
                        }
                    }
                    // The failed folder is required for every task, unlike the archive folder. It
                    // goes through the same folder check and the same comparison with the input
                    // path.
                    string failedFolder = string.Empty;
                    if (txtFailedFolder.Text.Trim().Length < 1)
                    {
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please enter a failed folder path');", true);
                        return;
                    }

                    bool failedFolderReadOnly = false;
                    bool failedFolderOptionChange = false;
                    bool failedFolderFound = false;
                    if (IsPathVisibleToTheService(txtFailedFolder.Text.Trim(), "failed folder", ref failedFolderReadOnly, ref failedFolderOptionChange, ref failedFolderFound) == false)
                    {
                        if (failedFolderReadOnly == false)
                        {
                            if (failedFolderFound == true)
                            {
                                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint does not have write permissions for the folder at " + CleanStringForJScriptAlert(txtFailedFolder.Text) + "\\n\\n" +
                                "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                                return;
                            }
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('SilentPrint is unable to access the folder at " + CleanStringForJScriptAlert(txtFailedFolder.Text) + "\\n\\n" +
                                "Please ensure that the folder is accessible and that SilentPrint has permission to write to it.');", true);
                            return;
                        }
                        return;
                    }
                    failedFolder = txtFailedFolder.Text.Trim();
                    bool overwriteFailed = chkOverwriteFailed.Checked;

                    if (inputFolder == failedFolder)
                    {
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('Please ensure that the failed folder path is different to the input folder path');", true);
                        return;
                    }

                    bool startTheTask = true;
                    // The initial true is replaced at once; the checkbox alone decides the start
                    // flag posted with the task.
                    startTheTask = chkStartTaskOnCreate.Checked;

                    #endregion validate new task entries and build output dictionaries

                    #region send the new job to the service
                    // Only editing fills response, so this check runs just for edits. A root
                    // element named error (any case) with a message child is raised as
                    // WebResponseException and handled by ResetForError.
                    if (response.Length > 0)
                    {
                        XmlDocument errorDoc = new XmlDocument();
                        errorDoc.LoadXml(response);
                        if (errorDoc.DocumentElement.Name.ToLower() == "error" && errorDoc.DocumentElement["message"] != null)
                        {
                            throw new WebResponseException(errorDoc.DocumentElement["message"].InnerText, null);
                        }
                    }
                    // When editing, the configuration is opened under the old name from the
                    // dropdown, because the task may be renamed below. newTask converts to true
                    // only when creating.
                    string _taskName = !iAmEditing ? newTaskName : this.ddEditTaskList.Text;

                    int newTask = iAmEditing ? 0 : 1;

                    TaskConfigurationFile processConfig = new TaskConfigurationFile(_taskName, newTask != 0, false, false);

                    // Section that edits the ServiceTaskName files as we are editing
                    if (iAmEditing && newTaskName != this.ddEditTaskList.Text)
                    {
                        // A rename rewrites the task name and the folder references in the inputs,
                        // processes and outputs sections. Afterwards newTaskName is set back to
                        // the pre-edit name, so every later call that takes newTaskName uses the
                        // name held in ddEditTaskList.
                        processConfig.UpdateTaskName(newTaskName, false);

                        string[] processesFolders = { "inputs", "processes", "outputs" };
                        processConfig.UpdateProcessFoldersToNewTaskName(processesFolders, newTaskName, false, true);
                        processConfig.UpdateSourceToNewTaskName(processesFolders, newTaskName, true, ddEditTaskList.Text);

                        newTaskName = this.ddEditTaskList.Text;
                    }

                    string fileMasks = "";
                    foreach (ListItem li in chkLstFileMaskInput.Items)
                    {
                        if (li.Selected)
                        {

                            fileMasks = fileMasks + li.Text + ",";
                        }
                    }
                    // Each selected item is appended with a trailing comma, which is removed
                    // before splitting. With items X and Y checked, "X,Y," becomes "X,Y" and then
                    // {"X","Y"}. The earlier mask count keeps the string from being empty here.
                    if (fileMasks.Substring(fileMasks.Length - 1, 1) == ",")
                    {
                        fileMasks = fileMasks.Substring(0, fileMasks.Length - 1);
                    }
                    string[] fileMaskArray = fileMasks.Split(',');

                    // Each row holds the variable name, its value, its type from the config, a
                    // comparison operator and a joiner. Day and time values are filled only for
                    // the matching trigger choice, otherwise "". The joiner is "AND" only when the
                    // choice is "Day / Time" and the day number is not -1. For example, "Day /
                    // Time" with day 3 at 09:30 joins both rows with AND, while "Time" alone gives
                    // an empty day value and OR.
                    string[,] triggerValues = {
                        { "func_var_day_of_week", ddTriggerChoice.Text == "Day" || ddTriggerChoice.Text == "Day / Time"? ReturnDayOfWeekNumber(ddDayOfWeek.Text).ToString(): "",
                            processConfig.GetVariableType("func_var_day_of_week", "FAInput_Folder", "triggers"), "EQUALS",  ReturnDayOfWeekNumber(ddDayOfWeek.Text).ToString() != "-1"
                            && ddTriggerChoice.Text == "Day / Time" ? "AND" : "OR" },
                        { "func_var_time", ddTriggerChoice.Text == "Time" || ddTriggerChoice.Text == "Day / Time"? this.triggerHour.Text + ":" + this.triggerMinute.Text: "",
                            processConfig.GetVariableType("func_var_time", "FAInput_Folder", "triggers"), "GREATER_THAN_OR_EQUAL",  ReturnDayOfWeekNumber(ddDayOfWeek.Text).ToString() != "-1"
                            && ddTriggerChoice.Text == "Day / Time" ? "AND" : "OR" },
                        {"func_var_file_limit", txtNumberOfFiles.Text, processConfig.GetVariableType("func_var_file_limit", "FAInput_Folder", "triggers"), "GREATER_THAN_OR_EQUAL", "OR"},
                        {"func_var_file_name", txtFileTrigger.Text, processConfig.GetVariableType("func_var_file_name", "FAInput_Folder", "triggers"), "CONTAINS", "OR"}
                    };

                    // Variable rows use the same five-column shape but leave the operator and
                    // joiner columns empty.
                    string[,] variableValues = {
                        { "func_var_bool_recursive", includeSubFolders?"True": "False",
                            processConfig.GetVariableType("func_var_bool_recursive", "FAInput_Folder", "variables"), "",  "" }
                    };

                    // The watch-folder input is updated in place rather than created, for both new
                    // and edited tasks.
                    processConfig.UpdateExistingInput("FAInput_Folder", "Watch Folder", newTaskName, inputFolder, fileMaskArray, triggerValues, variableValues);

                    // The current counts of printer and PDF outputs decide below whether each one
                    // is updated, created or deleted.
                    int printCombi = processConfig.HowManyIPOInstances(newTaskName, "FAOutput_PrinterCombi", GetIPORealName("FAOutput_PrinterCombi"));
                    int convertPDF = processConfig.HowManyIPOInstances(newTaskName, "FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"));

                    // The printer variables are built once and used by both printer branches
                    // below. In convert mode they are not applied.
                    string[,] variableValues1 = {
                        {
                            "func_var_string_print_to_file_ext", printToFileExtension, processConfig.GetVariableType("func_var_string_print_to_file_ext", "FAOutput_PrinterCombi", "variables"), "", ""
                        },
                        { "func_var_int_print_copies", ignoreNumberOfCopies, processConfig.GetVariableType("func_var_int_print_copies", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_bool_print_to_file", printToFile?"True": "False", processConfig.GetVariableType("func_var_bool_print_to_file", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_string_print_to_file_path", printToFileFolder, processConfig.GetVariableType("func_var_string_print_to_file_path", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_duplex_print_duplex", ignoreDuplex, processConfig.GetVariableType("func_var_duplex_print_duplex", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_enum_scale", ignoreScale, processConfig.GetVariableType("func_var_enum_scale", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_string_print_paper_source_main", ignorePaperSource, processConfig.GetVariableType("func_var_string_print_paper_source_main", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_enum_orientation", ignoreOrientation, processConfig.GetVariableType("func_var_enum_orientation", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_bool_overwrite", overwrite?"True": "False", processConfig.GetVariableType("func_var_bool_overwrite", "FAOutput_PrinterCombi", "variables"), "", "" },
                        { "func_var_string_print_paper_size", ignorePaperSize, processConfig.GetVariableType("func_var_string_print_paper_size", "FAOutput_PrinterCombi", "variables"), "", "" }
                    };

                    // we are only updating printerCombi ouputname when we are not converting the format
                    if (!convertFormat)
                    {
                        // When a printer output exists, any PDF output is removed so the task
                        // keeps only the printer path.
                        if (printCombi > 0)
                        {
                            if (convertPDF > 0)
                            {
                                processConfig.DeleteIPO("FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"));
                            }

                            int howManyCombi = 0;
                            int combinr = 0;

                            // Searches the names base, base_1, base_2 and so on, up to printCombi,
                            // and keeps the first one that exists. For example, with printCombi 1
                            // and only base_1 present, i = 0 finds none, i = 1 finds it, and
                            // combinr becomes 1. If none match, combinr stays 0 and the unsuffixed
                            // name is used.
                            for (int i = 0; i < printCombi + 1; i++)
                            {
                                howManyCombi = processConfig.HowManyIPOInstances(newTaskName, IPOTypesEnum.FAOutput_PrinterCombi.ToString(), GetIPORealName(IPOTypesEnum.FAOutput_PrinterCombi.ToString()) + (i > 0 ? "_" + i.ToString() : ""));
                                if (howManyCombi > 0)
                                {
                                    combinr = i;
                                    break;
                                }
                            }

                            processConfig.UpdateExistingOutput("FAOutput_PrinterCombi", GetIPORealName(IPOTypesEnum.FAOutput_PrinterCombi.ToString() + (combinr > 0 ? "_" + combinr.ToString() : "")), newTaskName, printerName, null, null, variableValues1);
                            // The batch summary setting is applied only in this branch, where a
                            // printer output already existed.
                            processConfig.UpdatePrintBatchSummarySheet(newTaskName, chkPrintBatchSummary.Checked);
                        }
                        else
                        {
                            if (convertPDF > 0)
                            {
                                processConfig.DeleteIPO("FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"));
                            }
                            // With no printer output yet, a new node is created, its folder
                            // references in the outputs section are set to the task name, and it
                            // is then filled under the name "Printer".
                            processConfig.CreateNewIPONode(newTaskName, "FAOutput_PrinterCombi", GetIPORealName("FAOutput_PrinterCombi"), false, false);
                            string[] outputFolders = { "outputs" };
                            processConfig.UpdateProcessFoldersToNewTaskName(outputFolders, newTaskName, false, false);
                            processConfig.UpdateExistingOutput("FAOutput_PrinterCombi", "Printer", newTaskName, printerName, null, null, variableValues1);
                        }
                    }
                    else
                    {
                        // Convert mode removes the printer output and then removes one PDF output.
                        // For example, convertPDF 1 becomes 0 after the delete, so a new PDF node
                        // is created with the source path and overwrite flag. With convertPDF 2,
                        // one remains and no new node is added.
                        if (printCombi > 0)
                        {
                            processConfig.DeleteIPO("FAOutput_PrinterCombi", GetIPORealName("FAOutput_PrinterCombi"));
                        }
                        if (convertPDF > 0)
                        {
                            processConfig.DeleteIPO("FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"));
                            convertPDF--;
                        }
                        if (convertPDF < 1)
                        {
                            processConfig.CreateNewIPONode(newTaskName, "FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"), false, false);
                            processConfig.UpdateSingleVariableValue("FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"), null, "source", txtPrintToFilePath.Text, false, false);

                            processConfig.UpdateSingleVariableValue("FAOutput_ConvertToPDF", GetIPORealName("FAOutput_ConvertToPDF"), new string[1] { "variables" }, "func_var_bool_overwrite", chkOverwrite.Checked ? "True" : "False", false, true);
                        }
                    }
                    if (moveFilesToArchive)
                    {
                        // Archive outputs are counted with an empty real name. A count above zero
                        // updates the existing "Archive" output; otherwise the node is created
                        // first and then filled the same way.
                        int countArchive = processConfig.HowManyIPOInstances(newTaskName, "FAOutput_Folder", "");
                        string[,] variableValuesArchive = {
                            {
                                "func_var_bool_overwrite", overwriteArchive?"True": "False", processConfig.GetVariableType("func_var_bool_overwrite", "FAOutput_Folder", "variables"), "", ""
                            }
                        };
                        if (countArchive > 0)
                        {
                            processConfig.UpdateExistingOutput(" FAOutput_Folder", "Archive", newTaskName, archiveFolder, null, null, variableValuesArchive);
                        }
                        else
                        {
                            processConfig.CreateNewIPONode(newTaskName, "FAOutput_Folder", "FAOutput_Folder", false, true);
                            processConfig.UpdateExistingOutput(" FAOutput_Folder", "Archive", newTaskName, archiveFolder, null, null, variableValuesArchive);
                        }
                    }
                    else
                    {
                        // Turning archiving off deletes the archive output, whether or not one
                        // exists.
                        processConfig.DeleteIPO("FAOutput_Folder", "Archive");
                    }

                    string[,] variableValuesFailedFolder = {
                        {
                            "func_var_bool_overwrite", overwriteFailed?"True": "False", processConfig.GetVariableType("func_var_bool_overwrite", "FAOutput_FailedFolder", "variables"), "", ""
                        }
                    };

                    // The failed-files output is always updated in place with the checked folder
                    // and its overwrite flag.
                    processConfig.UpdateExistingOutput("FAOutput_FailedFolder", "Failed Files", newTaskName, failedFolder, null, null, variableValuesFailedFolder);

                    // method to update our sort order
                    if (!iAmEditing)
                    {
                        // New tasks keep the default order unless another is chosen. Edits always
                        // write the selection, so switching back to "Default" is stored as well.
                        if (ddNewTaskInputOrder.SelectedItem.Text != "Default")
                        {
                            processConfig.UpdateTaskSortOrder(ddNewTaskInputOrder.Text);
                        }
                    }
                    else
                    {
                        processConfig.UpdateTaskSortOrder(ddNewTaskInputOrder.Text);
                    }

                    // post this new task
                    if (editTaskPanel.Visible)
                    {
                        // Update the update time of the config file.
                        processConfig.ResetUpdateTime(this.ddEditTaskList.Text);

                        // The edit path resets the update time first, then posts under the
                        // pre-edit name from the dropdown. It passes true as the final argument,
                        // while the create path below passes false.
                        UpdateExistingTask(this.ddEditTaskList.Text, processConfig.ReturnXmlContent(), startTheTask, true);

                    }
                    else
                    {
                        // New tasks are posted under the checked name together with the
                        // configuration XML and the start choice.
                        PostNewTask(newTaskName, processConfig.ReturnXmlContent(), startTheTask, false);
                    }
                    // end send the new job to the service
                    #endregion send the new job to the service
                }
                catch (Exceptions.ServerBusyException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    // A busy server only produces an alert with the exception message, without
                    // calling ResetForError. The other exception types below all go through
                    // ResetForError.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alertBusy", "alert('" + ex.Message + "');", true);
                }
                catch (Exceptions.WebResponseException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    ResetForError("btnSaveNewTask_Click", ex, "");
                }
                catch (Exceptions.UnsuccessfulTaskCreationException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    ResetForError("btnSaveNewTask_Click", ex, "");
                }
                catch (Exceptions.UnsuccessfulTaskUpdateException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    ResetForError("btnSaveNewTask_Click", ex, "");
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    // Catches anything else, including FormatException from the running flag and
                    // XML errors from LoadXml. The specific exception types must stay above this
                    // clause to be reached.
                    ResetForError("btnSaveNewTask_Click", ex, "");
                }
            }
            finally
            {
                // Runs after every return and exception above, refreshing the task list before the
                // timer restarts.
                UpdateTasksStatusListing(true);
                SPGlobalVariables.StartTrayTimer();
            }
        }
    }
}
