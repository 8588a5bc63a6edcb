using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using SilentPrintConfiguration;
using SilentPrintLicence;
using System.Xml.XPath;
using System.IO;
using SilentPrintTracer;

namespace SilentPrintWebClient
{
    /// <summary>
    /// This is the main code file for the SilentPrint configuration.
    /// It contains all the event handling procedure for the main web page of the configuration
    /// and provides access to other SilentPrint subsystems
    /// </summary>
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Returns a list of paper sources for the printer selected in the Edit Task panel
        /// </summary>
        /// <returns>A List(Of String) object representing the available printer paper sources</returns>
        private List<string> ReturnPrinterPaperSources(string printer)
        {
            SilentPrintTracer.Tracer.Trace("Printer=" + printer);
            List<string> result = new List<string>();
            string strResponse = "";

            try
            {
                // The PDF converter has no physical trays, so a single Default source is returned
                // without asking the service.
                if (printer == "Convert To PDF")
                {
                    result.Add("Default");
                    return result;
                }

                // The request path uses the selected item of ddPrinterList, not the printer
                // argument, so the two must agree. Backslashes in a network printer name are
                // replaced with the token ~~FS~~ so the name fits in one URL path segment, e.g.
                // \\server\laser becomes ~~FS~~~~FS~~server~~FS~~laser.
                strResponse = GetWebResponse("http_func_get_all_printer_sources/" + ddPrinterList.Text.Replace(@"\", "~~FS~~"), ddPrinterList, false, true);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strResponse);

                // Only children of a "sources" element are read; empty entries are dropped, so the
                // list may come back empty when the printer reports nothing.
                foreach (XmlNode outerNode in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (outerNode.Name == "sources")
                    {
                        foreach (XmlNode sourceNode in outerNode.ChildNodes)
                        {
                            if (sourceNode != null && sourceNode.InnerText.Length > 0)
                            {
                                result.Add(sourceNode.InnerText);
                            }
                        }
                    }
                }

                // The joined list exists only for the trace and keeps a trailing comma, e.g.
                // "Upper,Lower,".
                string strFinalList = "";
                foreach (string strPaperSource in result)
                {
                    strFinalList += strPaperSource + ",";
                }
                SilentPrintTracer.Tracer.Trace("Return=" + strFinalList);

                return result;

            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                // The message is extended with context but the inner exception of the caught one
                // is passed on, so the caught exception itself is not kept as the cause.
                throw new Exceptions.WebResponseException(wrEx.Message + " - when listing the printer paper sources", wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // This message is built from the whole exception text, including its stack trace,
                // not only its Message.
                throw new System.Exception(ex + " - when listing the printer paper sources", ex.InnerException);
            }
        }



        /// <summary>
        /// Occurs when a user uses the check box to indicate pdf output.
        /// If it is checked, this event shows the relevant options in the display
        /// </summary>
        protected void chkPrintToFile_CheckedChanged(object sender, EventArgs e)
        {
            // hidFade is set on postbacks that only toggle controls, so the page script knows how
            // to redisplay the panel.
            hidFade.Value = "True";
            if (chkPrintToFile.Checked)
            {
                // The overwrite option, output path and extension rows only apply to file output,
                // so they are shown and hidden together.
                rowOverwrite.Visible = true;
                trPrintToFileOutputPath.Visible = true;
                trPrintToFileOutputExtension.Visible = true;
            }
            else
            {
                rowOverwrite.Visible = false;
                trPrintToFileOutputPath.Visible = false;
                trPrintToFileOutputExtension.Visible = false;
            }
        }


        /// <summary>
        /// Occurs when the user clicks on the pd file output location browse button.
        /// This event facilitates STP file display to the user.
        /// If the system tray is running, it calls a system tray procedure to display the file location chooser.
        /// </summary>
        protected void btnBrowsePrintToFile_Click(object sender, EventArgs e)
        {
            try
            {
                hidFade.Value = "True";

                if (IsSystemTrayRunning())
                {
                    // New task controls are disabled while the tray helper's folder picker is
                    // open, and the results timer is started so the page polls for the chosen
                    // path.
                    DisableNewTaskControls();

                    resultsTimer.Enabled = true;

                    try
                    {
                        //create dialogue text file to instruct the system tray the type of browse that the client is looking for
                        //FOR PRINT TO FILE DIALOGUE TYPE IS CALLED "file"

                        using (StreamWriter _SW = new StreamWriter(Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt")))
                        {
                            // The dialogue file holds "type,id". The type "file" asks the tray for
                            // a folder picker, and the id names the results file the tray writes
                            // its answer to. One file per computer name exists, so a newer request
                            // replaces an older one.
                            _SW.Write("file," + hidResultsFileID.Value); //this last bit is the persistant identitifer of the results file
                            SilentPrintTracer.Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt = file," + hidResultsFileID.Value));

                        }
                    }
                    catch (Exception ex)
                    {
                        SilentPrintTracer.Tracer.Error(ex);
                        throw new Exceptions.WriteToFileException(ex.Message, ex.InnerException);
                    }
                }
                else
                {
                    // Without the tray helper nothing reads the dialogue file, so the user is told
                    // instead of being left waiting.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnBrowsePrintToFile_Click", ex, "when browsing to a print to file folder");
            }
        }



        /// <summary>
        /// Makes the first letter of a string uppercase
        /// </summary>
        public string UppercaseFirst(string s)
        {
            // Check for empty string.
            if (string.IsNullOrEmpty(s))
            {
                // Null and empty both give an empty string, so callers never receive null. For
                // example "error" gives "Error".
                return string.Empty;
            }
            // Return char and concat substring.
            return char.ToUpper(s[0]) + s.Substring(1);
        }



        /// <summary>
        /// Occurs when the user clicks on the preferences button.
        /// This event hides the relevant panels and if necessary resets them and any stored results in the hidden fields etc.
        /// It also configures the visible panels before being revealed to the user.
        /// </summary>
        protected void btnPreferences_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            try
            {
                HidePanels(true, true, false, true, true, true, true, true, true);
                // Font and colour lists are rebound on every visit, so any earlier selection in
                // them is replaced.
                ListAllFonts(ref ddFonts);
                ListAllColours(ref ddFontColours);
                LoadTextFileSettings();

                if (DoesStartUpLinkExist() == true)
                {
                    chkAutoStart.Checked = true;
                }
                else
                {
                    chkAutoStart.Checked = false;
                }

                // The levels are read from the dropdown itself before it is cleared, then added
                // back in first-letter-uppercase form, e.g. "ERROR" becomes "Error", so the list
                // matches the stored setting values.
                List<string> levels = ReturnListOptions(ddServiceTaskLogTracing);
                if (ddServiceTaskLogTracing.Items.Count > 0)
                {
                    ddServiceTaskLogTracing.Items.Clear();
                }
                if (levels.Count > 0)
                {
                    foreach (string level in levels)
                    {
                        ddServiceTaskLogTracing.Items.Add(UppercaseFirst(level.ToLower()));
                    }
                }

                ResetSideBarButtons(btnPreferences);

                SetSessionButton(btnPreferences);
                lblResponse.Text = "";

                preferencesPanel.Visible = true;

                // A missing logLevel counts as "error". Values are matched case-insensitively, and
                // any unknown value shows as "Error Only".
                string tracingLevel = SPGlobalVariables.SPConfig["logLevel"];
                if (string.IsNullOrEmpty(tracingLevel))
                {
                    tracingLevel = "error";
                }

                switch (tracingLevel.ToLower())
                {
                    case "off":
                        tracingLevel = "None";
                        break;

                    case "error":
                        tracingLevel = "Error Only";
                        break;

                    case "full":
                        tracingLevel = "Full";
                        break;

                    default:
                        tracingLevel = "Error Only";
                        break;
                }

                // Setting Text to a value that is not in the list throws, so the labels above must
                // match the dropdown items exactly.
                ddLogTracing.Text = tracingLevel;

                string serviceTaskValue = SPGlobalVariables.SPConfig["ServiceTaskLogLevel"];
                if (string.IsNullOrEmpty(serviceTaskValue))
                {
                    serviceTaskValue = "Error";
                }
                try
                {
                    // A stored value that matches no item throws. The handler then falls back to
                    // "Error" and runs the change handler so the fallback is saved too.
                    ddServiceTaskLogTracing.Text = serviceTaskValue;
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    ddServiceTaskLogTracing.Text = "Error";
                    ddServiceTaskLogTracing_SelectedIndexChanged(null, null);
                }

                string serviceReservedTaskValue = SPGlobalVariables.SPConfig["ServiceReservedTaskLogLevel"];
                if (string.IsNullOrEmpty(serviceReservedTaskValue))
                {
                    serviceReservedTaskValue = "Error";
                }

            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnPreferences_Click", ex, "");
            }

        }



        /// <summary>
        /// Checks if the startup link already exists in the user's windows startup directory
        /// </summary>
        private bool DoesStartUpLinkExist()
        {
            bool result = false;

            SilentPrintTracer.Tracer.Trace("()");

            try
            {
                // The check looks in the all-users startup folder, not the current user's, under
                // this fixed shortcut name.
                FileInfo startupLink = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), "SilentPrint3 Client.lnk"));
                result = startupLink.Exists;
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
            }

            SilentPrintTracer.Tracer.Trace("Returned " + result);

            return result;
        }




        /// <summary>
        /// Gets the current logging level from the configuration file (when the client is first run)
        /// </summary>
        private string GetLoggingLevel()
        {
            string result = "";

            try
            {
                result = SPGlobalVariables.SPConfig["logLevel"];
                // Matching here is case-sensitive, unlike the preferences handler, and the
                // fallback label is "Error only" with a lower-case o.
                if (result != null && !string.IsNullOrEmpty(result))
                {
                    switch (result)
                    {
                        case "off":
                            result = "None";
                            break;

                        case "error":
                            result = "Error Only";
                            break;

                        case "full":
                            result = "Full";
                            break;

                        default:
                            result = "Error only";
                            break;

                    }
                }
                else
                {
                    //defaults to error only
                    result = "Error only";
                }
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }

            return result;
        }


        /// <summary>
        /// Lists a fixed set of common fonts in a combo box
        /// </summary>
        private void ListAllFonts(ref DropDownList dd)
        {
            try
            {
                SilentPrintTracer.Tracer.Trace("Dropdown=" + dd.ID);

                // The stray comma inside "Comic Sans MS," becomes part of the item text.
                string[] fonts = new string[] { "Arial", "Arial Black", "Book Antiqua", "Comic Sans MS,", "Courier", "Georgia", "Impact", "Tahoma", "Times New Roman", "Trebuchet MS", "Verdana" };

                dd.DataSource = fonts;
                dd.DataBind();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Lists a fixed set of common colours in a combo box
        /// </summary>
        private void ListAllColours(ref DropDownList dd)
        {
            try
            {
                SilentPrintTracer.Tracer.Trace("Dropdown=" + dd.ID);


                string[] colours = new string[] { "Black", "Blue", "Brown", "Gray", "Green", "Orange", "Pink", "Red", "White", "Yellow" };



                dd.DataSource = colours;
                dd.DataBind();
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }





       


        /// <summary>
        /// Occurs when the ui slide button is pressed.
        /// </summary>
        protected void btnSlide_Click(object sender, System.EventArgs e)
        {
        }





        /// <summary>
        /// Handles the post process actioned selected event, which hides appropriate UI panels 
        /// </summary>
        protected void ddPostProcessAction_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            hidFade.Value = "True";
            // The archive name and overwrite flag are cleared on every change, so switching away
            // from Archive and back drops what was entered before.
            if (ddPostProcessAction.Text == "Archive")
            {
                txtArchiveName.Text = "";
                chkOverwriteOutput.Checked = false;
                outputFolderPanel.Visible = true;
            }
            else
            {
                txtArchiveName.Text = "";
                chkOverwriteOutput.Checked = false;
                outputFolderPanel.Visible = false;
            }
        }



        /// <summary>
        /// Create a blank delete from queue configuration
        /// </summary>
        private string CreateNewDeleteFromPendingConfig(string strTaskName)
        {
            try
            {
                SilentPrintTracer.Tracer.Trace("Task name=" + strTaskName);

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode node = null;
                XmlNode nodeChild = null;

                // The service returns a template wrapped in <return><output>. The task name
                // replaces the placeholder "Blank Task" in the process folder path.
                xmlDoc.LoadXml(GetWebResponse("http_func_get_blank_IPO/" + IPOTypesEnum.FAOutput_DeleteFromPending, btnSaveNewTask, false, true));

                node = xmlDoc["return"]["output"];


                nodeChild = node["processfolder"];
                nodeChild.InnerText = nodeChild.InnerText.Replace("Blank Task", strTaskName);


                SilentPrintTracer.Tracer.Trace("Return=<output>" + node.InnerXml + "</output></outputs>");

                // The fragment closes the outputs list, so this output must come last when the
                // task XML is put together.
                return "<output>" + node.InnerXml + "</output></outputs>";

            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                throw new Exceptions.WebResponseException(wrEx.Message, wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message, ex.InnerException);
            }
        }



        /// <summary>
        /// Create a blank failed folder configuration
        /// </summary>
        private string CreateNewFailedFolderConfig(string strTaskName, string strSource, string strOverwrite)
        {
            SilentPrintTracer.Tracer.Trace("Task name=" + strTaskName + ", Source=" + strSource + ", Overwrite=" + strOverwrite);

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode node = null;
            XmlNode nodeChild = null;

            try
            {
                xmlDoc.LoadXml(GetWebResponse("http_func_get_blank_IPO/" + IPOTypesEnum.FAOutput_FailedFolder, btnSaveNewTask, false, true));

                node = xmlDoc["return"]["output"];

                nodeChild = node["processfolder"];
                nodeChild.InnerText = nodeChild.InnerText.Replace("Blank Task", strTaskName);

                // The source is set whole, while the process folder keeps the template path with
                // only the name replaced.
                nodeChild = node["source"];
                nodeChild.InnerText = strSource;

                nodeChild = node["variables"];
                // Each variable's children are expected in the order name and then value. The
                // value is overwritten only when it follows the name func_var_bool_overwrite; a
                // value that comes first is left alone.
                foreach (XmlNode var in nodeChild.ChildNodes)
                {
                    bool getValue = false;
                    foreach (XmlNode varNode in var.ChildNodes)
                    {
                        if (varNode.Name == "name" && varNode.InnerText == "func_var_bool_overwrite")
                        {
                            getValue = true;
                        }
                        else if (varNode.Name == "value")
                        {
                            if (getValue)
                            {
                                varNode.InnerText = strOverwrite;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                throw new Exceptions.WebResponseException(wrEx.Message + " - when creating a new failed folder configuration", wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message + " - when creating a new failed folder configuration", ex.InnerException);
            }

            SilentPrintTracer.Tracer.Trace("Return=<output>" + node.InnerXml + "</output>@@appendOutput@@");

            // The @@appendOutput@@ marker shows where the next output fragment is joined on, so
            // this fragment is never the final one.
            return "<output>" + node.InnerXml + "</output>@@appendOutput@@";
        }



        /// <summary>
        /// Create a blank output folder configuration
        /// </summary>
        private string CreateNewOutputFolderConfig(string strTaskName, string strSource, string strOverwrite)
        {
            SilentPrintTracer.Tracer.Trace("Task name=" + strTaskName + ", Source=" + strSource + ", Overwrite=" + strOverwrite);

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode node = null;
            XmlNode nodeChild = null;

            try
            {
                xmlDoc.LoadXml(GetWebResponse("http_func_get_blank_IPO/" + IPOTypesEnum.FAOutput_Folder, btnSaveNewTask, false, true));

                node = xmlDoc["return"]["output"];

                nodeChild = node["processfolder"];
                nodeChild.InnerText = nodeChild.InnerText.Replace("Blank Task", strTaskName);

                nodeChild = node["source"];
                nodeChild.InnerText = strSource;

                nodeChild = node["variables"];
                foreach (XmlNode var in nodeChild.ChildNodes)
                {
                    bool getValue = false;
                    foreach (XmlNode varNode in var.ChildNodes)
                    {
                        if (varNode.Name == "name" && varNode.InnerText == "func_var_bool_overwrite")
                        {
                            getValue = true;
                        }
                        else if (varNode.Name == "value")
                        {
                            if (getValue)
                            {
                                varNode.InnerText = strOverwrite;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                // The messages say "archive", which is the post-process action this output folder
                // is used for.
                throw new Exceptions.WebResponseException(wrEx.Message + " - when creating a new archive folder configuration", wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message + " - when creating a new archive folder configuration", ex.InnerException);
            }

            SilentPrintTracer.Tracer.Trace("Return=<output>" + node.InnerXml + "</output>@@appendOutput@@");

            return "<output>" + node.InnerXml + "</output>@@appendOutput@@";
        }


        /// <summary>
        /// Create a blank batch job configuration
        /// </summary>
        private string CreateNewBatchJobsOutputFolderConfig(string strTaskName, string strSource)
        {
            SilentPrintTracer.Tracer.Trace("Task name=" + strTaskName + ", Source=" + strSource);


            XmlDocument xmlDoc = new XmlDocument();
            XmlNode node = null;
            XmlNode nodeChild = null;

            try
            {
                xmlDoc.LoadXml(GetWebResponse("http_func_get_blank_IPO/" + IPOTypesEnum.FAOutput_ServerBatch, btnSaveNewTask, false, true));

                node = xmlDoc["return"]["output"];

                nodeChild = node["processfolder"];
                nodeChild.InnerText = nodeChild.InnerText.Replace("Blank Task", strTaskName);

                // Replace has already run on the line above, so repeating it does nothing. The
                // server output folder is the process folder followed by srv\out, e.g.
                // C:\Tasks\Invoices\ gives C:\Tasks\Invoices\srv\out. The template path needs its
                // own trailing separator.
                string strOutChild = nodeChild.InnerText.Replace("Blank Task", strTaskName) + "srv\\out";

                nodeChild = node["source"];
                nodeChild.InnerText = strOutChild;
            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                throw new Exceptions.WebResponseException(wrEx.Message + " - when creating a new output batch job processing folder configuration", wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message + " - when creating a new output batch job processing folder configuration", ex.InnerException);
            }

            SilentPrintTracer.Tracer.Trace("Return=<output>" + node.InnerXml + "</output>@@appendOutput@@");

            return "<output>" + node.InnerXml + "</output>@@appendOutput@@";

        }



        /// <summary>
        /// Create a blank batch job configuration
        /// </summary>
        private string CreateNewBatchJobsInputFolderConfig(string strTaskName, string strSource)
        {
            SilentPrintTracer.Tracer.Trace("Task name=" + strTaskName + ", Source=" + strSource);



            XmlDocument xmlDoc = new XmlDocument();
            XmlNode node = null;
            XmlNode nodeChild = null;

            try
            {
                xmlDoc.LoadXml(GetWebResponse("http_func_get_blank_IPO/" + IPOTypesEnum.FAInput_ServerBatch, btnSaveNewTask, false, true));


                // Input templates are wrapped in <return><input>, not <output>.
                node = xmlDoc["return"]["input"];

                nodeChild = node["processfolder"];
                nodeChild.InnerText = nodeChild.InnerText.Replace("Blank Task", strTaskName);

                string strOutChild = nodeChild.InnerText.Replace("Blank Task", strTaskName) + "srv\\in";

                nodeChild = node["source"];
                nodeChild.InnerText = strOutChild;

            }
            catch (Exceptions.WebResponseException wrEx)
            {
                SilentPrintTracer.Tracer.Error(wrEx);
                throw new Exceptions.WebResponseException(wrEx.Message + " - when creating a new input batch job processing folder configuration", wrEx.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message + " - when creating a new input batch job processing folder configuration", ex.InnerException);
            }

            SilentPrintTracer.Tracer.Trace("Return=<input>" + node.InnerXml + "</input></inputs>");

            // The fragment closes the inputs list, so this input must be the last one added.
            return "<input>" + node.InnerXml + "</input></inputs>";

        }




        /// <summary>
        /// Returns a numeral day of week from the named day passed in
        /// </summary>
        private int ReturnDayOfWeekNumber(string strDay)
        {
            SilentPrintTracer.Tracer.Trace("Day=" + strDay);

            int returnDay = -1;
            // Sunday is 0, up to Saturday at 6. Any other text, including different case, gives
            // -1.
            switch (strDay)
            {
                case "Sunday":
                    returnDay = 0;
                    break;
                case "Monday":
                    returnDay = 1;
                    break;
                case "Tuesday":
                    returnDay = 2;
                    break;
                case "Wednesday":
                    returnDay = 3;
                    break;
                case "Thursday":
                    returnDay = 4;
                    break;
                case "Friday":
                    returnDay = 5;
                    break;
                case "Saturday":
                    returnDay = 6;
                    break;
                default:
                    returnDay = -1;
                    break;
            }

            SilentPrintTracer.Tracer.Trace("Return=" + returnDay.ToString());

            return returnDay;
        }


        /// <summary>
        /// Returns a string representing the name of the day, given a numeral
        /// </summary>
        private string ReturnDayOfWeekString(string strDay)
        {
            SilentPrintTracer.Tracer.Trace("Day=" + strDay);

            string returnDay = "";
            // This is the reverse of ReturnDayOfWeekNumber. Any other text, including "-1", gives
            // "Every Day".
            switch (strDay)
            {
                case ("0"):
                    returnDay = "Sunday";
                    break;
                case ("1"):
                    returnDay = "Monday";
                    break;
                case ("2"):
                    returnDay = "Tuesday";
                    break;
                case ("3"):
                    returnDay = "Wednesday";
                    break;
                case ("4"):
                    returnDay = "Thursday";
                    break;
                case ("5"):
                    returnDay = "Friday";
                    break;
                case ("6"):
                    returnDay = "Saturday";
                    break;
                default:
                    returnDay = "Every Day";
                    break;
            }

            SilentPrintTracer.Tracer.Trace("Return=" + returnDay);

            return returnDay;
        }




        /// <summary>
        /// When the user clicks the button to load the current task status, or Task Status option is chosen from the drop down box
        /// </summary>
        protected void btnTaskStatus_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            try
            {
                string strHiddenTaskClicked = hidTaskStatusClicked.Value;
               

                //load task information
                if (sender != null)
                {
                    HidePanels(true, true, true, false, true, true, true, true, true);
                    GetWebResponse("http_func_tasks_get", btnTaskStatus, true, true);
                    ResetSideBarButtons(btnTaskStatus);


                    SetSessionButton(btnTaskStatus);

                    if (lstTaskList.Items.Count > 0)
                    {
                        responseDiv.Visible = false;
                        taskDetailedStatusPanel.Visible = true;
                    }
                   
                    taskDetailedStatusPanel.Style.Add("cursor", "arrow");
                    lstTaskList.ClearSelection();

                    if (strHiddenTaskClicked.Length > 0)
                    {
                        try
                        {
                            // Setting Text to a task that is no longer listed throws; that case is
                            // logged and ignored so the listing still refreshes.
                            lstTaskList.Text = strHiddenTaskClicked;
                            // Passing btnTaskStatus as the sender makes the handler load the task
                            // details instead of emitting the overview script.
                            lstTaskList_SelectedIndexChanged(btnTaskStatus, EventArgs.Empty);
                        }
                        catch (Exception callerEx)
                        {
                            //suppress this error 
                            SilentPrintTracer.Tracer.Error(callerEx);
                        }

                        UpdateTasksStatusListing(true);
                        lstTaskList.Focus();
                    }

                }
                else
                {
                    UpdateTasksStatusListing(true);
                }

                //check if name of clicked task is incompatible with licence and if so disable new task creation and processing and show dialogue warning
                foreach (string strIncompatibleTask in SPGlobalVariables.IncompatibleTaskListing)
                {
                    // Task names are compared without regard to case. On a match every action
                    // except version and delete stays disabled, and the method returns before the
                    // enable script is registered.
                    if (strHiddenTaskClicked.ToLower() == strIncompatibleTask.ToLower())
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "disable", "$('.btn').attr('disabled', true);$('.ExistInst').attr('disabled', true);$('.proc').attr('disabled', true);$('#btnReturnVersion').removeAttr('disabled');$('#btnDeleteTask').removeAttr('disabled');" +
                            "alertConfirmation('The task " + strIncompatibleTask + " is not compatible with the current licence. Would you like to delete it?.', 'btnDeleteTask');", true);
                        return;
                    }
                }
                //ensure the user can create new, edit, delete and process tasks
                               
                ScriptManager.RegisterStartupScript(this, typeof(string), "enable", "$('.btn').removeAttr('disabled');$('.ExistInst').removeAttr('disabled');$('.proc').removeAttr('disabled');", true);



              
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnTaskStatus_Click", ex);
            }


        }




        /// <summary>
        /// When the user clicks on the name of a task in the task status summary box
        /// </summary>
        protected void lstTaskList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (sender == btnTaskStatus)
            {
                ShowTaskInformation();
                return;
            }

            // Each selected task registers a script under the same key. ScriptManager ignores a
            // key that is already registered, so only the first selected task gets its overview.
            int[] indexArray = lstTaskList.GetSelectedIndices();

            foreach (int index in indexArray)
            {
                //show the process task summary
                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "ShowTaskOverview", "ShowTaskOverview('" + lstTaskList.Items[index].Text + "');", true);
            }
        }




        /// <summary>
        /// Updates the task overview pane, once the list has been populated by the source data and/or when a selection changes
        /// </summary>
        private void ShowTaskInformation()
        {
            try
            {
                ScriptManager.RegisterStartupScript(this, typeof(string), "wait", "$('#lstTaskList').css('cursor', 'progress');", true);

                //reset the hidden field monitoring the detailed task information to false - this will be used to know
                //if the detailed information panel should now be defaulted to partially hidden - which it should be
                //the first time it is revealed
                hidFade.Value = "True";
                hidFullDetails.Value = "False";
                // The refresh timer is stopped while a selection loads, so a tick cannot overlap
                // the config request.
                taskDetailTimer.Enabled = false; //stop refresh timer while a selection is being made.

                string strTasks = "";

                foreach (ListItem li in lstTaskList.Items)
                {
                    li.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                }


                int[] indexArray = lstTaskList.GetSelectedIndices();

                if (indexArray.Length > 0)
                {
                    foreach (int index in indexArray)
                    {
                        // Selected task names are joined as path segments, e.g. "/TaskA/TaskB".
                        strTasks += "/" + lstTaskList.Items[index].Text;
                    }
                }
                else
                {
                    //no selection to worry about, just close panel
                    ScriptManager.RegisterStartupScript(this, typeof(string), "showTable", "$('#DetailTaskStatusPanel').hide();", true);
                    return;
                }


                GetWebResponse("http_func_config_get" + strTasks, lstTaskList, true, true);
                ScriptManager.RegisterStartupScript(this, typeof(string), "default", "$('#lstTaskList').css('cursor', 'default');", true);
                ScriptManager.RegisterStartupScript(this, typeof(string), "showTable", "$('#DetailTaskStatusPanel').hide();$('#DetailTaskStatusPanel').fadeIn(600);", true);


            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("lstTaskList_SelectedIndexChanged", ex);
            }
        }





        /// <summary>
        /// Occurs every x seconds and refreshes the task status list
        /// </summary>
        protected void taskDetailTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                DateTime lastUpdate;
                DateTime recentTime;
                bool hideTaskTable = false;
                string strLastUsedDateTime;
                
                try
                {
                    strLastUsedDateTime = hidDetailedTaskInfoLastUsed.Value;
                    // A missing or unparsable timestamp only logs an error; the refresh still runs
                    // and the panel is not hidden.
                    lastUpdate = Convert.ToDateTime(strLastUsedDateTime);
                    recentTime = DateTime.Now.AddMinutes(-20);

                    if (lastUpdate < recentTime)
                    {
                        //the user has been shown the detailed task information
                        //for more than 20 minutes, so hide it now
                        hideTaskTable = true;
                    }


                }
                catch (Exception call_ex)
                {
                    SilentPrintTracer.Tracer.Error(call_ex);
                }

                hidFade.Value = "True";
                string strTasks = "";

                int[] indexArray = lstTaskList.GetSelectedIndices();

                if (indexArray.Length > 0)
                {
                    foreach (int index in indexArray)
                    {
                        strTasks += "/" + lstTaskList.Items[index].Text;
                    }
                }
                else
                {
                    //no items are selected
                    return;
                }

                // This throwaway button exists only to give GetWebResponse a caller with the ID
                // btnHealthCheck.
                Button btnStatusButton = new Button();
                btnStatusButton.ID = "btnHealthCheck";
                // The config request must run before the status request because the status display
                // needs the previous health values from the config.
                GetWebResponse("http_func_config_get" + strTasks, lstTaskList, true, false); //get config here first because we need the previous health values
                GetWebResponse("http_func_tasks_status" + strTasks, btnStatusButton, true, false);

                if (hideTaskTable)
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "hideDetails", "HideTaskDetails();", true);
                }

            }
            catch (Exception ex)
            {
                // The timer is stopped on failure so a lasting error does not repeat on every
                // tick.
                taskDetailTimer.Enabled = false;
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("taskDetailTimer_Tick", ex);
            }

        }




        /// <summary>
        /// Occurs when the user clicks on the Edit Task button.
        /// This event hides the relevant panels and if necessary resets them and any stored results in the hidden fields etc.
        /// It also configures the visible panels before being revealed to the user.
        /// </summary>
        protected void btnEditTask_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            try
            {

                HidePanels(true, true, true, true, true, false, true, true, true);
                lblResponse.Text = "";
                lblNewTaskHeaderText.Visible = false; //hide this as it is part of the new task control
                ResetSideBarButtons(btnEditTask);
                SetSessionButton(btnEditTask);

                DeleteTrayOpenFlag();

                if (ddEditTaskList.Items.Count > 0)
                {
                    ddEditTaskList.Items.Clear();
                }

                List<string> taskList = GetTaskList(btnEditTask);

                // The list needs more than one entry, because its first item is the selection
                // prompt and not a task.
                if (taskList.Count > 1)
                {
                    foreach (string task in taskList)
                    {
                        ddEditTaskList.Items.Add(task);
                    }

                    PrinterList(ddPrinterList);

                    editTaskPanel.Visible = true;

                    btnEditTaskStartStopTask.Visible = false;

                    if (hidTaskStatusClicked.Value.Length > 0)
                    {
                        //if the user has clicked on a task in the task summary status prior to clicking
                        //edit task button, automatically select the task and refresh the panel info

                        ddEditTaskList.Text = hidTaskStatusClicked.Value;
                        // Passing null senders runs the edit-list handler as a refresh from code.
                        ddEditTaskList_SelectedIndexChanged(null, null);
                    }
                }
                else
                {
                    lblResponse.Text = "<h3>Task Edit</h3>No tasks could be located";
                }


            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnEditTask_Click", ex);
            }
        }



        //This section of the code relates to the controlling the new batch job facility

        /// <summary>
        /// This event occurs when the user tries to access the batch job facility from the main menu bar.
        /// </summary>
        /// <remarks></remarks>
        protected void btnBatchJobs_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            try
            {

                if (Session["SPVersion"] == null)
                {
                    // The version is looked up once per session and cached. If it still cannot be
                    // found, the batch panel is not opened.
                    CheckSPVersion();
                    if (Session["SPVersion"] == null)
                    {
                        throw new Exceptions.InvalidSPVersionException("Unable to establish which version of SilentPrint is currently is use", null);
                    }
                }
  
                HidePanels(true, true, true, true, false, true, true, true, true);
                EmptyResultTextFiles();
                DeleteTrayOpenFlag();
                ResetBatchJobPanel();
                
                SetSessionButton(btnBatchJobs);


                List<string> taskList = GetTaskList(btnBatchJobs);

                if (ddBatchTaskList.Items.Count > 0)
                {
                    ddBatchTaskList.Items.Clear();
                }

                foreach (string task in taskList)
                {
                    ddBatchTaskList.Items.Add(task);
                }

                // A count of two means the prompt plus one task, so the only task is selected for
                // the user.
                if (ddBatchTaskList.Items.Count == 2)
                {
                    //auto select it if the length is only two (this means there is just task + selection prompt)
                    ddBatchTaskList.Text = ddBatchTaskList.Items[1].Text;
                }

                ResetSideBarButtons(btnBatchJobs);

                lblResponse.Text = "";

                BatchJobPanel.Visible = true;

                //will only show advert panels for the Home version of the product
                if (Session["SPVersion"].ToString() == "Home")
                {
                    HidePanels(true, true, true, true, true, true, true, false, true);
                   
                    responseDiv.Visible = false;
                    EnterpriseAdvertPanel.Visible = true;
                    
                }
             
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnBatchJobs_Click", ex, "when attempting to access the batch job facility");
            }

        }



        /// <summary>
        /// Resets the batch job panel dialogue controls to their default states
        /// </summary>
        private void ResetBatchJobPanel()
        {
            try
            {
                if (ddSavedBatchJobs.Items.Count > 0)
                {
                    ddSavedBatchJobs.Items.Clear();
                }
                LoadBatchJobsDropDown(true);
                txtNewBatchJobName.Text = "";

                pnlBatchJobDetails.Visible = false;

                hidBatchFileList.Value = "";
                hidBatchFileListOriginal.Value = "";
                hidNewBatchJob.Value = "false";

                UpdateBatchJobTable();

                try
                {
                    if (ddBatchTaskList.Items.Count > 0)
                    {
                        // Index 0 is the selection prompt, so this returns the task choice to
                        // unselected.
                        ddBatchTaskList.SelectedIndex = 0;
                    }
                }
                catch
                {
                    //suppress this ex...just means it's not necessary to set it
                }

                ddBatchOrderBy.ClearSelection();

            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new System.Exception(ex.Message, ex.InnerException);
            }


        }





        /// <summary>
        /// Called when the task details table is hidden by a timed event,
        /// but needs to be hidden progromatically
        /// </summary>
        protected void btnHidtblDetailTaskStatusPanel_Click(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Updates the file types listbox to indicate user selection (the actual (hidden) selection)
        /// is made in the dropdown dlgFileTypes
        /// </summary>
        private void UpdateFileTypesList()
        {
            try
            {
                // hidFileTypes holds comma-separated type names, matched exactly and
                // case-sensitively against the list item text. Types not in the list are skipped.
                string[] strChosenArray = hidFileTypes.Value.Split(new char[] {','} );

                foreach (string ft in strChosenArray)
                {
                    foreach (ListItem li in chkLstFileMaskInput.Items)
                    {
                        if (ft == li.Text)
                        {
                            //while a task is being edited the existing selection is kept,
                            //otherwise the chosen file type is selected
                            li.Selected = editTaskPanel.Visible ? li.Selected : true;
                            break;
                        }
                    }
                }
    
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new System.Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Called when the file mask dialogue visibility is set by the custom 
        /// MyMultiSelect control logic.
        /// </summary>
        protected void btnShowFileTypes_Click(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Called when a file browse for the batch job files is initiated
        /// </summary>
        protected void btnBatchBrowse_Click(object sender, EventArgs e)
        {
            try
            {

                if (IsSystemTrayRunning())
                {

                    try
                    {
                        //create dialogue text file to instruct the system tray the type of browse that the client is looking for
                        //FOR BATCH LOCATION DIALOGUE TYPE IS CALLED "BatchSelect"
                        string strDialogueFile = Server.MapPath("~/Results/Dialogue_" + Session["computername"] + ".txt");

                        using (StreamWriter _SW = new StreamWriter(strDialogueFile))
                        {
                            // The type "BatchSelect" asks the tray for a batch file picker. It
                            // shares the per-computer dialogue file with the other browse types,
                            // so only the most recent request remains.
                            _SW.Write("BatchSelect," + hidResultsFileID.Value); //this last bit is the persistant identifier of the results file
                            SilentPrintTracer.Tracer.Trace("Written to the dialogue file at " + Server.MapPath("~/Results/" + "Dialogue_" + Session["computername"] + ".txt = BatchSelect," + hidResultsFileID.Value));
                        }

                        // The batch timer is started only after the dialogue file has been
                        // written, so polling never starts for a request the tray cannot see.
                        tmrBatchJob.Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        SilentPrintTracer.Tracer.Error(ex);
                        ResetForError("btnBatchBrowse_Click", ex, "when browsing for a batch job file");

                    }
                    finally
                    {
                        // This runs even when the write fails, so the batch table stays in step
                        // with the hidden file list.
                        UpdateBatchJobTable();
                        hidFade.Value = "True";
                    }

                }
                else
                {
                    SilentPrintTracer.Tracer.Trace("System tray running flag not identified");

                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('The browse facility is not available when the system tray is not running.\\n\\nPlease launch the system tray and try again.');", true);
                }

            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnBatchBrowse_Click", ex);
            }
        }
        
    }
}
