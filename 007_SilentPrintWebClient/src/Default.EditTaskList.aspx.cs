/*
 * Loads one saved task's configuration into the task-edit form when the user picks a task from the
 * edit drop-down. The handler makes two calls to GetWebResponse. The first reply lists the tasks,
 * and the handler reads it to learn whether the chosen task is running. The second reply is that
 * task's configuration XML, which the handler walks in a fixed order: the input folder, file
 * types, triggers, input variables, each output (printer, PDF conversion, archive folder, failed
 * folder), and finally the batch sort process. Each section logs a failure through Tracer and
 * rethrows it as an xmlConfigurationException carrying a "when extracting ..." context. The outer
 * catches hand that to ResetForError. The finally block always registers a client script that
 * enables or disables the edit controls.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.Compilation;
using System.Collections.Generic;

using System.IO;

using System.Web.Configuration;

using SilentPrintTracer;
using SilentPrintConfiguration;
using SilentPrintLicence;
using System.Resources;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        #region "Event handlers"

        /// <summary>
        /// Fills the edit panel's controls from the task XML. Several steps call other handlers on
        /// this page (ddTriggerChoice_SelectedIndexChanged, ddPrinterList_SelectedIndexChanged,
        /// chkPrintToFile_CheckedChanged, ddPostProcessAction_SelectedIndexChanged) so that
        /// dependent controls update just as if the user had changed them. Because of this, the
        /// order in which the XML is read decides the final state of the form.
        /// </summary>
        protected void ddEditTaskList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set before the try block, so the hidden field posts "True" back on every outcome of
            // this handler, including the error paths and the early returns.
            hidFade.Value = "True";
            string currentTaskSelected = String.Empty;
            // Starts false and only becomes true when the task list shows this exact task with
            // running=true. If fetching or parsing the list fails, it stays false and the finally
            // block enables editing.
            bool taskIsRunning = false;
            // Cleared only by the convert-to-PDF branch when the session's version is "Home". It
            // is read in the finally block and passed to DisableEditControls.
            bool supported = true;
            try
            {
                // The literal is the drop-down's placeholder entry. Choosing the placeholder skips
                // all loading and falls to the else branch, which hides and resets the panel.
                if (ddEditTaskList.Text != "Please select Task")
                {
                    // Clears the panel before anything is filled in, so values from a task shown
                    // earlier do not remain wherever the new task's XML lacks an element.
                    ResetNewTaskPanel();
                    #region set task name
                    currentTaskSelected = ddEditTaskList.Text;
                    #endregion set task name

                    #region check to see if this task is running
                    XmlDocument responseDocTasks = new XmlDocument();
                    // A reply that is not well-formed XML makes LoadXml throw an XmlException.
                    // None of the inner handlers catch it here, so it reaches the general catch at
                    // the bottom, which calls ResetForError with the "selecting an existing task"
                    // context.
                    responseDocTasks.LoadXml(GetWebResponse("http_func_tasks_get", btnEditTask, false, true));

                    // Scans every element under the root. Only <task> children (compared
                    // case-insensitively) are considered, and each is matched on its <name> text
                    // against the selected task.
                    foreach (XmlNode node in responseDocTasks.DocumentElement.ChildNodes)
                    {
                        if (node.Name.ToLower() == "task")
                        {
                            XmlNode nameNode = node["name"];
                            // The name comparison is exact and case-sensitive against the
                            // drop-down text. A task whose name differs only in case counts as not
                            // found, and the handler treats it as stopped.
                            if ((nameNode != null) && (nameNode.InnerText == ddEditTaskList.Text))
                            {
                                // A running flag of "true" in any letter case marks the task as
                                // running. The break stops the scan at the first running match, so
                                // a later non-matching task cannot reset the flag.
                                if ((node["running"] != null) && (node["running"].InnerText.ToLower() == "true"))
                                {
                                    taskIsRunning = true;
                                    break;
                                }
                            }
                            else
                            {
                                // A task whose name does not match resets the flag. This has no
                                // effect on the result, because a matching task that is running
                                // has already left the loop through the break above.
                                taskIsRunning = false;
                            }
                        }
                    }

                    // The same button is reused in both states and only its caption changes. It is
                    // made visible here because the placeholder branch below hides it.
                    if (taskIsRunning)
                    {
                        btnEditTaskStartStopTask.Text = "Stop";
                        btnEditTaskStartStopTask.Visible = true;
                    }
                    else
                    {
                        btnEditTaskStartStopTask.Text = "Start";
                        btnEditTaskStartStopTask.Visible = true;
                    }
                    #endregion check to see if this task is running

                    #region get task information
                    XmlDocument responseDoc = new XmlDocument();
                    // The task name is appended to the function path exactly as shown in the
                    // drop-down, with no encoding applied here. The reply is expected to have the
                    // shape root/task/inputs, root/task/outputs and root/task/processes, which the
                    // later sections index into.
                    string theResponse = GetWebResponse("http_func_config_get/" + currentTaskSelected, ddEditTaskList, false, true);
                    responseDoc.LoadXml(theResponse);
                    // The name textbox and the panel are filled before any section that can throw.
                    // A later failure hands control to ResetForError, which decides what remains
                    // on screen.
                    txtTaskName.Text = currentTaskSelected;
                    newTaskPanel.Visible = true;
                    #region input elements
                    // inputNode is set only when an input whose <name> equals the real name of the
                    // input-folder type is found. Every later input section checks it for null and
                    // does nothing when it is missing.
                    XmlNode inputsNode = null;
                    XmlNode inputNode = null;
                    #region input_folder variable
                    string IPORealName;
                    try
                    {
                        // Turns the enum member's name into the name used inside the configuration
                        // XML. The same lookup is repeated later for each output and process type
                        // before comparing against <name>.
                        IPORealName = GetIPORealName(IPOTypesEnum.FAInput_Folder.ToString());
                        inputsNode = responseDoc.DocumentElement["task"]["inputs"];
                        // A missing <task> or <inputs> element makes this line throw a
                        // NullReferenceException, which the catch below turns into a configuration
                        // error. An input without a <name> child throws in the same way on the
                        // next lines.
                        foreach (XmlNode innerNode in inputsNode.ChildNodes)
                        {
                            XmlNode nameNode = innerNode["name"];
                            // Only the first input with the matching name is used, because of the
                            // break below. Its <source> text becomes the input folder shown to the
                            // user.
                            if (nameNode.InnerText == IPORealName)
                            {
                                XmlNode sourceINode = innerNode["source"];
                                txtInputName.Text = sourceINode.InnerText;
                                inputNode = innerNode;
                                break;
                            }
                        }
                    }
                    catch (Exception exDef1Input)
                    {
                        Tracer.Error(exDef1Input);
                        // ToString is used here instead of Message, so the rethrown text includes
                        // the exception type and stack trace as well as the context suffix. For
                        // example, a task named "Invoices" gives "... - when extracting the input
                        // folder value for the task named Invoices".
                        throw new Exceptions.xmlConfigurationException(exDef1Input.ToString() + " - when extracting the input folder value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                    }
                    #endregion input_folder variable

                    #region filematches variable
                    try
                    {
                        // Unticks every extension first, so only the extensions listed in this
                        // task's XML end up selected.
                        chkLstFileMaskInput.ClearSelection();
                        if (inputNode != null)
                        {
                            // A missing <filematches> element leaves every extension unticked and
                            // raises no error.
                            XmlNode filematchesNode = inputNode["filematches"];

                            if (filematchesNode != null)
                            {
                                // Expected nesting is filematches / filematch / item, where each
                                // item has a <name> and a <value>. Only items named
                                // func_var_file_extension are used. An item without a <name>
                                // throws and is reported as a file-types error.
                                foreach (XmlNode innerNode in filematchesNode.ChildNodes)
                                {
                                    foreach (XmlNode filematchNode in innerNode.ChildNodes)
                                    {
                                        XmlNode nameNode = null;
                                        nameNode = filematchNode["name"];
                                        if (nameNode.InnerText == "func_var_file_extension")
                                        {
                                            XmlNode fileExtNode = filematchNode["value"];
                                            string fileExt = fileExtNode.InnerText;
                                            // The match is exact on the list item's display text,
                                            // so an extension value such as ".pdf" ticks only an
                                            // item whose Text is ".pdf". Values that match no item
                                            // are silently ignored.
                                            foreach (ListItem checkListItem in chkLstFileMaskInput.Items)
                                            {
                                                if (checkListItem.Text == fileExt)
                                                {
                                                    checkListItem.Selected = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exDef2Input)
                    {
                        Tracer.Error(exDef2Input);
                        throw new Exceptions.xmlConfigurationException(exDef2Input.Message + " - when extracting the file types processed" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                    }
                    #endregion filematches variable

                    #region trigger nodes
                    // Becomes true once any recognised trigger has been read. It decides between
                    // refreshing the trigger status and forcing the choice to "None".
                    bool showControlPanel = false;
                    #region more triggers
                    try
                    {
                        if (inputNode != null)
                        {
                            // Takes only the first <trigger> under <triggers>. A missing
                            // <triggers> element throws a NullReferenceException, which is
                            // reported as "extracting the trigger information". A <triggers>
                            // element with no <trigger> child gives null and leads to the "None"
                            // path.
                            XmlNode triggersNode = inputNode["triggers"]["trigger"];
                            if (triggersNode != null)
                            {

                                // Counts how many times each trigger kind has been handled. Each
                                // case breaks out immediately once its count is 1 or more, so only
                                // the first occurrence of each kind is applied and later
                                // duplicates are skipped.
                                Dictionary<string, int> activeTriggers = new Dictionary<string, int>();
                                activeTriggers.Add("func_var_day_of_week", 0);
                                activeTriggers.Add("func_var_time", 0);
                                activeTriggers.Add("func_var_file_limit", 0);
                                activeTriggers.Add("func_var_file_name", 0);
                                // These two flags let day and time triggers combine whichever
                                // comes first. Day then time, or time then day, both end with the
                                // choice "Day / Time". A lone day gives "Day" and a lone time
                                // gives "Time".
                                bool isDayTrigger = false;
                                bool isTimeTrigger = false;
                                // A trigger child without a <name> makes nameNode.InnerText throw
                                // a NullReferenceException in the switch. The general catch below
                                // reports it as "extracting the trigger variable name value".
                                foreach (XmlNode triggerNode in triggersNode.ChildNodes)
                                {
                                    //get the variable name
                                    XmlNode nameNode = null;
                                    try
                                    {
                                        nameNode = triggerNode["name"];

                                        // Each case sets the trigger choice drop-down and then
                                        // calls its change handler directly, so the matching input
                                        // rows appear. The last trigger processed decides the
                                        // final choice: a File Count or File Name trigger read
                                        // after a day or time trigger replaces it.
                                        switch (nameNode.InnerText)
                                        {
                                            case "func_var_day_of_week":
                                                if (activeTriggers["func_var_day_of_week"] >= 1) break;
                                                XmlNode dayNameNode = null;
                                                try
                                                {
                                                    dayNameNode = triggerNode["value"];
                                                    if ((dayNameNode != null) && (dayNameNode.InnerText.Length > 0))
                                                    {
                                                        // ReturnDayOfWeekString converts the stored day
                                                        // value into the text the day drop-down shows.
                                                        // Values that are empty or missing leave the
                                                        // drop-down unchanged, but the trigger is still
                                                        // counted and selected.
                                                        ddDayOfWeek.Text = ReturnDayOfWeekString(dayNameNode.InnerText);
                                                    }
                                                    if (isTimeTrigger)
                                                    {
                                                        ddTriggerChoice.Text = "Day / Time";
                                                    }
                                                    else
                                                    {
                                                        ddTriggerChoice.Text = "Day";
                                                        isDayTrigger = true;
                                                    }
                                                    // The handler is called once per trigger kind. When
                                                    // both day and time are present, it runs twice, and
                                                    // the second call uses the combined "Day / Time"
                                                    // choice.
                                                    ddTriggerChoice_SelectedIndexChanged(this, EventArgs.Empty);
                                                    showControlPanel = true;
                                                }
                                                catch (Exception exTriggerDefaultDayOfWeek)
                                                {
                                                    Tracer.Error(exTriggerDefaultDayOfWeek);
                                                    throw new Exceptions.xmlConfigurationException(exTriggerDefaultDayOfWeek.Message + " - when extracting the day of the week trigger value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                                break;
                                            case "func_var_time":
                                                if (activeTriggers["func_var_time"] >= 1) break;
                                                XmlNode timeNode = null;
                                                try
                                                {
                                                    timeNode = triggerNode["value"];
                                                    if ((timeNode != null) && (timeNode.InnerText.Length > 0))
                                                    {
                                                        // Expects a value shaped like "HH?MM" with the
                                                        // minutes starting at index 3. For example, "09:30"
                                                        // gives hour "09" and minute "30". A value shorter
                                                        // than 5 characters makes Substring throw, which is
                                                        // reported as a time-trigger error.
                                                        triggerHour.Text = timeNode.InnerText.Substring(0, 2);
                                                        triggerMinute.Text = timeNode.InnerText.Substring(3, 2);
                                                        // The hour box is given a highlight colour only when
                                                        // a stored time was loaded. A time trigger with an
                                                        // empty value keeps the default colours.
                                                        triggerHour.BackColor = System.Drawing.Color.FromArgb(81, 187, 233);
                                                        triggerHour.ForeColor = System.Drawing.Color.White;
                                                    }
                                                    // isTimeTrigger is not set in the "Day / Time"
                                                    // branch, and the day branch likewise does not set
                                                    // isDayTrigger in that branch. The combined choice
                                                    // is therefore reached only through the other flag
                                                    // set earlier.
                                                    if (isDayTrigger)
                                                    {
                                                        ddTriggerChoice.Text = "Day / Time";
                                                    }
                                                    else
                                                    {
                                                        ddTriggerChoice.Text = "Time";
                                                        isTimeTrigger = true;
                                                    }
                                                    ddTriggerChoice_SelectedIndexChanged(this, EventArgs.Empty);
                                                    showControlPanel = true;
                                                }
                                                catch (Exception exTriggerDefaultTimeOfDay)
                                                {
                                                    Tracer.Error(exTriggerDefaultTimeOfDay);
                                                    throw new Exceptions.xmlConfigurationException(exTriggerDefaultTimeOfDay.Message + " - when extracting the time trigger value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                                break;
                                            case "func_var_file_limit":
                                                // The file-limit value is copied as text with no
                                                // numeric check here. An empty value leaves the
                                                // count box as ResetNewTaskPanel left it.
                                                if (activeTriggers["func_var_file_limit"] >= 1) break;
                                                XmlNode fileLimitNode = null;
                                                try
                                                {
                                                    fileLimitNode = triggerNode["value"];
                                                    if ((fileLimitNode != null) && (fileLimitNode.InnerText.Length > 0))
                                                    {
                                                        txtNumberOfFiles.Text = fileLimitNode.InnerText;
                                                    }
                                                    // Sets the choice unconditionally, so a File Count
                                                    // trigger replaces any day or time choice made
                                                    // earlier in this loop.
                                                    ddTriggerChoice.Text = "File Count";
                                                    ddTriggerChoice_SelectedIndexChanged(this, EventArgs.Empty);
                                                    showControlPanel = true;
                                                }
                                                catch (Exception exTriggerDefaultFileLimit)
                                                {
                                                    Tracer.Error(exTriggerDefaultFileLimit);
                                                    throw new Exceptions.xmlConfigurationException(exTriggerDefaultFileLimit.Message + " - when extracting the file limit trigger value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                                break;
                                            case "func_var_file_name":
                                                if (activeTriggers["func_var_file_name"] >= 1) break;
                                                XmlNode fileNameNode = null;
                                                try
                                                {
                                                    fileNameNode = triggerNode["value"];
                                                    if ((fileNameNode != null) && (fileNameNode.InnerText.Length > 0))
                                                    {
                                                        txtFileTrigger.Text = fileNameNode.InnerText;
                                                    }
                                                    // A File Name trigger also replaces whatever choice
                                                    // was set before it. If both a file-count and a
                                                    // file-name trigger are present, whichever appears
                                                    // later in the XML decides the drop-down.
                                                    ddTriggerChoice.Text = "File Name";
                                                    ddTriggerChoice_SelectedIndexChanged(this, EventArgs.Empty);
                                                    showControlPanel = true;
                                                }
                                                catch (Exception exTriggerDefaultFileName)
                                                {
                                                    Tracer.Error(exTriggerDefaultFileName);
                                                    throw new Exceptions.xmlConfigurationException(exTriggerDefaultFileName.Message + " - when extracting the file name trigger value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                                break;
                                            // Unknown trigger names are ignored. The counter step
                                            // after the switch only increments keys that are
                                            // already in the dictionary, so unknown names are
                                            // never added to it.
                                            default:
                                                break;
                                        }
                                        //ok we were able to load the trigger; increment active trigger
                                        if (activeTriggers.ContainsKey(nameNode.InnerText))
                                            activeTriggers[nameNode.InnerText]++;
                                    }
                                    catch (Exceptions.xmlConfigurationException exXmlC)
                                    {
                                        Tracer.Error(exXmlC);
                                        // The error is rebuilt with the same message and inner
                                        // exception, so the context added by the case above is not
                                        // followed by a second suffix. Only unexpected exception
                                        // types get the "trigger variable name" suffix.
                                        throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                    }
                                    catch (Exception exTrigger)
                                    {
                                        Tracer.Error(exTrigger);
                                        throw new Exceptions.xmlConfigurationException(exTrigger.Message + " - when extracting the trigger variable name value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                    }
                                }
                            }
                            else
                            {
                                showControlPanel = false;
                            }
                        }
                        // UpdateTriggerStatus runs only when at least one trigger was applied.
                        // Otherwise the choice is forced to "None" and its handler is called, so
                        // no leftover trigger rows stay visible.
                        if (showControlPanel)
                        {
                            UpdateTriggerStatus();
                        }
                        else
                        {
                            // This branch is also reached when no input-folder input was found
                            // (inputNode null). A task without that input therefore shows no
                            // trigger.
                            ddTriggerChoice.Text = "None";
                            ddTriggerChoice_SelectedIndexChanged(this, EventArgs.Empty);
                        }
                    }
                    catch (Exceptions.xmlConfigurationException exXmlC)
                    {
                        Tracer.Error(exXmlC);
                        throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                    }
                    catch (Exception exTriggerNodes)
                    {
                        Tracer.Error(exTriggerNodes);
                        throw new Exceptions.xmlConfigurationException(exTriggerNodes.Message + " - when extracting the trigger information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                    }
                    #endregion more triggers
                    // Called after the trigger section whether or not triggers were found, so it
                    // sees the final trigger choice set above.
                    ShouldWeDisableTriggers();
                    #endregion trigger nodes

                    #region variables
                    try
                    {
                        if (inputNode != null)
                        {
                            XmlNode variablesNode = inputNode["variables"];
                            // A missing <variables> element under the input throws a
                            // NullReferenceException, which is reported as "extracting the
                            // variable information".
                            foreach (XmlNode variableNode in variablesNode.ChildNodes)
                            {

                                XmlNode varNameNode = variableNode["name"];
                                // Only func_var_bool_recursive is read from the input variables,
                                // and the loop stops at its first occurrence.
                                if (varNameNode.InnerText == "func_var_bool_recursive")
                                {
                                    XmlNode recursiveNode = variableNode["value"];
                                    // Convert.ToBoolean accepts "true" or "false" in any letter
                                    // case, ignoring surrounding white space. Any other text, such
                                    // as "1" or "yes", throws a FormatException, which is reported
                                    // as a variable-extraction error.
                                    chkInputSubFolders.Checked = Convert.ToBoolean(recursiveNode.InnerText);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception exVariable)
                    {
                        Tracer.Error(exVariable);
                        throw new Exceptions.xmlConfigurationException(exVariable.Message + " - when extracting the variable information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                    }
                    #endregion variables
                    #endregion input elements

                    #region output elements
                    try
                    {
                        // A missing <outputs> element throws on the loop below and is caught at
                        // the bottom of this section as "extracting the output information".
                        XmlNode outputsNode = responseDoc.DocumentElement["task"]["outputs"];
                        // Computed in a separate first pass, so the printer branch below is
                        // skipped for every output whenever any output is of the PDF type,
                        // whatever order the outputs appear in.
                        bool convertToPDFExists = false;
                        foreach (XmlNode innerNode in outputsNode.ChildNodes)
                        {
                            // Compares the <type> element, not <name>, against the enum member's
                            // name. An output without a <type> child throws here and aborts the
                            // whole output section.
                            if (innerNode["type"].InnerText == IPOTypesEnum.FAOutput_ConvertToPDF.ToString())
                            {
                                convertToPDFExists = true;
                            }
                        }
                        // Each output is tested against all four kinds in turn: printer,
                        // convert-to-PDF, archive folder and failed folder. An output matching
                        // none of them is passed over without error. Every output must have a
                        // <name> child, or the later name checks throw.
                        foreach (XmlNode innerNode in outputsNode.ChildNodes)
                        {
                            #region printername variable
                            // The real name is looked up again for every output and reassigned
                            // before each comparison. Each block below depends on IPORealName
                            // having just been set for its own type.
                            IPORealName = GetIPORealName(IPOTypesEnum.FAOutput_PrinterCombi.ToString());
                            try
                            {
                                XmlNode nameNode = innerNode["name"];
                                // The printer settings are loaded only when this output is the
                                // printer output and no PDF output exists. Otherwise the printer
                                // list is left as it is.
                                if ((nameNode.InnerText == IPORealName) && (!convertToPDFExists))
                                {
                                    XmlNode sourceNode = null;
                                    try
                                    {
                                        sourceNode = innerNode["source"];
                                        bool didSelect = false;
                                        // The saved printer name is compared with each list
                                        // entry's text. When it matches, the printer drop-down's
                                        // change handler runs so the printer-dependent lists
                                        // (paper sources, sizes, duplex and the like) are rebuilt
                                        // before the variables below select values in them.
                                        foreach (ListItem li in ddPrinterList.Items)
                                        {
                                            if (li.Text == sourceNode.InnerText)
                                            {
                                                ddPrinterList.Text =  sourceNode.InnerText;
                                                ddPrinterList_SelectedIndexChanged(ddPrinterList, EventArgs.Empty);
                                                didSelect = true;
                                            }
                                        }
                                        // The saved printer is no longer in the list. The
                                        // drop-down returns to its placeholder and an alert is
                                        // queued, while the rest of the task still loads.
                                        if (!didSelect)
                                        {
                                            ddPrinterList.Text = "Select Printer";
                                            // The script is registered under the key "stopFade". A
                                            // second registration with the same type and key on
                                            // the same request is ignored by ScriptManager.
                                            ScriptManager.RegisterStartupScript(this, typeof(string), "stopFade", "alert('The printer originally selected for this task is no longer available.\\n\\nPlease select a new printer.');", true);
                                        }
                                    }
                                    catch (Exception exOutputDefaultPrinterName)
                                    {
                                        Tracer.Error(exOutputDefaultPrinterName);
                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPrinterName.Message + " - when extracting the printer name" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                    }

                                    #region output variables
                                    XmlNode variablesNode = null;
                                    try
                                    {
                                        // Expected shape for each variable: variables / variable /
                                        // name and value. A missing <variables> element throws on
                                        // the loop below and is reported as "extracting the print
                                        // setting information".
                                        variablesNode = innerNode["variables"];
                                        //get the variables
                                        foreach (XmlNode variableNode in variablesNode.ChildNodes)
                                        {
                                            XmlNode nameNode1 = null;
                                            try
                                            {
                                                //get the variable name
                                                nameNode1 = null;
                                                // A variable without a <name> makes the comparisons
                                                // below throw a NullReferenceException, which is
                                                // reported as "extracting the name of a print
                                                // setting".
                                                nameNode1 = variableNode["name"];

                                                //if the name is equal to the copies variable than 
                                                if (nameNode1.InnerText == "func_var_int_print_copies")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        // The copies value is copied as text. An empty or
                                                        // missing value keeps whatever the box held before.
                                                        if ((valueNode != null) && ((valueNode.InnerText.Length > 0)))
                                                        {
                                                            txtCopies.Text = valueNode.InnerText;
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultCopies)
                                                    {
                                                        Tracer.Error(exOutputDefaultCopies);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultCopies.Message + " - when extracting the copies to print value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                // Matching is done with separate if statements, then
                                                // an if/else-if chain that starts at the overwrite
                                                // check. Each variable name is tested against every
                                                // branch, but at most one branch matches.
                                                if (nameNode1.InnerText == "func_var_bool_print_to_file")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if (valueNode != null)
                                                        {
                                                            // Any letter case of "true" ticks the box and shows
                                                            // the overwrite row. Any other text, including an
                                                            // empty value, clears both.
                                                            chkPrintToFile.Checked = (valueNode.InnerText.ToLower() == "true") ? true : false;
                                                            rowOverwrite.Visible = (valueNode.InnerText.ToLower() == "true") ? true : false;
                                                            // Calls the checkbox's change handler so the
                                                            // print-to-file controls match the loaded state
                                                            // before the path and extension variables are read.
                                                            chkPrintToFile_CheckedChanged(ddEditTaskList, EventArgs.Empty);
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPrintToFileBool)
                                                    {
                                                        Tracer.Error(exOutputDefaultPrintToFileBool);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPrintToFileBool.Message + " - when extracting the print to boolean value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                // Because of the else-if chain below, the
                                                // print-to-file path is read only when
                                                // chkPrintToFile is already ticked at that point.
                                                // The func_var_bool_print_to_file variable must
                                                // therefore come before the path variable in the
                                                // XML, or the stored path is skipped.
                                                if (nameNode1.InnerText == "func_var_bool_overwrite")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if (valueNode != null)
                                                        {
                                                            chkOverwrite.Checked = (valueNode.InnerText.ToLower() == "true") ? true : false;
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPrintToFileBool)
                                                    {
                                                        Tracer.Error(exOutputDefaultPrintToFileBool);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPrintToFileBool.Message + " - when extracting the print to file path value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                else if ((nameNode1.InnerText == "func_var_string_print_to_file_path") && (chkPrintToFile.Checked))
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if ((valueNode != null) && ((valueNode.InnerText.Length > 0)))
                                                        {
                                                            txtPrintToFilePath.Text = valueNode.InnerText;
                                                        }
                                                        else
                                                        {
                                                            // An empty or missing path clears the box, so a path
                                                            // from the previous task is not kept.
                                                            txtPrintToFilePath.Text = String.Empty;
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPrintToFilePath)
                                                    {
                                                        Tracer.Error(exOutputDefaultPrintToFilePath);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPrintToFilePath.Message + " - when extracting the print to file path value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_string_print_to_file_ext")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if (valueNode != null)
                                                        {
                                                            txtPrintToFileExtension.Text = valueNode.InnerText;
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPrintToFileExt)
                                                    {
                                                        Tracer.Error(exOutputDefaultPrintToFileExt);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPrintToFileExt.Message + " - when extracting the print to file extension value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_duplex_print_duplex")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if (valueNode != null)
                                                        {
                                                            // CreateUserDisplayVersion turns the stored value
                                                            // into the text the drop-down shows. If that text is
                                                            // not one of the items, the DropDownList setter
                                                            // throws and the catch below falls back to the first
                                                            // item.
                                                            ddDuplexOptions.Text = CreateUserDisplayVersion(valueNode.InnerText);
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultDuplex)
                                                    {
                                                        Tracer.Error(exOutputDefaultDuplex);
                                                        // Unlike the other settings, a bad duplex value does
                                                        // not abort loading. It is logged and the first
                                                        // option is selected.
                                                        ddDuplexOptions.SelectedIndex = 0;
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_enum_scale")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        if (valueNode != null)
                                                        {
                                                            // The same fallback as duplex applies: if the scale
                                                            // value cannot be shown, it is logged and the first
                                                            // item is selected, without raising a configuration
                                                            // error.
                                                            ddScaleImage.Text = CreateUserDisplayVersion(valueNode.InnerText);
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultScale)
                                                    {
                                                        Tracer.Error(exOutputDefaultScale);
                                                        ddScaleImage.SelectedIndex = 0;
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_string_print_paper_source_main")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        // An empty or missing paper source selects
                                                        // "Default". A non-empty value that is not in the
                                                        // list makes the setter throw and is reported as a
                                                        // paper-source error.
                                                        if ((valueNode != null) && ((valueNode.InnerText.Length > 0)))
                                                        {
                                                            ddPaperSources.Text = valueNode.InnerText;
                                                        }
                                                        else
                                                        {
                                                            ddPaperSources.Text = "Default";
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPaperSources)
                                                    {
                                                        Tracer.Error(exOutputDefaultPaperSources);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPaperSources.Message + " - when extracting the main paper source value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_string_print_paper_size")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        // The paper size follows the same rule: it is empty
                                                        // or missing → "Default", and an unknown size is
                                                        // reported as an error instead of falling back to
                                                        // the first item.
                                                        if ((valueNode != null) && ((valueNode.InnerText.Length > 0)))
                                                        {
                                                            ddPaperSizes.Text = valueNode.InnerText;
                                                        }
                                                        else
                                                        {
                                                            ddPaperSizes.Text = "Default";
                                                        }
                                                    }
                                                    catch (Exception exOutputDefaultPaperSizes)
                                                    {
                                                        Tracer.Error(exOutputDefaultPaperSizes);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultPaperSizes.Message + " - when extracting the paper size value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                                else if (nameNode1.InnerText == "func_var_enum_orientation")
                                                {
                                                    XmlNode valueNode = null;
                                                    try
                                                    {
                                                        valueNode = variableNode["value"];
                                                        // No null check is made here, so an orientation
                                                        // variable without a <value> throws a
                                                        // NullReferenceException and is reported as an
                                                        // orientation-option error.
                                                        ddOrientation.Text = CreateUserDisplayVersion(valueNode.InnerText);
                                                    }
                                                    catch (Exception exOutputDefaultOrientation)
                                                    {
                                                        Tracer.Error(exOutputDefaultOrientation);
                                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultOrientation.Message + " - when extracting the orientation option value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                    }
                                                }
                                            }
                                            catch (Exceptions.xmlConfigurationException exXmlC)
                                            {
                                                Tracer.Error(exXmlC);
                                                // Errors that already carry context pass upward with
                                                // their message unchanged. Each enclosing level
                                                // repeats this rebuild, so the final message keeps
                                                // only the first context suffix added.
                                                throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                            }
                                            catch (Exception exOutputDefaultVariable)
                                            {
                                                Tracer.Error(exOutputDefaultVariable);
                                                throw new Exceptions.xmlConfigurationException(exOutputDefaultVariable.Message + " - when extracting the name of a print setting" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                            }
                                        }
                                    }
                                    catch (Exceptions.xmlConfigurationException exXmlC)
                                    {
                                        Tracer.Error(exXmlC);
                                        throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                    }
                                    catch (Exception exOutputDefaultConfigVariablesForType)
                                    {
                                        Tracer.Error(exOutputDefaultConfigVariablesForType);
                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultConfigVariablesForType.Message + " - when extracting the print setting information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                    }
                                    #endregion output variables

                                    #region filematches
                                    XmlNode fileMatchesNode = null;
                                    try
                                    {
                                        // Reads the first <filematch> under this output's
                                        // <filematches>. If either element is missing, a
                                        // NullReferenceException is reported as a
                                        // print-batch-summary error, so a printer output must
                                        // contain both.
                                        fileMatchesNode = innerNode["filematches"]["filematch"];
                                        foreach (XmlNode filematchNode in fileMatchesNode.ChildNodes)
                                        {
                                            XmlNode filematchNameNode = filematchNode["name"];
                                            // This name comparison ignores letter case. The value
                                            // is parsed with Convert.ToBoolean, so any text other
                                            // than true or false throws.
                                            if (filematchNameNode.InnerText.ToLower() == "func_var_bool_batch_file")
                                            {
                                                chkPrintBatchSummary.Checked = Convert.ToBoolean(filematchNode["value"].InnerText);
                                            }
                                        }
                                    }
                                    catch (Exception exOutputDefaultFileMatchBatchFile)
                                    {
                                        Tracer.Error(exOutputDefaultFileMatchBatchFile);
                                        throw new Exceptions.xmlConfigurationException(exOutputDefaultFileMatchBatchFile.Message + " - when extracting print batch summary information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                    }
                                    #endregion filematches
                                }
                            }

                            catch (Exceptions.xmlConfigurationException exXmlC)
                            {
                                Tracer.Error(exXmlC);
                                throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                            }
                            catch (Exception exOutputDefaultPrinter)
                            {
                                Tracer.Error(exOutputDefaultPrinter);
                                throw new Exceptions.xmlConfigurationException(exOutputDefaultPrinter.Message + " - when extracting the outputs information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                            }
                            #endregion printername variable

                            #region convert to pdf
                            IPORealName = GetIPORealName(IPOTypesEnum.FAOutput_ConvertToPDF.ToString());
                            // Compares by <name>, where the PDF check above used <type>. The
                            // convert-to-PDF settings apply only to an output whose name equals
                            // the real name of the PDF type.
                            if (innerNode["name"].InnerText == IPORealName)
                            {
                                // PDF conversion is allowed only when the session holds a version
                                // value other than "Home". A missing session value is treated the
                                // same as "Home".
                                if ((Session["SPVersion"] != null) && (Session["SPVersion"].ToString() != "Home"))
                                {

                                    rowOverwrite.Visible = true;
                                    FormatPrinterOptionsForConvertToPDF(true);
                                }
                                else
                                {
                                    //they don't have Standard or Enterprise we will disable any pdf conversions.
                                    rowOverwrite.Visible = false;
                                    // The return below skips every later output, the sort order
                                    // section and the rest of the form. The finally block still
                                    // runs and uses supported=false if the task is running.
                                    supported = false;
                                    // The queued script calls UpdateTaskHasChanged(false) before
                                    // showing the alert, in the same startup script.
                                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "UpdateTaskHasChanged(false);alert('Convert to pdf is not available in this version of SilentPrint');", true);
                                    return;
                                }
                                // Called with null sender and arguments after
                                // FormatPrinterOptionsForConvertToPDF(true), so the
                                // printer-dependent controls are refreshed for the PDF layout.
                                ddPrinterList_SelectedIndexChanged(null, null);
                                XmlNode sourceNode = null;
                                try
                                {
                                    sourceNode = innerNode["source"];
                                    // For a PDF output, its <source> folder is shown in the
                                    // print-to-file path box. Empty or missing sources leave the
                                    // box unchanged.
                                    if ((sourceNode != null) && (sourceNode.InnerText.Length > 0))
                                    {
                                        txtPrintToFilePath.Text = sourceNode.InnerText;
                                    }
                                }
                                catch (Exception exOutputDefaultConvertToPDF)
                                {
                                    Tracer.Error(exOutputDefaultConvertToPDF);
                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultConvertToPDF.Message + " - when extracting the convert to pdf folder path information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                }
                            }
                            #endregion convert to pdf

                            #region archive folder
                            IPORealName = GetIPORealName(IPOTypesEnum.FAOutput_Folder.ToString());
                            if (innerNode["name"].InnerText == IPORealName)
                            {
                                // Any output named as the archive folder sets the post-process
                                // action to "Archive".
                                ddPostProcessAction.Text = "Archive";
                                // The post-process change handler runs only when a printer is
                                // already selected. If the archive output comes before the printer
                                // output in the XML, or the saved printer was not found, the
                                // handler is not called here.
                                if (ddPrinterList.Text != "Select Printer")
                                {
                                    //lets fire the post process change event, if we have already selected a printer
                                    ddPostProcessAction_SelectedIndexChanged(ddEditTaskList, EventArgs.Empty);
                                }
                                XmlNode sourceNode = null;
                                try
                                {
                                    sourceNode = innerNode["source"];
                                    if ((sourceNode != null) && (sourceNode.InnerText.Length > 0))
                                    {
                                        // The archive <source> text becomes the archive folder. An
                                        // empty or missing source leaves the box unchanged.
                                        txtArchiveName.Text = sourceNode.InnerText;
                                    }
                                }
                                catch (Exception exOutputDefaultArchieveFolder)
                                {
                                    Tracer.Error(exOutputDefaultArchieveFolder);
                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultArchieveFolder.Message + " - when extracting the archive folder path information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                }

                                XmlNode variablesNode = null;
                                try
                                {
                                    variablesNode = innerNode["variables"];
                                    //get the variables
                                    foreach (XmlNode variableNode in variablesNode.ChildNodes)
                                    {
                                        XmlNode nameNode2 = null;
                                        try
                                        {
                                            //get the variable name
                                            nameNode2 = variableNode["name"];
                                            // Only func_var_bool_overwrite is read for the archive
                                            // output. Unlike the printer variables, a variable
                                            // without a <name> is skipped here instead of raising
                                            // an error.
                                            if ((nameNode2 != null) && (nameNode2.InnerText == "func_var_bool_overwrite"))
                                            {
                                                XmlNode valueNode2 = null;
                                                try
                                                {
                                                    valueNode2 = variableNode["value"];
                                                    if ((valueNode2 != null) && ((valueNode2.InnerText.Length > 0)))
                                                    {
                                                        // Any letter case of "true" ticks the archive
                                                        // overwrite box. Other non-empty text unticks it,
                                                        // and an empty value leaves it unchanged.
                                                        chkOverwriteOutput.Checked = (valueNode2.InnerText.ToLower() == "true") ? true : false;
                                                    }
                                                }
                                                catch (Exception exOutputDefaultArchieveOverwrite)
                                                {
                                                    Tracer.Error(exOutputDefaultArchieveOverwrite);
                                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultArchieveOverwrite.Message + " - when extracting an archive folder overwrite file information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                            }
                                        }
                                        catch (Exceptions.xmlConfigurationException exXmlC)
                                        {
                                            Tracer.Error(exXmlC);
                                            throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                        }
                                        catch (Exception exOutputDefaultArchieveVariable)
                                        {
                                            Tracer.Error(exOutputDefaultArchieveVariable);
                                            throw new Exceptions.xmlConfigurationException(exOutputDefaultArchieveVariable.Message + " - when extracting an archive folder variable name information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                        }
                                    }
                                }
                                catch (Exceptions.xmlConfigurationException exXmlC)
                                {
                                    Tracer.Error(exXmlC);
                                    throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                }
                                catch (Exception exOutputDefaultArchieveVariables)
                                {
                                    Tracer.Error(exOutputDefaultArchieveVariables);
                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultArchieveVariables.Message + " - when extracting the archive folder variables information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                }
                            }
                            #endregion archive folder
                            #region failed folder
                            IPORealName = GetIPORealName(IPOTypesEnum.FAOutput_FailedFolder.ToString());
                            // The failed-folder output is handled like the archive output: the
                            // <source> path, then an optional overwrite flag.
                            if (innerNode["name"].InnerText == IPORealName)
                            {
                                XmlNode sourceNode = null;
                                try
                                {
                                    sourceNode = innerNode["source"];
                                    if ((sourceNode != null) && (sourceNode.InnerText.Length > 0))
                                    {
                                        txtFailedFolder.Text = sourceNode.InnerText;
                                    }
                                }
                                catch (Exception exOutputDefaultFailedFolder)
                                {
                                    Tracer.Error(exOutputDefaultFailedFolder);
                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultFailedFolder.Message + " - when extracting the failed folder path information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                }

                                XmlNode variablesNode = null;
                                try
                                {
                                    variablesNode = innerNode["variables"];
                                    //get the variables
                                    foreach (XmlNode variableNode in variablesNode.ChildNodes)
                                    {
                                        XmlNode nameNode2 = null;
                                        try
                                        {
                                            //get the variable name
                                            nameNode2 = variableNode["name"];
                                            if ((nameNode2 != null) && (nameNode2.InnerText == "func_var_bool_overwrite"))
                                            {
                                                XmlNode valueNode2 = null;
                                                try
                                                {
                                                    valueNode2 = variableNode["value"];
                                                    if ((valueNode2 != null) && ((valueNode2.InnerText.Length > 0)))
                                                    {
                                                        // The failed overwrite box follows the same rule as
                                                        // the archive one: any letter case of "true" ticks
                                                        // it, other non-empty text unticks it, and empty
                                                        // text leaves it unchanged.
                                                        chkOverwriteFailed.Checked = (valueNode2.InnerText.ToLower() == "true") ? true : false;
                                                    }
                                                }
                                                catch (Exception exOutputDefaultFailedOverwrite)
                                                {
                                                    Tracer.Error(exOutputDefaultFailedOverwrite);
                                                    throw new Exceptions.xmlConfigurationException(exOutputDefaultFailedOverwrite.Message + " - when extracting a failed folder overwrite file information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                                }
                                            }
                                        }
                                        catch (Exceptions.xmlConfigurationException exXmlC)
                                        {
                                            Tracer.Error(exXmlC);
                                            throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                        }
                                        catch (Exception exOutputDefaultFailedVariable)
                                        {
                                            Tracer.Error(exOutputDefaultFailedVariable);
                                            throw new Exceptions.xmlConfigurationException(exOutputDefaultFailedVariable.Message + " - when extracting a failed folder variable name information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                                        }
                                    }
                                }
                                catch (Exceptions.xmlConfigurationException exXmlC)
                                {
                                    Tracer.Error(exXmlC);
                                    throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                                }
                                catch (Exception exOutputDefaultFailedVariables)
                                {
                                    Tracer.Error(exOutputDefaultFailedVariables);
                                    // This catch is the only one here that resets the form itself
                                    // instead of rethrowing. The return skips the remaining
                                    // outputs and the sort order section, but the finally block
                                    // still runs.
                                    ResetForError("ddEditTaskList_SelectedIndexChanged", exOutputDefaultFailedVariables, "when extracting the failed folder variables information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""));
                                    return;
                                }
                            }
                            #endregion failed folder
                        }
                        #region sort order
                        XmlNode processesNode = null;
                        try
                        {
                            //get the sort order for this task
                            IPORealName = GetIPORealName(IPOTypesEnum.FAProcess_BatchFileSort.ToString());
                            // A missing <processes> element throws on the loop below and is
                            // reported, along with its stack trace (ToString), as a sort-order
                            // error.
                            processesNode = responseDoc.DocumentElement["task"]["processes"];
                            foreach (XmlNode innerNode in processesNode.ChildNodes)
                            {
                                string sortColumn = "";
                                string sortDirection = "";
                                // A process without a <name> child throws here. Only the first
                                // process whose name equals the batch-file-sort real name is read.
                                XmlNode nameNode = innerNode["name"];
                                //check to see if the name == batch file sort => if(true) read variables, update form and break else continue foreach
                                if (nameNode.InnerText == IPORealName)
                                {
                                    XmlNode variablesNode = innerNode["variables"];
                                    // The sort column and direction can appear in either order.
                                    // The drop-down text is set as soon as both have been seen,
                                    // and it is set again on each later variable of the same
                                    // process.
                                    foreach (XmlNode variableNode in variablesNode.ChildNodes)
                                    {
                                        if (variableNode["name"] != null && variableNode["value"] != null)
                                        {
                                            if (variableNode["name"].InnerText == "func_var_batch_order_by_variable")
                                                sortColumn = variableNode["value"].InnerText;
                                            if (variableNode["name"].InnerText == "func_var_batch_order_ascending")
                                                sortDirection = variableNode["value"].InnerText;
                                        }
                                        // FormatSortOrderText combines the two stored values into
                                        // the drop-down's display text. If either value is empty
                                        // or missing, the sort order drop-down is left untouched.
                                        if (!string.IsNullOrEmpty(sortColumn) &&
                                            !string.IsNullOrEmpty(sortDirection))
                                        {
                                            ddNewTaskInputOrder.Text = FormatSortOrderText(sortColumn, sortDirection);
                                        }
                                    }
                                    // The break stops the scan after the first batch-sort process,
                                    // whether or not both sort values were found.
                                    break;
                                }
                            }
                        }
                        catch (Exception exSortOrder)
                        {
                            Tracer.Error(exSortOrder);
                            throw new Exceptions.xmlConfigurationException(exSortOrder.ToString() + " - when extracting the sort order value" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                        }
                        #endregion sort order
                    }
                    catch (Exceptions.xmlConfigurationException exXmlC)
                    {
                        Tracer.Error(exXmlC);
                        // Errors raised deeper in the output section keep their original message.
                        // Only unexpected exceptions get the generic "output information" suffix.
                        throw new Exceptions.xmlConfigurationException(exXmlC.Message, exXmlC.InnerException);
                    }
                    catch (Exception exOutput)
                    {
                        Tracer.Error(exOutput);
                        throw new Exceptions.xmlConfigurationException(exOutput.Message + " - when extracting the output information" + (currentTaskSelected.Length > 0 ? " for the task named " + currentTaskSelected : ""), null);
                    }
                    #endregion output elements

                    #endregion get task information
                }
                else
                {
                    // Placeholder selected: the panel and the start/stop button are hidden and the
                    // panel is cleared. No request is made in this case.
                    newTaskPanel.Visible = false;
                    btnEditTaskStartStopTask.Visible = false;

                    ResetNewTaskPanel();
                }
            }
            catch (Exceptions.WebResponseException exWRng)
            {
                Tracer.Error(exWRng);
                // Reply failures and configuration errors pass an empty context because their
                // message already describes the failure. Only the general catch supplies its own
                // context text.
                ResetForError("ddEditTaskList_SelectedIndexChanged", exWRng, "");
            }
            catch (Exceptions.xmlConfigurationException exXmlC)
            {
                Tracer.Error(exXmlC);
                ResetForError("ddEditTaskList_SelectedIndexChanged", exXmlC, "");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                // Catches anything not wrapped by the sections above, such as an XmlException from
                // a reply that is not well-formed XML.
                ResetForError("ddEditTaskList_SelectedIndexChanged", ex, "when selecting an existing task to edit");
            }
            finally
            {
                // Runs on every path, including the early returns and the error paths. A task not
                // found to be running, or one whose status could not be read, always gets
                // EnableEditControls.
                if ((taskIsRunning))
                {
                    // JavaScriptStringEncode escapes quotes and control characters, so the task
                    // name can sit inside a single-quoted script string. The supported flag tells
                    // the client script whether PDF conversion was allowed for this task.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "disableEdit", "DisableEditControls('" + HttpUtility.JavaScriptStringEncode(ddEditTaskList.Text) + "'," + (supported?"true":"false") + ");", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "enableEdit", "EnableEditControls('" + HttpUtility.JavaScriptStringEncode(ddEditTaskList.Text) + "');", true);
                }
            }
        }
        #endregion

    }
}
