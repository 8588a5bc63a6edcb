/*
 * Handles postbacks for the page's text-file preferences, trigger-time spinner, task start/stop,
 * input-folder options, service logging level, licence panel and log search. The text-file
 * preferences travel in two directions. Saving checks the margins, refuses while any non-reserved
 * task is running, rewrites each task's printer output variables through the service, and only
 * then writes one pipe-separated line to ~/Settings/TextFileSettings. Loading reads that line back
 * through ReadTextFilePreferences into the dropdowns and textboxes. Most handlers report failure
 * by logging through Tracer and calling ResetForError, and report other outcomes through
 * ScriptManager startup alerts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using SilentPrintTracer;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Saves the font and margin choices for text-file printing. All four margins are checked
        /// before anything else, so every bad field shows its own error label in one postback. Next
        /// the handler asks the service for its task list and stops without changes if any
        /// non-reserved task is running. Each remaining task's configuration is then updated, and
        /// the settings file is written last. A failure while updating one task stops the loop, so
        /// tasks already updated keep the new values and the settings file is not rewritten.
        /// </summary>
        protected void btnSaveTxtFilePreferences_Click(object sender, EventArgs e)
        {
            Tracer.Trace("()");

            // The margins start at 0 and are filled by IsNumeric through its ref argument, then
            // reused for both the task updates and the settings file.
            int nTopMargin = 0;
            int nBottomMargin = 0;
            int nLeftMargin = 0;
            int nRightMargin = 0;

            // Collects failures from all four checks, so the handler returns only after every
            // label has been shown or cleared.
            bool bError = false;

            try
            {
                // Set before any early return so the page's fade effect is suppressed on this
                // postback, including when validation fails.
                hidFade.Value = "True";

                //---Check that all of the fields have been completed
                if (!IsNumeric(txtTopTxtFileMargin.Text, ref nTopMargin))
                {
                    // A failed field shows its label and a field that passes clears it, so labels
                    // left over from an earlier postback are reset.
                    lblErrorTopTxtFileMargin.Text = "Invalid margin";
                    lblErrorTopTxtFileMargin.Visible = true;
                    bError = true;
                }
                else
                {
                    lblErrorTopTxtFileMargin.Text = "";
                    lblErrorTopTxtFileMargin.Visible = false;
                }

                if (!IsNumeric(txtBottomTxtFileMargin.Text, ref nBottomMargin))
                {
                    lblErrorBottomTxtFileMargin.Text = "Invalid margin";
                    lblErrorBottomTxtFileMargin.Visible = true;
                    bError = true;
                }
                else
                {
                    lblErrorBottomTxtFileMargin.Text = "";
                    lblErrorBottomTxtFileMargin.Visible = false;
                }

                if (!IsNumeric(txtLeftTxtFileMargin.Text, ref nLeftMargin))
                {
                    lblErrorLeftTxtFileMargin.Text = "Invalid margin";
                    lblErrorLeftTxtFileMargin.Visible = true;
                    bError = true;
                }
                else
                {
                    lblErrorLeftTxtFileMargin.Text = "";
                    lblErrorLeftTxtFileMargin.Visible = false;
                }

                if (!IsNumeric(txtRightTxtFileMargin.Text, ref nRightMargin))
                {
                    lblErrorRightTxtFileMargin.Text = "Invalid margin";
                    lblErrorRightTxtFileMargin.Visible = true;
                    bError = true;
                }
                else
                {
                    lblErrorRightTxtFileMargin.Text = "";
                    lblErrorRightTxtFileMargin.Visible = false;
                }

                // Nothing is sent to the service unless all four margins passed.
                if (bError) return;

                // Maps each task name to its running flag; the ContainsKey checks below keep a
                // name returned twice from being updated twice.
                Dictionary<string, bool> oTaskList = new Dictionary<string, bool>();
                XmlDocument xDOM1 = new XmlDocument();

                //--We need to retrieve a list of current tasks
                xDOM1.LoadXml(GetWebResponse("http_func_tasks_get", btnSaveTxtFilePreferences, false, true));

                //--Check for an error message
                if (xDOM1.DocumentElement.Name.ToLower() == "error" && xDOM1.DocumentElement["message"] != null)
                {
                    // The service reports failure as an error root element with a message child,
                    // which is turned into an exception and handled by the outer catch.
                    throw new Exceptions.WebResponseException(xDOM1.DocumentElement["message"].InnerText, null);
                }

                string tk = "";

                //---Populate the list with our long term cached list of tasks
                foreach (XmlNode xN in xDOM1.DocumentElement.ChildNodes)
                {
                    //--Check SilentPrint is not running any of the current tasks
                    if (xN["running"] != null && xN["reserved"].InnerText.ToLower() != "true" && xN["running"].InnerText.ToLower() == "true")
                    {
                        // Returns before any task or file is changed, because the update loop
                        // below only starts after the whole list has been checked.
                        ScriptManager.RegisterStartupScript(this, typeof(string), "stopTasksAlert", "alert('All tasks need to be stopped before the text file preferences can be updated.');", true);
                        return;
                    }

                    //--Add the task to our list of tasks that need updating
                    if (xN.Name == "task" && xN["reserved"].InnerText.ToLower() != "true" && oTaskList.ContainsKey(xN["name"].InnerText) == false)
                    {
                        // Only task elements not marked reserved are collected, so reserved tasks
                        // keep their own text-file settings.
                        oTaskList.Add(xN["name"].InnerText, false);
                        tk = xN["name"].InnerText;

                        if (oTaskList.ContainsKey(tk))
                        {
                            // The service's running text is parsed and later passed to
                            // UpdateTextFileSettings as its start-task argument.
                            oTaskList[tk] = Convert.ToBoolean(xN["running"].InnerText);
                        }
                    }
                }

                //--Loop through our tasks and update the font settings within
                foreach (KeyValuePair<string, bool> entry in oTaskList)
                {
                    // Each task costs one fetch of its configuration and one update call, made in
                    // the order the dictionary enumerates its entries.
                    UpdateTextFileSettings(entry.Key, btnSaveTxtFilePreferences, entry.Value, nTopMargin, nBottomMargin, nLeftMargin, nRightMargin);
                }

                //---If we got this far we can now create the TextFileSettings file
                try
                {
                    // Passing false to the StreamWriter overwrites the file, so it always holds a
                    // single record.
                    using (StreamWriter hFile = new StreamWriter(this.Server.MapPath("~/Settings/TextFileSettings"), false))
                    {
                        // The order is font|size|colour|top|bottom|left|right, which matches the
                        // indexes ReadTextFilePreferences and LoadTextFileSettings expect. For
                        // example, Arial, 10, Black and margins 5, 5, 10, 10 give
                        // Arial|10|Black|5|5|10|10.
                        hFile.Write(ddFonts.Text + "|" + ddFontSizes.Text + "|" + ddFontColours.Text + "|" + nTopMargin.ToString() + "|" + nBottomMargin.ToString() + "|" + nLeftMargin.ToString() + "|" + nRightMargin.ToString());
                    }
                }
                catch (Exception writeEx)
                {
                    Tracer.Error(writeEx);
                    // Rethrown so the outer catch shows the error, which keeps the success alert
                    // below from being registered.
                    throw new Exceptions.WriteToFileException(writeEx.Message, writeEx.InnerException);
                }

                ScriptManager.RegisterStartupScript(this, typeof(string), "Success", "alert('Text file preferences have been updated successfully');", true);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                // Any failure above, including the service error and the write failure, ends here,
                // and the success alert is not shown.
                ResetForError("btnSaveFontPreferences_Click", ex, "when saving text file preferences");
            }
        }

        /// <summary>
        /// Reads the settings record saved by btnSaveTxtFilePreferences_Click and returns its split
        /// fields. Fields 0 to 6 are font, size, colour and the top, bottom, left and right
        /// margins. A missing file and a line with fewer than seven fields both throw. Any failure
        /// is logged and rethrown as a plain Exception that keeps the message and inner exception.
        /// LoadTextFileSettings relies on at least seven entries whenever this returns.
        /// </summary>
        string[] ReadTextFilePreferences()
        {
            Tracer.Trace("Reading text file preferences");

            string sTextFileConfigurationFile = "";
            string sRetValues = "";
            string[] oCurrentTextFileConfig = null;

            try
            {
                //---Set the path to the configuration file
                sTextFileConfigurationFile = Server.MapPath("~/Settings") + "//" + "TextFileSettings";

                //--Does the configuration file exist?
                if (File.Exists(sTextFileConfigurationFile))
                {
                    Tracer.Trace("Text file settings file located at " + sTextFileConfigurationFile);

                    //---Open the configuration file and retrieve the current text file settings
                    using (StreamReader oFile = new StreamReader(sTextFileConfigurationFile))
                    {
                        //--All settings are stored on the first line
                        string tempStr = oFile.ReadLine();

                        // An empty file makes ReadLine return null, so the Split below throws and
                        // the catch at the end turns that into the rethrown exception.
                        Tracer.Trace("Values read from text file setting file = " + tempStr);

                        //--Separate the values as they are stored as font|size|colour|top|bottom|left|right
                        oCurrentTextFileConfig = tempStr.Split(new Char[] { '|' });

                        //--Ensure that we have at least seven values
                        if (oCurrentTextFileConfig.Length < 7)
                        {
                            // Extra fields beyond seven are accepted and returned; callers only
                            // read indexes 0 to 6.
                            throw new Exceptions.MissingValuesException("The current text file settings file at " +
                                                                            sTextFileConfigurationFile + " does not contain all of the required variables");
                        }
                    }

                    //--Populate sRetValues with the values stored within the text file settings file
                    if (oCurrentTextFileConfig != null)
                    {
                        // Joins the fields with commas only for the trace line below; the returned
                        // array is what callers use.
                        for (int nCount = 0; nCount < oCurrentTextFileConfig.Length; nCount++)
                        {
                            if (nCount < (oCurrentTextFileConfig.Length - 1))
                            {
                                sRetValues += oCurrentTextFileConfig[nCount] + ",";
                            }
                            else
                            {
                                sRetValues += oCurrentTextFileConfig[nCount];
                            }
                        }
                    }
                }
                else
                {
                    //--If we reach here it is becuase the configuration file doesn't exist
                    throw new Exceptions.FileNotFoundException("Unable to locate the text file settings file at " +
                                                                    sTextFileConfigurationFile);
                }

                Tracer.Trace("Returned = " + sRetValues);
                //---Return these values to the calling function
                return oCurrentTextFileConfig;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new System.Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Fills the text-file preference controls from the stored record. Any problem mapping a
        /// field to a control is replaced by one message that names the settings file. Read
        /// failures from ReadTextFilePreferences pass straight to the outer catch.
        /// </summary>
        private void LoadTextFileSettings()
        {
            string sTextFileConfigurationFile = "";

            try
            {
                // The path is built again here only so the error message below can name it.
                Tracer.Trace("Loading text file preferences");

                //---Set the path to the configuration file
                sTextFileConfigurationFile = Server.MapPath("~/Settings") + "//" + "TextFileSettings";

                // Throws if the file is missing or short, so the indexes below always have seven
                // fields to read.
                string[] oCurrentTextFileConfig = ReadTextFilePreferences();

                //--Replace the content of each part of the form with the currently stored values being careful to catch any invalid entries.
                try
                {
                    // Title-casing the stored font does not affect the match below, which compares
                    // lowercased text with commas removed; for example, a stored times new roman
                    // matches an item named Times New Roman.
                    string sFontValue = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(oCurrentTextFileConfig[0].Trim().ToLower());
                    // The colour is title-cased before being assigned to the dropdown, so a stored
                    // black is set as Black.
                    string sFontColorValue = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(oCurrentTextFileConfig[2].Trim().ToLower());

                    foreach (ListItem li in ddFonts.Items)
                    {
                        // Every item that matches is marked selected, and an item that does not
                        // match is left as it was.
                        if (li.Text.ToLower().Replace(",", "").ToLower() == sFontValue.Replace(",", "").ToLower())
                        {
                            li.Selected = true;
                        }
                    }

                    // Setting a dropdown's Text selects the item with that value; a value not in
                    // the list throws and is reported by the catch below.
                    ddFontSizes.Text = oCurrentTextFileConfig[1].Trim();
                    ddFontColours.Text = sFontColorValue;

                    // Margins are copied as stored text, and they are only checked again when the
                    // user saves.
                    txtTopTxtFileMargin.Text = oCurrentTextFileConfig[3];
                    txtBottomTxtFileMargin.Text = oCurrentTextFileConfig[4];
                    txtLeftTxtFileMargin.Text = oCurrentTextFileConfig[5];
                    txtRightTxtFileMargin.Text = oCurrentTextFileConfig[6];
                }
                catch (Exception)
                {
                    // Replaces the original error so the user is pointed to the settings file
                    // rather than to a control.
                    throw new System.Exception("An invalid text file setting could not be displayed. Please check the text file settings file found at " +
                                                    sTextFileConfigurationFile, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new System.Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Rewrites the font and margin variables in one task's configuration and sends the result
        /// back through UpdateExistingTask, passing bStartTask along. Only outputs whose type
        /// matches FAOutput_PrinterCombi are changed, and only the seven variables named below. A
        /// variable missing from the configuration is not added. Any failure is logged and rethrown
        /// as an xmlConfigurationException, which stops the caller's loop over tasks.
        /// </summary>
        void UpdateTextFileSettings(string task, System.Web.UI.Control control, bool bStartTask, int nTopMargin, int nBottomMargin, int nLeftMargin, int nRightMargin)
        {
            try
            {
                Tracer.Trace("Task = " + task + ", Control = " + control.ID + ", Start Task = " + bStartTask + ", nTopMargin = " + nTopMargin + ", nBottomMargin = " + nBottomMargin + ", nLeftMargin = " + nLeftMargin + ", nRightMargin = " + nRightMargin);

                XmlDocument xDOM = new XmlDocument();

                //--Load the configuration for the task
                xDOM.LoadXml(GetWebResponse("http_func_config_get/" + task, control, false, true));

                XmlNode xNOutput = xDOM.DocumentElement["task"]["outputs"];

                // Each child of outputs is one output, holding a type and a list of variables.
                foreach (XmlNode xNOutputType in xNOutput.ChildNodes)
                {
                    XmlNode xNType = xNOutputType["type"];

                    //--Any agents that can be configured through the front end will be dealt with here
                    if (xNType.InnerText == IPOTypesEnum.FAOutput_PrinterCombi.ToString())
                    {
                        XmlNode xNVariables = xNOutputType["variables"];
                        foreach (XmlNode xNVariableEntry in xNVariables.ChildNodes)
                        {
                            XmlNode xNName = xNVariableEntry["name"];

                            //--See if we need to update the font values
                            if (xNName.InnerText == "func_var_string_font_family" ||
                                    xNName.InnerText == "func_var_int_font_size" ||
                                    xNName.InnerText == "func_var_string_font_colour" ||
                                    xNName.InnerText == "func_var_int_txt_margin_top_mm" ||
                                    xNName.InnerText == "func_var_int_txt_margin_bottom_mm" ||
                                    xNName.InnerText == "func_var_int_txt_margin_left_mm" ||
                                    xNName.InnerText == "func_var_int_txt_margin_right_mm")
                            {
                                // The value node is overwritten in place, so the same XmlDocument
                                // carries the change to UpdateExistingTask.
                                XmlNode xNValue = xNVariableEntry["value"];

                                //--Update based upon the variable name
                                switch (xNName.InnerText)
                                {
                                    case "func_var_string_font_family":
                                        // Font, size and colour come straight from the dropdowns,
                                        // while the margins use the numbers already checked by the
                                        // save handler.
                                        xNValue.InnerText = ddFonts.Text;
                                        Tracer.Trace("Updated func_var_string_font_family to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_int_font_size":
                                        xNValue.InnerText = ddFontSizes.Text;
                                        Tracer.Trace("Updated func_var_int_font_size to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_string_font_colour":
                                        xNValue.InnerText = ddFontColours.Text;
                                        Tracer.Trace("Updated func_var_string_font_colour to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_int_txt_margin_top_mm":
                                        // The margin is written as plain digits; a top margin of 5
                                        // becomes the text 5.
                                        xNValue.InnerText = nTopMargin.ToString();
                                        Tracer.Trace("Updated func_var_int_txt_margin_top_mm to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_int_txt_margin_bottom_mm":
                                        xNValue.InnerText = nBottomMargin.ToString();
                                        Tracer.Trace("Updated func_var_int_txt_margin_bottom_mm to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_int_txt_margin_left_mm":
                                        xNValue.InnerText = nLeftMargin.ToString();
                                        Tracer.Trace("Updated func_var_int_txt_margin_left_mm to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                    case "func_var_int_txt_margin_right_mm":
                                        xNValue.InnerText = nRightMargin.ToString();
                                        Tracer.Trace("Updated func_var_int_txt_margin_right_mm to " + xNValue.InnerText + " for the task named " + task);
                                        break;
                                }
                            }
                        }
                    }
                }

                // Only the task element's markup is sent, without the wrapping root returned by
                // the service.
                UpdateExistingTask(task, xDOM.DocumentElement["task"].OuterXml, bStartTask, false);

                Tracer.Trace("The text file preferences have been successfully updated");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exceptions.xmlConfigurationException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Ticks every unticked file type. The change handler is called only when at least one item
        /// actually changed, and it is given null sender and arguments.
        /// </summary>
        protected void btnSelectAllFileTypes_Click(object sender, EventArgs e)
        {
            try
            {
                bool blnChanged = false;

                // The query is lazy and is evaluated during the loop. Changing Selected does not
                // alter the item collection being enumerated.
                IEnumerable<ListItem> fileTypes = from ListItem fileType in chkLstFileMaskInput.Items where !fileType.Selected select fileType;

                foreach (ListItem li in fileTypes)
                {
                    li.Selected = true;
                    blnChanged = true;
                }

                if (blnChanged == true)
                {
                    // Lets the input mask logic react as if the user had changed the list; this is
                    // skipped when everything was already ticked.
                    chkLstFileMaskInput_SelectedIndexChanged(null, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnSelectAllFileTypes_Click", ex, "when selecting all of the file types");
            }
        }

        /// <summary>
        /// Mirror of btnSelectAllFileTypes_Click: unticks every ticked type and calls the change
        /// handler only if something changed.
        /// </summary>
        protected void btnDeSelectAllFileTypes_Click(object sender, EventArgs e)
        {
            try
            {
                bool blnChanged = false;

                IEnumerable<ListItem> fileTypes = from ListItem fileType in chkLstFileMaskInput.Items where fileType.Selected select fileType;

                foreach (ListItem li in fileTypes)
                {
                    li.Selected = false;
                    blnChanged = true;
                }

                if (blnChanged == true)
                {
                    chkLstFileMaskInput_SelectedIndexChanged(null, null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnDeSelectAllFileTypes_Click", ex, "when deselecting all of the file types");
            }
        }

        /// <summary>
        /// Spinner up button; which field moves is decided by hidTriggerHour inside
        /// AdjustTriggerTimeSelection.
        /// </summary>
        protected void up_Click(object sender, EventArgs e)
        {
            AdjustTriggerTimeSelection(true);
        }

        protected void down_Click(object sender, EventArgs e)
        {
            AdjustTriggerTimeSelection(false);
        }

        /// <summary>
        /// Steps the trigger hour by one or the minute by five, wrapping at the ends, and writes
        /// the result back as two digits. For example, hour 23 up gives 00, hour 00 down gives 23,
        /// minute 55 up gives 00 and minute 00 down gives 55. A minute that is not a multiple of
        /// five stays off the grid: 07 up gives 12, and 57 up wraps to 00 because the check is
        /// below 55. Non-numeric text makes Convert.ToInt32 throw, which goes to ResetForError.
        /// contentPanel.Update still runs afterwards.
        /// </summary>
        private void AdjustTriggerTimeSelection(bool bUp)
        {
            // The hidden field records which box the user last picked. Any value other than
            // triggerHour moves the minutes.
            bool bHour = (hidTriggerHour.Value == "triggerHour" ? true : false);

            int nTriggerHour = 0;
            int nTriggerMinute = 0;
            // Only the update value for the chosen field is computed; the other stays 0 and is not
            // written to its textbox.
            int nUpdateHour = 0;
            int nUpdateMinute = 0;

            try
            {
                nTriggerHour = Convert.ToInt32(triggerHour.Text);
                nTriggerMinute = Convert.ToInt32(triggerMinute.Text);

                if (bUp == true)
                {
                    if (bHour == true)
                    {
                        if (nTriggerHour < 23)
                        {
                            nUpdateHour = (nTriggerHour) + 1;
                        }
                        else
                        {
                            nUpdateHour = 0;
                        }
                    }
                    else
                    {
                        if (nTriggerMinute < 55)
                        {
                            nUpdateMinute = (nTriggerMinute) + 5;
                        }
                        else
                        {
                            nUpdateMinute = 0;
                        }
                    }
                }
                else if (bUp == false)
                {
                    if (bHour == true)
                    {
                        if (nTriggerHour > 0)
                        {
                            nUpdateHour = (nTriggerHour) - 1;
                        }
                        else
                        {
                            nUpdateHour = 23;
                        }
                    }
                    else
                    {
                        if (nTriggerMinute > 0)
                        {
                            nUpdateMinute = (nTriggerMinute) - 5;
                        }
                        else
                        {
                            nUpdateMinute = 55;
                        }
                    }
                }

                //--Update the textboxes
                if (bHour)
                {
                    // Pads single digits, so 7 is shown as 07.
                    if (nUpdateHour.ToString().Length < 2)
                    {
                        triggerHour.Text = "0" + nUpdateHour.ToString();
                    }
                    else
                    {
                        triggerHour.Text = nUpdateHour.ToString();
                    }
                }
                else
                {
                    if (nUpdateMinute.ToString().Length < 2)
                    {
                        triggerMinute.Text = "0" + nUpdateMinute.ToString();
                    }
                    else
                    {
                        triggerMinute.Text = nUpdateMinute.ToString();
                    }
                }

                //--Use JavaScript so that the calendar won't feel smothered alive(again)!
                if (bHour)
                {
                    // Reapplies the selected field on the client after the partial postback, so
                    // the hour or minute box stays highlighted.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "SetTrigger", "SetTriggerTimeType('triggerHour');", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "SetTrigger", "SetTriggerTimeType('triggerMinute');", true);
                }

                //--Force the trigger
                if (bHour)
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "SetTrigger", "SetTriggerTimeType('triggerHour');", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "SetTrigger", "SetTriggerTimeType('triggerMinute');", true);
                }

                // Returns focus to the spinner so repeated clicks continue on the same field.
                ScriptManager.RegisterStartupScript(this, typeof(string), "KeepFocys", "ResetTriggerFocus();", true);
            }
            catch (Exception oEx)
            {
                Tracer.Error(oEx);
                ResetForError("AdjustTriggerTimeSelection", oEx, "");
            }

            //--Ensure that all content has been updated
            contentPanel.Update();
        }

        /// <summary>
        /// Starts or stops the task selected in ddEditTaskList, according to the button's current
        /// caption. After the request, HasTaskStoppedStarted confirms the new state. Only then does
        /// the caption flip and the edit controls get locked or unlocked on the client. If the
        /// state was not reached, an alert is shown and the button keeps its caption.
        /// </summary>
        protected void btnEditTaskStartStopTask_Click(object sender, EventArgs e)
        {
            try
            {
                bool bResult = false;
                string strURL = "";
                string strRequestedStatus = "";


                //--Identify whether the task is to be started or stopped
                if (btnEditTaskStartStopTask.Text == "Start")
                {
                    // The task name is appended to the function path, as in the other task calls.
                    strURL = "http_func_task_start/" + ddEditTaskList.Text;
                    // The requested status is kept as the text true or false because
                    // HasTaskStoppedStarted takes it in that form.
                    strRequestedStatus = "true";
                }
                else
                {
                    strURL = "http_func_task_stop/" + ddEditTaskList.Text;
                    strRequestedStatus = "false";
                }

                //--Use the appropriate URL
                GetWebResponse(strURL, btnEditTaskStartStopTask, false, true);

                bResult = HasTaskStoppedStarted(ddEditTaskList.Text, strRequestedStatus, btnEditTaskStartStopTask);

                if (!bResult)
                {
                    // Returns before the caption changes, so the next click repeats the same start
                    // or stop request.
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('It has not been possible to " + (strRequestedStatus == "true" ? "start " : "stop ") + "the task named " + ddEditTaskList.Text + "');", true);
                    return;
                }

                if (strRequestedStatus == "true")
                {
                    //--Switch button to Stop
                    btnEditTaskStartStopTask.Text = "Stop";

                    //--Use JavaScript to disable controls
                    ScriptManager.RegisterStartupScript(this, typeof(string), "disableEdit", "DisableEditControls('" + ddEditTaskList.Text + "',false);", true);
                }
                else
                {
                    //--Switch button to Start
                    btnEditTaskStartStopTask.Text = "Start";

                    //--Enable controls
                    ScriptManager.RegisterStartupScript(this, typeof(string), "enableEdit", "EnableEditControls('" + ddEditTaskList.Text + "');", true);
                }
            }
            catch (Exception oEx)
            {
                Tracer.Error(oEx);
                // After an exception the button is hidden, so no further start or stop can be sent
                // from this view until it is shown again.
                btnEditTaskStartStopTask.Visible = false;
                ResetForError("btnEditTaskStartStopTask_Click", oEx, "");
            }
        }

        /// <summary>
        /// Keeps the sub-folder option ticked while a zip or pst file type is selected. If the user
        /// unticks it in that case, it is ticked again and an explanatory alert is shown. Ticking
        /// it, or unticking it with neither type selected, makes no change.
        /// </summary>
        protected void chkInputSubFolders_CheckedChanged(object sender, EventArgs e)
        {
            bool zipOrPSTisSelected = false;
            hidFade.Value = "True";

            try
            {
                //--Check to see if we need to inform them that they have to tick this option now
                foreach(ListItem li in chkLstFileMaskInput.Items)
                {
                    if(li.Selected)
                    {
                        // The match ignores case, so Zip and PST also count.
                        if(li.Text.ToLower() == "zip" || li.Text.ToLower() == "pst")
                        {
                            zipOrPSTisSelected = true;
                        }
                    }
                }
                //--If they've unticked this option, they need to know about this
                if (!chkInputSubFolders.Checked)
                {
                    if(zipOrPSTisSelected)
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "informUser", "alert('The \\'Look for files to process within sub folders?\\' option has been automatically selected as zip and pst files require this to process correctly.');", true);
                        chkInputSubFolders.Checked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("chkInputSubFolders_CheckedChanged", ex, "");
            }
        }

        /// <summary>
        /// Sets a service logging level by calling strFunction with the dropdown's value appended.
        /// The call succeeds only when every child of the response root is a report element reading
        /// "logging set: " followed by the level, compared without case. For example, level Debug
        /// expects "logging set: debug". A root with no children passes, and any other child throws
        /// with its text as the message.
        /// </summary>
        void UpdateServiceLogOption(string strFunction, DropDownList dd)
        {
            try
            {
                Tracer.Trace("Function = " + strFunction + ", Dropdown ID = " + dd.ID.ToString());
                XmlDocument xDOM = new XmlDocument();

                //--Load the response from the web server
                xDOM.LoadXml(GetWebResponse(strFunction + "/" + dd.Text, dd, false, true));

                // Enumerating an XmlElement walks its child nodes.
                foreach (XmlNode xN in xDOM.DocumentElement)
                {
                    if (!(xN.Name.ToLower() == "report" && xN.InnerText.ToLower() == "logging set: " + dd.Text.ToLower()))
                    {
                        throw new Exceptions.WebResponseException(xN.InnerText);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                // Every failure, including a mismatched reply, leaves as a WebResponseException,
                // so callers handle one exception type.
                throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Changes the task logging level on the service first, and stores it in
        /// SPGlobalVariables.SPConfig only once the service has confirmed it.
        /// </summary>
        protected void ddServiceTaskLogTracing_SelectedIndexChanged(object sender, EventArgs e)
        {
            //--Use JavaScript to stop the fade effect that would be applied from happening
            ScriptManager.RegisterStartupScript(this, typeof(string), "stopfade", "$('#hidFade').val('True');", true);

            try
            {
                UpdateServiceLogOption("http_func_logging_task", ddServiceTaskLogTracing);

                // Skipped when UpdateServiceLogOption throws, so the stored level never gets ahead
                // of the service.
                SPGlobalVariables.SPConfig["ServiceTaskLogLevel"] = ddServiceTaskLogTracing.Text;
                Tracer.Trace("New service tasks logging level set to " + ddServiceTaskLogTracing.Text);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("ddServiceTaskLogTracing_SelectedIndexChanged", ex, "when selecting the level of logging");
            }
        }
        //--Reserved log tracing option is not used anymore

        protected void ddServiceReservedLogTracing_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any input order other than Default unticks the batch summary option. Choosing Default
        /// again does not tick it back.
        /// </summary>
        protected void ddNewTaskInputOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddNewTaskInputOrder.Text != "Default")
            {
                chkPrintBatchSummary.Checked = false;
            }
        }

        /// <summary>
        /// Activates or deactivates the licence, according to the button caption. Activation needs
        /// a non-empty username and password, hides the button, and passes the credentials to
        /// SPGlobalVariables.SPLicence before activating. Deactivation clears the password box. The
        /// finally block runs UpdateLicenceInformation on every path, including the early returns
        /// for missing input and any exception.
        /// </summary>
        protected void btnActivateDeactivate_Click(object sender, EventArgs e)
        {
            Tracer.Trace("()");

            try
            {
                if (btnActivateDeactivate.Text == "Activate SilentPrint3")
                {
                    if (String.IsNullOrEmpty(txtUserName.Text))
                    {
                        Tracer.Trace("Username is empty");
                        // The script also moves focus to the empty field on the client.
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please enter a username');$('#txtUserName').focus();", true);
                        return;
                    }
                    else
                    {
                        Tracer.Trace("Username = " + txtUserName.Text);
                    }

                    if (String.IsNullOrEmpty(txtUserPassword.Text))
                    {
                        Tracer.Trace("Password is empty");
                        ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Please enter a password');$('#txtUserPassword').focus();", true);
                        return;
                    }
                    else
                    {
                        // Only the presence of a password is traced, never its value.
                        Tracer.Trace("Password has been entered");
                    }

                    //--Actiate the licence
                    btnActivateDeactivate.Visible = false;

                    // Both branches only write a trace; the calls below use the licence object
                    // either way.
                    if (SPGlobalVariables.SPLicence != null)
                    {
                        Tracer.Trace("Licence object is not null");
                    }
                    else
                    {
                        Tracer.Trace("Licence object is null");
                    }

                    Tracer.Trace("About to set credentials");

                    //--Set the credentials
                    SPGlobalVariables.SPLicence.SetCredentials(txtUserName.Text, txtUserPassword.Text);

                    Tracer.Trace("About to activate licence");

                    //--Activate the licence
                    SPGlobalVariables.SPLicence.ActivateSilentPrint();

                    Tracer.Trace("Passed activate licence stage");
                }
                else
                {
                    //--Deactivate the liocence
                    Tracer.Trace("About to de-activate licence");

                    SPGlobalVariables.SPLicence.DeactivateSilentPrint();

                    // The username is left in place, so only the password must be typed again to
                    // reactivate.
                    txtUserPassword.Text = "";
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("ddServiceReservedLogTracing_SelectedIndexChanged", ex, "");
            }
            finally
            {
                Tracer.Trace("About to update licence information");
                //--Ensure that the licence status and action buttons are updated
                UpdateLicenceInformation();
            }
        }

        /// <summary>
        /// Shows the licence panel after hiding the other panels and resetting the sidebar and the
        /// session button. Whether the action button reads Activate or Deactivate, and whether the
        /// credential boxes are editable, depends only on whether nLicenceStatusID equals 2. The
        /// username box is refilled from the licence email on every visit. The version check runs
        /// only while Session has no SPVersion.
        /// </summary>
        protected void btnLicence_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                //--Clear response control
                lblResponse.Text = "";

                // The ninth argument is false while the others are true, which leaves one panel
                // not hidden.
                HidePanels(true, true, true, true, true, true, true, true, false);

                //--Reset the error fields
                lblLicenceStatusAdditionalInfo.Visible = false;
                lblLicenceErrorMessage.Visible = false;

                //--Reset sidebar buttons
                ResetSideBarButtons(btnLicence);

                //--Set session button
                SetSessionButton(btnLicence);

                //--Ensure that the licence button is activated/deactivated appropriately
                //--If we're licenced we need a deactivate button
                if (SPGlobalVariables.SPLicence.nLicenceStatusID == 2)
                {
                    btnActivateDeactivate.Text = "Deactivate SilentPrint3";
                    txtUserName.Enabled = false;
                    // A fixed mask is shown in place of a password, and the box is disabled so it
                    // cannot be edited or submitted.
                    txtUserPassword.Text = "*********";
                    txtUserPassword.Enabled = false;
                }
                else
                {
                    btnActivateDeactivate.Text = "Activate SilentPrint3";
                    txtUserName.Enabled = true;
                    txtUserPassword.Text = "";
                    txtUserPassword.Enabled = true;
                }


                //---Ensure that the form only needs to be populated once
                txtUserName.Text = SPGlobalVariables.SPLicence.sEmailAddress;

                //--Update licence information
                UpdateLicenceInformation();

                //--We'll need to check for versioninfo.xml if we don't know what version of SP we have installed
                if (Session["SPVersion"] == null)
                {
                    // Once a version is in Session, the offline notice is hidden instead of
                    // checking again.
                    CheckSPVersion();
                }
                else
                {
                    LicOffline.Visible = false;
                }

                //--Show the panel
                LicencePanel.Visible = true;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnLicence_Click", ex, "");
            }
        }

        /// <summary>
        /// Returns the log search form to its first task entry and empties both the input and
        /// output lists.
        /// </summary>
        protected void btnClearSearch_Click(object sender, EventArgs e)
        {
            this.ddLogTasks.SelectedIndex = 0;
            this.lstLogInputs.Items.Clear();
            this.lstLogOutputs.Items.Clear();
        }

        /// <summary>
        /// Builds a log request from the chosen task, inputs, outputs, line limit and levels, and
        /// sends it by POST to the service's http_func_get_log function. The XML reply is written
        /// into a new file under ~/Logs and shown through ShowSystemLog. Older logs are removed
        /// first by DeleteOldLogs. The wait cursor is cleared in the finally block on every path
        /// after the task check. The early return for no task happens before the try, so it does
        /// not clear the cursor.
        /// </summary>
        protected void btnRunSearch_Click(object sender, EventArgs e)
        {
            lblLogValidateError.Text = "";

            //--Remove any previously created log files
            DeleteOldLogs();

            WebClient wc = new WebClient();

            //--Fetch selected task
            string SelectedTask = ddLogTasks.Text;

            //--Fetch any selected inputs
            string SelectedInputs = "";

            //--Fetch any selected outputs
            string SelectedOutputs = "";

            // The placeholder text means no task was chosen. The alert is registered against
            // contentPanel, so it runs after that panel's partial update.
            if (SelectedTask == "Please select Task")
            {
                hidFade.Value = "True";
                ScriptManager.RegisterStartupScript(this.contentPanel, this.contentPanel.GetType(), "alert", "alert('Please select a task');", true);
                return;
            }

            try
            {
                //--Get value for SPServiceIP from configuration
                string SPServiceIPEndpoint = SPGlobalVariables.SPConfig["SPServiceIP"];

                //--Ensure that we have found it
                if (SPServiceIPEndpoint == null || SPServiceIPEndpoint.Length < 1)
                {
                    // The endpoint is used as a prefix, and the function name is appended directly
                    // to it.
                    throw new Exceptions.MissingConfigurationException("Unable to locate a value for SPServiceIP within the configuration file");
                }

                //--See what selections are available
                foreach (int i in this.lstLogInputs.GetSelectedIndices())
                {
                    SelectedInputs += this.lstLogInputs.Items[i].Value + "/";
                }

                // Drops the trailing slash. For example, inputs in1 and in2 give in1/in2.
                SelectedInputs = (SelectedInputs.Length > 0 ? SelectedInputs.Substring(0, SelectedInputs.Length - 1) : "");

                //--Fetch the outputs
                foreach (int i in this.lstLogOutputs.GetSelectedIndices())
                {
                    SelectedOutputs += this.lstLogOutputs.Items[i].Value + "/";
                }

                SelectedOutputs = (SelectedOutputs.Length > 0 ? SelectedOutputs.Substring(0, SelectedOutputs.Length - 1) : "");

                // Empty parts are left out. Task A with inputs in1/in2 and output out1 gives
                // /A/in1/in2/out1, while task A with nothing selected gives /A.
                string sURI = "/" + SelectedTask + (SelectedInputs.Length > 0 ? "/" + SelectedInputs : "") + (SelectedOutputs.Length > 0 ? "/" + SelectedOutputs : "");

                // With a limit of 50 and the Error level selected, the filter becomes
                // <root><lines>50</lines><level>Error</level></root>.
                string sFilterXML = "<root>";

                bool bFilterIsSet = false;//--This will be set to true if a filter has been requested and will be overidden
                                          //--if no filter has been set programmatically

                //--See if the total number of lines to return has been set
                if (!string.IsNullOrEmpty(this.txtLogAmountLines.Text))
                {
                    //--Just ensure that the value is a number
                    int nLines;

                    try
                    {
                        // Zero, negative and non-numeric values add no lines element; a
                        // non-numeric value is only traced.
                        nLines = Convert.ToInt32(this.txtLogAmountLines.Text);

                        if (nLines > 0)
                        {
                            sFilterXML += "<lines>" + this.txtLogAmountLines.Text + "</lines>";

                            Tracer.Trace("Amount of log lines to display = " + this.txtLogAmountLines.Text);

                            bFilterIsSet = true;
                        }

                    }
                    catch (Exception ex)
                    {
                        //--I have no intention of telling the user about this because the setting of the total amount of lines
                        //--to be returned is an option at the moment and the try catch parameter is designed to avoid users
                        //--entering alpha as this isn't permitted

                        Tracer.Error(ex);
                    }
                }

                //--See which log levels have been set
                foreach (ListItem li in this.lstServiceLogLevel.Items)
                {
                    if (li.Selected)
                    {
                        // Concatenating a ListItem uses its ToString, which gives the item's text.
                        sFilterXML += "<level>" + li + "</level>";

                        Tracer.Trace("Log level " + li + " has been included in the log filter");

                        bFilterIsSet = true;
                    }
                }

                sFilterXML += "</root>";

                //--If no filters have been set there is no need to waste the overheads of the filtering mechanisms
                if (!bFilterIsSet) sFilterXML = "";

                Tracer.Trace("FilterXML = " + sFilterXML);

                Tracer.Trace("Attempting to post to the url: " + SPServiceIPEndpoint + "http_func_get_log" + sURI);

                //--Fetch the values posted from the rest service
                string x = wc.UploadString(SPServiceIPEndpoint + "http_func_get_log" + sURI, sFilterXML);

                //--Now we need to ensure that we received a response
                if (x.Length > 0)
                {
                    //--Convert it into xml
                    XmlDocument xDOM = new XmlDocument();
                    xDOM.LoadXml(x);

                    // Tick counts give each run its own file name, for example A_<ticks>.log.
                    string datestamp = DateTime.Now.Ticks.ToString();

                    //--Create a unique filename within the logs folder
                    string sLogFolder = Path.GetFullPath(Server.MapPath("~/Logs")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    // GetFullPath resolves any separators or .. segments in the task name before
                    // the check below.
                    string sFilename = Path.GetFullPath(Path.Combine(sLogFolder, SelectedTask + "_" + datestamp + ".log"));

                    string sFileFolder = Path.GetDirectoryName(sFilename);

                    // A task name that resolves outside the Logs folder is rejected, so the file
                    // is only ever created directly in that folder.
                    if (sFileFolder == null || !string.Equals(sFileFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), sLogFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("The task name " + SelectedTask + " cannot be used to create a log file");
                    }

                    bool bAppendLogsToFile = false;

                    //--Read each of anumber of log files written to one xml file by the rest service
                    foreach (XmlNode log in xDOM.DocumentElement.ChildNodes)
                    {
                        if (log.Name == "log")
                        {
                            //--Specifiy the (input/output) log id from the name attribute
                            foreach (XmlAttribute logname in log.Attributes)
                            {
                                //--Add a blank line between the Service's logs
                                if (logname.Name == "Name")
                                {
                                    // The first header creates or truncates the file, and later
                                    // headers append after two blank lines, so each run starts a
                                    // fresh file.
                                    using (StreamWriter oFile = new StreamWriter(sFilename, bAppendLogsToFile))
                                    {
                                        if (bAppendLogsToFile)
                                        {
                                            oFile.WriteLine("");
                                            oFile.WriteLine("");
                                        }

                                        oFile.WriteLine(logname.Value + " - Log");
                                        oFile.WriteLine("");

                                        bAppendLogsToFile = true;
                                    }
                                }
                            }

                            //--Write the log results to a file
                            XmlNode xNLogs = null;

                            try
                            {
                                //--Manage noted issues with typeware systems producing output
                                //--with an additional logs level defined.
                                xNLogs = log["log"];

                                // Some replies wrap the entries in one more log element; when
                                // there is no such child, the entries are read from the outer
                                // element.
                                if (xNLogs == null)
                                    xNLogs = log;
                            }
                            catch
                            {
                                xNLogs = log;
                            }

                            foreach (XmlNode logentry in xNLogs.ChildNodes)
                            {
                                // Right-aligns the entry name in 11 characters and adds a space,
                                // so error becomes six spaces, error and a trailing space,
                                // followed by any attributes as name=value and then the text.
                                string logline = logentry.Name.PadLeft(11) + " ";

                                if ((logentry.Attributes != null) && (logentry.Attributes.Count > 0))
                                {
                                    foreach (XmlAttribute logattr in logentry.Attributes)
                                    {
                                        logline += logattr.Name + "=" + logattr.Value + " ";
                                    }
                                }

                                if (logentry.InnerText.Length > 0)
                                {
                                    logline += logentry.InnerText;
                                }

                                // Each line is appended by reopening the file, so lines keep their
                                // reply order after the headers.
                                using (StreamWriter oFile = new StreamWriter(sFilename, true))
                                {
                                    oFile.WriteLine(logline);
                                }
                            }
                        }
                    }

                    Tracer.Trace("Successfully created log text file at " + sFilename);

                    //--Show the log file contents
                    //--We only need the filename and not the whole path as this function will only ever read from the one location
                    ShowSystemLog(Path.GetFileName(sFilename));
                }
                else
                {
                    // An empty reply is reported through the overload that takes a message string.
                    ResetForError("btnRunSearch_Click", "No response was received from the service", "when requesting log file content");
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnRunSearch_Click", ex, "when creating a log file");
            }
            finally
            {
                // Registered whether the request succeeded, failed or got an empty reply.
                ScriptManager.RegisterStartupScript(this, typeof(string), "clear", "ClearWaitCursor();", true);
            }
        }

        /// <summary>
        /// Shows the fixed file system_tray_log.txt through the same viewer as the log search,
        /// reporting any failure through ResetForError.
        /// </summary>
        protected void btnViewSystemTrayLogs_Click(object sender, EventArgs e)
        {
            try
            {
                ShowSystemLog("system_tray_log.txt");
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnViewSystemTrayLogs_Click", ex, "when opening the system tray log");
            }
        }
    }
}
