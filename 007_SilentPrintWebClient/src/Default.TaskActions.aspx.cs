namespace SilentPrintWebClient
{
    #region Using Statements

    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Configuration;

    using static SilentPrintWebClient.Exceptions;

    using SilentPrintTracer;

    #endregion

    public partial class Default : Page
    {
        #region Methods

        #region HTML Construction

        /// <summary>
        /// A method that adds a new row, and populates it, to an existing table on the Default.aspx page.
        /// </summary>
        /// <param name="tblName">The table to modify</param>
        /// <param name="leftValue">The text to insert into the left hand cell of the table</param>
        /// <param name="leftCellWidth">The width of the left hand cell to set</param>
        /// <param name="rightValue">The text to insert into the right hand cell of the table</param>
        /// <param name="rightCellWidth">The width of the right hand cell to set</param>
        /// <param name="attribs">Array containing the additional attributes and their values to be added to the cells</param>
        /// <param name="nCellToApplyAttribs">The identifer of the cell that will have the attribute and value added to it</param>
        private void AddRowToTable2Cells(Table tblName, string leftValue, int leftCellWidth, string rightValue, int rightCellWidth, string[] attribs, int nCellToApplyAttribs)
        {
            try
            {
                //Setup HTML Table elements            
                TableRow tr = new TableRow();
                TableCell tc = new TableCell();
                TableCell tc2 = new TableCell();

                //Fill in table cell info
                tc.Text = leftValue;
                if (leftCellWidth > 0)
                {
                    tc.Width = leftCellWidth;
                }

                tc2.Text = rightValue;
                if (rightCellWidth > 0)
                {
                    tc2.Width = rightCellWidth;
                }


                //add table cells to the row
                tr.Cells.Add(tc);
                tr.Cells.Add(tc2);

                //If we have attributes to add, then add them to the cells
                if (attribs != null)
                {
                    if (attribs.Length == 2)
                    {
                        if (nCellToApplyAttribs == 1)
                        {
                            tc.Attributes.Add(attribs[0], attribs[1]);
                        }
                        else
                        {
                            tc2.Attributes.Add(attribs[0], attribs[1]);
                        }

                        tc.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");

                    }

                    if (attribs.Length == 4)
                    {
                        tc.Attributes.Add(attribs[0], attribs[1]);
                        tc.Attributes.Add(attribs[2], attribs[3]);
                        tc.Attributes["class"] = "stop";

                        tc2.Attributes.Add(attribs[0], attribs[1]);
                        tc2.Attributes.Add(attribs[2], attribs[3]);
                        tc2.Attributes["class"] = "stop";
                    }
                }

                //add css to tasktable if it is a table of tasks to disapply policy as in IE7 <tr:hover> is not supported - http://support.microsoft.com/kb/942102
                if (tblName.ID == "taskTable")
                {                    
                    if (rightValue == hidTaskStatusClicked.Value)
                    {
                        tr.CssClass = "SelectedTask";
                    }
                }

                //add the row to the actual table
                tblName.Rows.Add(tr);
            }
            catch (Exception ex)
            {
                //Log and re-throw the exception as one we can use for user message
                Tracer.Error(ex);
                throw new HTMLTableCreationException(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// A method that adds a new row, and populates it, to an existing table on the Default.aspx page.
        /// </summary>
        /// <param name="tblName">The table to modify</param>
        /// <param name="cell1Text">The text to populate cell 1 with</param>
        /// <param name="cell1Width">The width of the cell to set</param>
        /// <param name="cell2Text">The text to populate cell 2 with</param>
        /// <param name="cell2Width">The width of the cell to set</param>
        /// <param name="cell3Text">The text to populate cell 3 with</param>
        /// <param name="cell3Width">The width of the cell to set</param>
        /// <param name="attribs">Array containing the additional attributes and their values to be added to the third cell</param>
        /// <param name="bAddCursor">A bool that will set the cursor to behave like a hyperlink when things hover over it</param>
        /// <param name="nCursorColumn">An int that identifies which column number the HyperCursor should be applied to, if it is to be applied</param>
        private void AddRowToTable3Cells(Table tblName, string cell1Text, int cell1Width, string cell2Text, int cell2Width, string cell3Text, int cell3Width, string[] attribs, bool bAddCursor, int nCursorColumn)
        {
            try
            {
                //Setup the HTML elements
                TableRow tr = new TableRow();
                TableCell tc1 = new TableCell();
                TableCell tc2 = new TableCell();
                TableCell tc3 = new TableCell();

                //Fill table cell info 
                tc1.Text = cell1Text;
                if (cell1Width > 0)
                {
                    tc1.Width = cell1Width;
                }

                tc2.Text = cell2Text;
                if (cell2Width > 0)
                {
                    tc2.Width = cell2Width;
                }

                tc3.Text = cell3Text;
                if (cell3Width > 0)
                {
                    tc3.Width = cell3Width;
                }

                //Add attributes to cell
                if (attribs != null)
                {
                    if (attribs.Length == 2)
                    {
                        tc3.Attributes.Add(attribs[0], attribs[1]);
                    }
                }

                //Add cursor information to specific column(s)
                if (bAddCursor)
                {
                    switch (nCursorColumn)
                    {
                        case 1: 
                            {
                                tc1.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                                break;
                            }

                        case 2:
                            {
                                tc2.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                                break;
                            }
                        case 3:
                            {
                                tc3.Attributes.Add("onmouseover", "$(this).css('cursor','pointer');");
                                break;
                            }

                        default:
                            break;
                    }
                }

                //add table cells to the row
                tr.Cells.Add(tc1);
                tr.Cells.Add(tc2);
                tr.Cells.Add(tc3);

                tblName.Rows.Add(tr);
            }
            catch (Exception ex)
            {
                //Log and re-throw the exception as one we can use for user message
                Tracer.Error(ex);
                throw new HTMLTableCreationException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// As above, but this AddRow method allows for 5 cells to be created.
        /// </summary>
        /// <param name="tblName">The table to add the row of data to</param>
        /// <param name="cell1Text">The text to enter into the first cell</param>
        /// <param name="cell1Width">The width to set for the first cell (ignored if value is 0)</param>
        /// <param name="cell2Text">The text to enter into the second cell</param>
        /// <param name="cell2Width">The width to set for the second cell (ignored if value is 0)</param>
        /// <param name="cell3Text">The text to enter into the third cell</param>
        /// <param name="cell3Width">The width to set for the third cell (ignored if value is 0)</param>
        /// <param name="cell4Text">The text to enter into the fourth cell</param>
        /// <param name="cell4Width">The width to set for the fourth cell (ignored if value is 0)</param>
        /// <param name="cell5Text">The text to enter into the fifth cell</param>
        /// <param name="cell5Width">The width to set for the fifth cell (ignored if value is 0)</param>
        /// <param name="attribs">Array containing the additional attributes and their values to be added to the cell name</param>
        private void AddRowToTable5Cells(Table tblName, string cell1Text, int cell1Width, string cell2Text, int cell2Width, string cell3Text, int cell3Width, string cell4Text, int cell4Width, string cell5Text, int cell5Width, string[] attribs)
        {
            try
            {
                //Setup the HTML elements
                TableRow tr = new TableRow();
                TableCell tc1 = new TableCell();
                TableCell tc2 = new TableCell();
                TableCell tc3 = new TableCell();
                TableCell tc4 = new TableCell();
                TableCell tc5 = new TableCell();

                //Fill table cell info 
                tc1.Text = cell1Text;
                if (cell1Width > 0)
                {
                    tc1.Width = cell1Width;
                }

                tc2.Text = cell2Text;
                if (cell2Width > 0)
                {
                    tc2.Width = cell2Width;
                }

                tc3.Text = cell3Text;
                if (cell3Width > 0)
                {
                    tc3.Width = cell3Width;
                }

                tc4.Text = cell4Text;
                if (cell4Width > 0)
                {
                    tc4.Width = cell4Width;
                }

                tc5.Text = cell5Text;
                if (cell5Width > 0)
                {
                    tc5.Width = cell5Width;
                }

                tc3.Attributes.Add("onclick", "ChangeOrder('up'," + tc1.Text + ",'" + HttpUtility.JavaScriptStringEncode(tc2.Text)  + "');");
                tc3.CssClass = "pBt";

                tc4.Attributes.Add("onclick", "ChangeOrder('down'," + tc1.Text + ",'" + HttpUtility.JavaScriptStringEncode(tc2.Text) + "');");
                tc4.CssClass = "pBt";

                tc5.Attributes.Add("onclick", "RemoveBatchJobFile('" + HttpUtility.JavaScriptStringEncode(tc2.Text) + "')");
                tc5.CssClass = "pBt";

                //add table cells to the row
                tr.Cells.Add(tc1);
                tr.Cells.Add(tc2);
                tr.Cells.Add(tc3);
                tr.Cells.Add(tc4);
                tr.Cells.Add(tc5);

                tblName.Rows.Add(tr);
            }
            catch (Exception ex)
            {
                //Log and re-throw the exception as one we can use for user message
                Tracer.Error(ex);
                throw new HTMLTableCreationException(ex.Message, ex.InnerException);
            }
        }
        #endregion


        /// <summary>
        /// Method for resetting the website if an error has occurred:
        /// A. Tracer the error
        /// B. Clear the various panels / listing tables and the main reponse panels with an error message
        /// </summary>
        /// <param name="strFunction">The function we are currently handling</param>
        /// <param name="strMessage">The error message to report</param>
        private void ResetForError(string strFunction, string strMessage, string SuppMessageText = "")
        {
            SuppMessageText = "";
            lblTableHeaderText.Text = "";
            lblTableHeaderText.Visible = false;
            listTable.Rows.Clear();
            listTable.Visible = false;
            HidePanels(true, true, true, true, true, true, true, true, true);
            responseDiv.Visible = true;            

            Tracer.Error(strFunction + " - " + strMessage);

            if (strMessage.LastIndexOf("Unable to connect to the remote server") != -1)
            {
                lblResponse.Text = "An error has occurred:<br /><br /><span class='red'><em>Unable to connect to the SilentPrint service. Please ensure that the service is running correctly.";
            }
            else if (strMessage.LastIndexOf("The current service does not support more tasks") != -1)
            {
                lblResponse.Text = "<strong>Upgrade Required:</strong><br /><br /><span class='red'><em>The maximum number of tasks allowed by your licence have been used. If you require more tasks please contact Brimelor to ask about upgrading your licence.</em></span><br /><br /><strong>To contact Brimelor</strong><br /><br />If you already have a Brimelor user account please log in and create a Support ticket.<br /><br />Alternatively please email <a href='mailto:info@printvendor.example'>info@printvendor.example</a>";
            }
            else
            {
                lblResponse.Text = "An error has occurred:<br /><br /><span class='red'><em>" + strMessage + "</em></span><br /><br />Please review the <a href='Default.aspx?button=btnViewLogs' style='color:gray;text-decoration:none;' id='btnShowLog'>log file</a> for further details.";
            }

            contentPanel.Update();
        }

        /// <summary>
        /// Method for resetting the website if an error has occurred:
        /// A. Tracer the error
        /// B. Clear the various panels / listing tables and the main reponse panels with an error message
        /// </summary>
        /// <param name="strFunction">The function we are currently handling</param>
        /// <param name="ex">The exception that was thrown</param>
        private void ResetForError(string strFunction, Exception ex, string SuppMessageText = "")
        {
            SuppMessageText = "";
            lblTableHeaderText.Text = "";
            lblTableHeaderText.Visible = false;
            listTable.Rows.Clear();
            listTable.Visible = false;
            HidePanels(true, true, true, true, true, true, true, true, true);
            responseDiv.Visible = true; 

            Tracer.Error(ex);

            if (ex.Message.LastIndexOf("Unable to connect to the remote server") != -1)
            {
                lblResponse.Text = "An error has occurred:<br /><br /><span class='red'><em>Unable to connect to the SilentPrint service. Please ensure that the service is running correctly.";
            }
            else if (ex.Message.LastIndexOf("The current service does not support more tasks") != -1)
            {
                lblResponse.Text = "<strong>Upgrade Required:</strong><br /><br /><span class='red'><em>The maximum number of tasks allowed by your licence have been used. If you require more tasks please contact Brimelor to ask about upgrading your licence.</em></span><br /><br /><strong>To contact Brimelor</strong><br /><br />If you already have a Brimelor user account please log in and create a Support ticket.<br /><br />Alternatively please email <a href='mailto:info@printvendor.example'>info@printvendor.example</a>";
            }
            else
            {
                lblResponse.Text = "An error has occurred:<br /><br /><span class='red'><em>" + HttpUtility.HtmlEncode(ex.Message + (SuppMessageText.Length > 0 ? (" - " + SuppMessageText) : "")) + "</em></span><br /><br />Please review the <a href='Default.aspx?button=btnViewLogs' style='color:gray;text-decoration:none;' id='btnShowLog'>log file</a> for further details.";
            }

            if (ex.GetType() == typeof(LicenceCredentialsException))
            {
                hidFade.Value = "True";
                lblResponse.Text = "";

                HidePanels(true, true, false, true, true, true, true, true, true);
                btnPreferences_Click(null, null);

                ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');$('#txtUserName').focus();", true);
            }

            contentPanel.Update();
        }


        /// <summary>
        /// A method to return the correct Javascript method string for any given ImageButton for the sidebar buttons
        /// </summary>
        /// <param name="value">The caption of the sidebar button</param>
        /// <returns>The onclick attribute for the button, or an empty string if the caption is not recognised</returns>
        private string ReturnButtonName(string value)
        {
            string retVal = "";

            switch (value)
            {
                case "About":
                    retVal = "onclick='showFunction("+ '"' + "#btnReturnVersion" + '"' +")'";
                    break;

                case "Function List":
                    retVal = "onclick='showFunction("+ '"' + "#btnFunctionList" + '"' +")'";
                    break;

                case "Start":
                    retVal = "onclick='showFunction("+ '"' + "#btnStartProcessing" + '"' +")'";
                    break;                

                case "Stop":
                    retVal = "onclick='showFunction("+ '"' + "#btnStopProcessing" + '"' +")'";
                    break;

                default:
                    break;
            }

            return retVal;
                
        }


        #region Panel Buttons

        /// <summary>
        /// Stop all processing jobs
        /// </summary>
        protected void btnStopProcessing_Click(object sender, EventArgs e)
        {
            bool bRetVal = false;

            try
            {
                //Made this string assignment to take place before xmlDoc is defined as when you set the iframe URL it does not clear out the content so you get FF/Chrome etc errors
                GetWebResponse("http_func_stop", btnStopProcessing, false, true);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(GetWebResponse("http_func_stop", btnStopProcessing, false, true));

                foreach(XmlNode xmlNode in xmlDoc.DocumentElement)
                {
                    if (xmlNode.Name.ToLower() == "status")
                    {
                        if (xmlNode.InnerText.ToLower() == "stopped")
                        {
                            bRetVal = true;
                        }
                        else
                        {
                            bRetVal = false;
                        }
                    }
                }

                //Show user some feedback
                if (!bRetVal)
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('Processing tasks could not be successfully stopped');", true);                    
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('All Tasks have been stopped.');", true);
                }

                //Update listing of tasks
                UpdateTasksStatusListing(false);                                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnStopProcessing_Click", ex, "when attempting to stop all tasks from processing");
            }
        }

        /// <summary>
        /// Start all processing jobs
        /// </summary>
        protected void btnStartProcessing_Click(object sender, ImageClickEventArgs e)
        {
            bool bRetVal = false;

            try
            {
                
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(GetWebResponse("http_func_start", btnStartProcessing, false, true));

                foreach (XmlNode xmlNode in xmlDoc.DocumentElement)
                {
                    if (xmlNode.Name.ToLower() == "status")
                    {
                        if (xmlNode.InnerText.ToLower() == "started")
                        {
                            bRetVal = true;
                        }
                        else
                        {
                            bRetVal = false;
                        }
                    }
                }

                //Show user some feedback
                if (!bRetVal)
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('One or more tasks could not be started');", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('All Tasks have been started.');", true);
                }

                UpdateTasksStatusListing(false);
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnStartProcessing_Click", ex, "when attempting to start all tasks processing");
            }
            finally
            {
                ScriptManager.RegisterStartupScript(this, typeof(string), "wait", "$('#main').css('cursor', 'default');", true);
            }
        }

        /// <summary>
        /// Get and return version information
        /// </summary>
        protected void btnReturnVersion_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                //Clear and hide any open panels in the details div
                HidePanels(true, true, true, true, true, true, true, true, true);
                GetWebResponse("http_func_about", btnReturnVersion, true, true);
                ResetSideBarButtons(btnReturnVersion);
                SetSessionButton(btnReturnVersion);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnReturnVersion_Click", ex, "when displaying the product version information");
            }
        }

        /// <summary>
        /// Sets the value contained in the session button variable to the id value of the button clicked by the user
        /// </summary>
        /// <param name="c">A control object that contains the ID of the button to store for the session statefulness of the website</param>
        private void SetSessionButton(Control c)
        {
            try
            {
                Session["button"] = c.ID.ToString();                
            }
            catch(Exception ex)
            {
                Tracer.Error(ex);
                Session["button"] = null;            
            }
        }

        /// <summary>
        /// A simple helper function to get the correct image name for the sidebar buttons
        /// </summary>
        /// <param name="btn">The button that called the method (used to switch images source)</param>
        /// <returns>A string containing the correct URL to the image</returns>
        private string ReturnGreenImageURL(ImageButton btn)
        {
            Tracer.Trace("Button=" + btn.ID);
            string retVal = "";
            retVal = btn.ImageUrl.Replace("Green", "");
            retVal = retVal.Replace(".png", "");
            retVal = retVal + "Green.png"; 
            Tracer.Trace("Returned=" + retVal);
            return retVal;
        }

        private string ReturnRedImageURL(ImageButton btn)
        {
            Tracer.Trace("Button=" + btn.ID);
            string retVal = "";
            retVal = btn.ImageUrl.Replace("Green", "");            
            Tracer.Trace("Returned=" + retVal);
            return retVal;
        }

        /// <summary>
        /// Helper function to ensure that the correct buttons are showing on the left and that we are in the correct state for a new session
        /// </summary>
        /// <param name="btn">The button that called the method</param>
        private void ResetSideBarButtons(ImageButton btn)
        {
            Tracer.Trace("Button=" + btn.ID);
            if (btn.ID != "btnViewLogs")
            {
                logFormPanel.Visible = false ;
                responseDiv.Visible = true;
            }
            hidFade.Value = "";
        }

        /// <summary>
        /// A helper function that repeatedly reads the task list to confirm whether the named task has reached the expected running state
        /// </summary>
        private bool HasTaskStoppedStarted(string sSelectedTask, string sSuccessResult, Control control)
        {

            Tracer.Trace("sSelectedTask = " + sSelectedTask + ", sSuccessResult = " + sSuccessResult);

            int nCrawl = 1;
            bool bFound = false;

            try
            {
                while (nCrawl < 11 && !bFound)
                {
                    Tracer.Trace("Attempt number " + (nCrawl).ToString() + " to identify if the task named " + sSelectedTask + " has been " +(sSuccessResult == "true" ? "started" : "stopped"));

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(GetWebResponse("http_func_tasks_get", control, false, true));                                                                      
                    
                    //Loop each element in the XML response
                    foreach (XmlNode xmlNode in xmlDoc.DocumentElement.ChildNodes)
                    {
                        if (bFound)
                        {
                            break;
                        }

                        bool bIsTask = false;
                        
                        foreach (XmlNode childNode in xmlNode.ChildNodes)
                        {                            
                            if (childNode.Name.ToLower() == "name")
                            {
                                Tracer.Trace("Scanning task named " + childNode.InnerText);
                                if (childNode.InnerText.ToLower() == sSelectedTask.ToLower())
                                {
                                    Tracer.Trace("Found the task we are looking to stop / start"); 
                                    bIsTask = true;
                                }
                            }


                            if (childNode.Name.ToLower() == "running")
                            {                                                               
                                if (bIsTask)
                                {
                                    if (childNode.InnerText.ToLower() == sSuccessResult)
                                    {
                                        bFound = true;
                                        Tracer.Trace("The task named " + sSelectedTask + " has been " + (sSuccessResult == "true" ? "started" : "stopped"));
                                        break;
                                    }
                                    else
                                    {
                                        Tracer.Trace("The value returned for the 'running node' was " + childNode.InnerText);
                                    }
                                }
                            }
                        }
                    }
                    
                    nCrawl++;

                    if (!bFound)
                    {   
                        Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
            }

            return bFound;
        }

        /// <summary>
        /// A simple button to start and stop the processing of an individual task.
        /// Does not update the edit panel.
        /// </summary>
        protected void btnStartStopTask_Click(object sender, ImageClickEventArgs e)
        {
            try
            {                
                string sSelected = hidTaskStatusClicked.Value;                

                Tracer.Trace("The task we are looking to stop or start is " + sSelected);

                if (string.IsNullOrEmpty(sSelected))
                {
                    HidePanels(true, true, true, true, true, true, true, true, true);

                    GetWebResponse("http_func_tasks_get", btnStartStopTask, true, true);

                    ResetSideBarButtons(btnStartStopTask);

                    contentPanel.Update();
                }
                else
                {
                    XmlDocument tasksDoc = new XmlDocument();

                    tasksDoc.LoadXml(GetWebResponse("http_func_tasks_get", btnStartStopTask, false, true));

                    if (tasksDoc.DocumentElement != null)
                    {
                        bool bFound = false;
                        foreach (XmlNode taskNode in tasksDoc.DocumentElement.ChildNodes)
                        {
                            if (bFound) { break; }

                            if (taskNode.Name.ToLower() == "task" && taskNode.HasChildNodes)
                            {
                                foreach (XmlNode infoNode in taskNode.ChildNodes)
                                {
                                    if (infoNode.Name.ToLower() == "name" && !string.IsNullOrEmpty(infoNode.InnerText) && infoNode.InnerText.ToLower() == sSelected.ToLower())
                                    {
                                        string sURL = "";
                                        string sCheckValue = "";
                                        bool bSuccess = false;

                                        if (taskNode["running"] != null)
                                        {
                                            if (taskNode["running"].InnerText.ToLower() == "true")
                                            {
                                                sURL = "http_func_task_stop/" + sSelected;
                                                sCheckValue = "false";                                                
                                            }
                                            else
                                            {
                                                sURL = "http_func_task_start/" + sSelected;
                                                sCheckValue = "true";
                                            }

                                            GetWebResponse(sURL, btnStartStopTask, false, true);

                                            bSuccess = HasTaskStoppedStarted(sSelected, sCheckValue, btnStartStopTask);
                                        }

                                        if (!bSuccess)
                                        {
                                            Tracer.Trace("It was not possible to change the status of the task named " + sSelected);

                                            ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('It has not been possible to " + (sCheckValue == "true" ? "start " : "stop ")  + "the task named " + HttpUtility.JavaScriptStringEncode(sSelected) + "');", true);
                                            
                                            return;
                                        }

                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                        }

                        
                    }
                }
            }
            catch (Exception ex)
            {
               ResetForError("btnStartStopTask_Click", ex, "");
            }

            SetSessionButton(btnStartStopTask);
        }

        /// <summary>
        /// A hidden button that performs an action on a single task - must always exist - even if as hidden
        /// The hidden field holds a comma separated string that contains the name of the function that is needed to be performed, and the values needed to be fed into the
        /// relevant web function.
        /// </summary>
        protected void btnHiddenStartStopTask_Click(object sender, EventArgs e)
        {
            string sTaskName = "";                   
            string sActionResponse = "";

            string sFunctionHiddenValue = "";
            string sMessage = "";

            bool bIsPrintingOrContinueAtIndex = false;

            bool bSuccess = true;
            bool bOverWriteIndexCounter = false;
            bool bSkipIndex = false;

            Tracer.Trace("Values in hidTaskName are " + hidTaskName.Value);

            //Should always be in the format of functionname,tastname,false or true if not print (false = do not skip 1st, true = skip1st), true (overwrite existing print counter) or false
            string[] sHidden = hidTaskName.Value.Split(',');

            if (sHidden.Length < 2)
            {
                Tracer.Error("Not enough value information received - values received in hidTaskName are " + hidTaskName.Value );
                throw new MissingValuesException("Not enough information received to perform this action", null);
            }

            sFunctionHiddenValue = sHidden[0]; sTaskName = sHidden[1];
            
            //Boolean value of whether we are printing or not
            if (sHidden.Length > 2 && sHidden[2].Length > 0)
            {
                if (!bIsPrintingOrContinueAtIndex)
                {                     
                    bOverWriteIndexCounter = true;
                }
            }

            Button btn = new Button() { ID = "btnHealthCheck" };

            try
            {                
                bool bStatusChanged = false;

                switch (sFunctionHiddenValue)
                {                    
                    case ("StartStopTasks"):
                        bSkipIndex = Convert.ToBoolean(sHidden[2]);
                        sActionResponse = GetWebResponse((bSkipIndex == false ? "http_func_task_start" : "http_func_task_stop") + "/" + sTaskName, btnHiddenStartStopTask, true, true);

                        ResetSideBarButtons(btnStartStopTask);

                        bSuccess = HasTaskStoppedStarted(sTaskName, (bSkipIndex == true ? "false" : "true"), btnStartStopTask);

                        if (!bSuccess)
                        {
                            Tracer.Trace("It was not possible to change the status of the task named " + sTaskName);

                            ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('It has not been possible to " + (bSkipIndex == true ? "stop " : "start ")  + "the task named " + HttpUtility.JavaScriptStringEncode(sTaskName) + "');", true);

                            return;
                        }
                        break;

                    
                    case ("DeleteTask"):    
                        bStatusChanged = false;                    
                        sActionResponse = GetWebResponse("http_func_config_delete/" + sTaskName, btnHiddenStartStopTask, false, true);

                        XmlDocument DocResponse = new XmlDocument();
                        DocResponse.LoadXml(sActionResponse);

                        foreach (XmlNode node in DocResponse.ChildNodes)
                        {
                            if (node.InnerText == "Deleted")
                            {
                                bStatusChanged = true;
                            }

                            if (node.Name == "message" && node.InnerText.Length > 0)
                            {
                                sMessage = node.InnerText;
                            }
                        }

                        if (!bStatusChanged)
                        {
                            throw new TaskNotDeletedException(sTaskName + " could not be deleted" + (sMessage.Length > 0 ? " - " + sMessage : "") ,null);
                        }
                        else
                        {
                            UpdateTasksStatusListing(false);

                            //Send this to ensure that the archive radio button display is correctlty reset
                            GetWebResponse("http_func_tasks_get", btnDeleteTask, true, true);

                            ResetSideBarButtons(btnDeleteTask);
                        }
                        break;


                    case ("startStopIPO"):    
                        XmlDocument xmlDoc = new XmlDocument();
                        string sRetVal = "";
                        bSkipIndex = Convert.ToBoolean(sHidden[3]);

                        if (bSkipIndex)
                        {
                            if (bOverWriteIndexCounter)
                            {
                                sRetVal = "http_func_stop_IPO/" + sTaskName + "/" + sHidden[2];
                            }
                            else
                            {
                                sRetVal = "http_func_task_stop/" + sTaskName;
                            }
                        }
                        else
                        {
                            if (bOverWriteIndexCounter)
                            {
                                sRetVal = "http_func_start_IPO/" + sTaskName + "/" + sHidden[2];
                            }
                            else
                            {
                                sRetVal = "http_func_task_start/" + sTaskName;
                            }
                        }


                        if (bOverWriteIndexCounter)
                        {
                            xmlDoc.LoadXml(GetWebResponse(sRetVal, lstTaskList, false, true));
                        }
                        else
                        {
                            xmlDoc.LoadXml(GetWebResponse(sRetVal, lstTaskList, false, true));
                            bSuccess = HasTaskStoppedStarted(sTaskName, (bSkipIndex == true ? "false" : "true"), btnStartStopTask);
                        }

                        GetWebResponse("http_func_config_get/" + sTaskName, lstTaskList, true, true);
                        GetWebResponse("http_func_tasks_status/" + sTaskName, btn, true, true);

                        taskDetailTimer.Enabled = true;

                        if (!bSuccess)
                        {
                            Tracer.Trace("It was not possible to change the status of the task named " + sTaskName);

                            ScriptManager.RegisterStartupScript(this, typeof(string), "alert", "alert('It has not been possible to " + (bSkipIndex == true ? "stop " : "start ") + "the task named " + HttpUtility.JavaScriptStringEncode(sTaskName) + "');", true);

                            return;
                        }
                        
                        break;


                    case "clearBadFiles":
                        //Hidden fields send TaskName + index to ID to start calling the print job from, and whether or not to force an overwrite of any currently stored values
                        if (sHidden[2].Length > 0)
                        {
                            GetWebResponse("http_func_fail_bad_files/" + sTaskName + "/" + sHidden[2], lstTaskList, false, true);
                            GetWebResponse("http_func_config_get/" + sTaskName, lstTaskList, true, true);
                            GetWebResponse("http_func_tasks_status/" + sTaskName, btn, true, true);
                        }
                        break;

                    case "clearErrors":
                        //Hidden fields send TaskName + index to ID to start calling the print job from, and whether or not to force an overwrite of any currently stored values
                        if (sHidden[2].Length > 0)
                        {
                            GetWebResponse("http_func_clear_IPO_errors/" + sTaskName + "/" + sHidden[2], lstTaskList, false, true);
                            GetWebResponse("http_func_config_get/" + sTaskName, lstTaskList, true, true);
                            GetWebResponse("http_func_tasks_status/" + sTaskName, btn, true, true);
                        }
                        break;


                    case ("showDetail"):
                        if (hidFullDetails.Value == "False")
                        {
                            hidFullDetails.Value = "True";
                            
                            //Updates the 'Last Folder' Id field:
                            GetWebResponse("http_func_config_get/" + sTaskName, lstTaskList, true, true);
                            
                            //Get the status of tasks!
                            GetWebResponse("http_func_tasks_status/" + sTaskName, btn, true, true);
                            
                            ScriptManager.RegisterStartupScript(this, typeof(string), "showTable", "$('#tblDetailTaskStatusPanel').slideUp(0);$('#tblDetailTaskStatusPanel').slideDown(600);$('#btnHealthCheckImage').attr('src', 'Images/taskSummary.png');", true);
                        }
                        else
                        {
                            hidFullDetails.Value = "False";

                            //Updates the 'Last Folder' Id field:
                            GetWebResponse("http_func_config_get/" + sTaskName, lstTaskList, true, true);
                            
                            //Get the status of tasks!
                            GetWebResponse("http_func_tasks_status/" + sTaskName, btn, true, true);
                            
                            ScriptManager.RegisterStartupScript(this, typeof(string), "hideTable", "$('#tblDetailTaskStatusPanel').slideUp(600, function(){$('#btnHealthCheckImage').attr('src', 'Images/healthCheck.png');});", true);

                            taskDetailTimer.Enabled = false;
                        }
                        break;

                    default:
                        break;

                }

                hidFade.Value = "True";
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnHiddenStartStopTask_Click", ex, "");
            }
        }
        #endregion
        #region New Task

        /// <summary>
        /// Method to reset the details on both the new and edit panels
        /// </summary>
        private void ResetNewTaskPanel()
        {
            try
            {
                //Reset fields on new panel
                txtTaskName.Text = "";
                txtInputName.Text = "";
                chkInputSubFolders.Checked = true;
                ddNewTaskInputOrder.ClearSelection();

                //Reset Triggers
                btnClearTriggers_Click(null, null);
                //Triggers till remain enabled - user can repeat on switch of tasktype
                UpdateTriggerStatus();
                pnlTaskTriggerSettings.Visible = true;                

                outputFolderPanel.Visible = false;
                postProcessPanel.Visible = false;
                printerOptionsPanel.Visible = false;
                printerListPanel.Visible = true;
                hidSlide.Value = "";               

                //Set the combo box to the default printer / first entry in the list as that should be the default printer
                if (ddPrinterList.Items.Count > 0)
                {

                    ddPrinterList.SelectedIndex = 0;
                    ddPrinterList_SelectedIndexChanged(this, EventArgs.Empty);

                    chkPrintToFile.Checked = false;
                    rowOverwrite.Visible = false;
                    chkPrintToFile_CheckedChanged(this, EventArgs.Empty);
                    txtPrintToFilePath.Text = "";
                    txtPrintToFileExtension.Text = "ps";

                    ddDuplexOptions.SelectedIndex = 0;
                    ddScaleImage.SelectedIndex = 0;
                }

                txtArchiveName.Text = "";
                ddPostProcessAction.SelectedIndex = 0;

                failedFolderPanel.Visible = false;
                txtFailedFolder.Text = "";
                chkOverwriteFailed.Checked = false;

                chkStartTaskOnCreate.Visible = true;

                //Reset Buttons
                btnSaveNewTask.Visible = false;
                btnClearNewTask.Visible = false;

                resultsTimer.Enabled = false;

                //Reactivate/Enable controls so the user can use controls again
                EnableNewTaskControls();

                //Reset hidden file types controls - done as a seperate function here to ensure duplications are 
                //not stored, and is now only used for new Task functionality
                lblFileTypeInstructions.Visible = false;
                btnShowFileTypes.Text = "Select file types processed";

                if (Session["SupportedFileTypes"] != null)
                {
                    hidFileTypes.Value = Session["SupportedFileTypes"].ToString();
                }
                else
                {
                    string sFileTypes = "";
                    this.GetSupportedFileTypes(ref sFileTypes);
                    hidFileTypes.Value = sFileTypes;
                }

                UpdateFileTypesList();

                if (editTaskPanel.Visible)
                {
                    btnSaveNewTask.Text = "Save";
                    btnClearNewTask.Text = "Cancel";
                }
                else
                {
                    btnSaveNewTask.Text = "Save Task";
                    btnClearNewTask.Text = "Clear Text";
                }

                ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "ResetTaskChanged", "UpdateTaskHasChanged(true);", true);

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }


        /// <summary>
        /// Open create new task panel
        /// </summary>
        protected void btnCreateTask_Click(object sender, ImageClickEventArgs e)
        {            
            try
            {
                //Clear and hide any open panels in the details div
                HidePanels(true, false, true, true, true, true, true, true, true);
                EmptyResultTextFiles();
                DeleteTrayOpenFlag();

                PrinterList(ddPrinterList);
                ResetNewTaskPanel();
                ResetSideBarButtons(btnCreateTask);
                SetSessionButton(btnCreateTask);

                lblResponse.Text = "";
                lblNewTaskHeaderText.Visible = true;
                newTaskPanel.Visible = true;

                ShouldWeDisableTriggers(); 
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("btnCreateTask_Click", ex, "when attempting to access the create a new task facility");
            }
        }

        private void ShouldWeDisableTriggers()
        {
            try
            {
                
                if (Session["SPVersion"] == null)
                {
                    CheckSPVersion();

                    if (Session["SPVersion"] == null)
                    {
                        throw new InvalidSPVersionException("Unable to establish which version of SilentPrint is currently is use", null);
                    }
                }

                if (Session["SPVersion"].ToString() == "Home" || Session["SPVersion"].ToString() == "Office")
                {
                    foreach (ListItem li in ddTriggerChoice.Items)
                    {
                        li.Attributes.Add("disabled", "true");
                    }

                    ddTriggerChoice.Attributes.Add("onmouseover", "ShowToolTip('Triggers are not available in the current SilentPrint version. Please upgrade to gain access to this functionality')");
                    ddTriggerChoice.Attributes.Add("onmouseout", "ShowToolTip('');");
                    
                }
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        #endregion
        #endregion
    }
}
