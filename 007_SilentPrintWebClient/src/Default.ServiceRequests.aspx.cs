/*
 * Code-behind for the page's service calls. It talks to a local print service over HTTP, reads the
 * XML replies, and updates panels, labels and client scripts to match. UpdateExistingTask and
 * PostNewTask POST task XML with a WebClient and pause the shared tray timer while they do it.
 * They turn a busy reply into ServerBusyException, read the <return><Task> text to pick an
 * outcome, and rethrow other failures as task-specific exceptions. The status, licence, delete,
 * log, printer and task-list methods fetch XML through GetWebResponse and fill controls from its
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SilentPrintConfiguration;
using Exceptions = SilentPrintWebClient.Exceptions;
using SilentPrintTracer;
using System.Net;

namespace SilentPrintWebClient
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Update an existing task
        /// </summary>
        /// <param name="strTaskName">Name of task to be updated</param>
        /// <param name="xmlConfig">XML to configure the task</param>
        /// <param name="bStartTheTask">Should the task be restarted?</param>
        /// <param name="bAlert">Should an alert be given upon completion of the task</param>
        private void UpdateExistingTask(string strTaskName, string xmlConfig, bool bStartTheTask, bool bAlert)
        {
            // The trace line records the whole submitted XML, so the trace output gets every task
            // configuration sent from here.
            SilentPrintTracer.Tracer.Trace("Task name= " + strTaskName + ", xml submitted=" + xmlConfig);
            // The client is created before the outer try so that the outer finally can dispose it
            // on every exit path, including rethrows.
            WebClient myWebClient = new WebClient();
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlNode = null;
            string strUrl = "";
            // Stays false unless a start was requested; it is only read when the success alert is
            // built.
            bool bStopped = false;
            try
            {
                string strResponse = "";  //The web response is going to be the same no matter whether created or updated
                // The endpoint path is appended with no separator, so the configured service
                // address must already end with a slash for the URL to form.
                strUrl = SPGlobalVariables.SPConfig["SPServiceIP"];
                try
                {
                    // This call is paired with StartTrayTimer in the finally below, so the tray
                    // timer restarts whether the upload succeeds, reports busy or throws.
                    SPGlobalVariables.StopTrayTimer();  //stop the tray apps tmer while I make a request so as not to cause issues to the service being busy
                    // The session entry only needs to exist; any non-null value turns on tracing
                    // of each service call.
                    if (Session["LogAllServiceCalls"] != null) {
                        SilentPrintTracer.Tracer.Trace("Making service call from website - /http_func_config_set/" + strTaskName);
                    }
                    // UploadString sends the XML as the body of a POST to the set endpoint and
                    // returns the reply text.
                    strResponse = myWebClient.UploadString(strUrl + "http_func_config_set/" + strTaskName, xmlConfig);
                    // The response, client, URL and body are passed by ref, so the helper can
                    // replace the response text and the client before this method parses anything.
                    bool bBusy = CheckForServerBusyResponse(ref strResponse, ref myWebClient, strUrl + "http_func_config_set/" + strTaskName, xmlConfig);
                    if (bBusy) { 
                        throw new Exceptions.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                    }
                    SilentPrintTracer.Tracer.Trace("Response= " + strResponse);
                }
                catch (Exceptions.ServerBusyException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exceptions.ServerBusyException(ex.Message);
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    // Any other failure, such as a network or HTTP error, is wrapped as
                    // WebResponseException. It keeps the original message and inner exception, not
                    // the original exception itself.
                    throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
                }
                finally 
                {
                    SPGlobalVariables.StartTrayTimer();
                }
 
                // LoadXml throws on an empty or malformed reply; the outer catch turns that into
                // UnsuccessfulTaskUpdateException.
                xmlDoc.LoadXml(strResponse);   //this should be the same regardless of added or updated
                try
                {
                    // The indexer gives null for a missing <Task>. A missing <return> makes the
                    // second index throw on null, which the empty catch also maps to null.
                    xmlNode = xmlDoc["return"]["Task"];    //call will return <return> <Task>Added or Updated</Task> </return>
                }
                catch { xmlNode = null; }

                if (xmlNode != null)
                {
                    // The fade flag is set for any reply that carries a <Task> element, including
                    // the error branch below.
                    hidFade.Value = "True";
                    // Only "Updated" refreshes the edit controls and can restart the task. "Added"
                    // means the service made a separate task, and any other text is shown as an
                    // error.
                    if (xmlNode.InnerText == "Updated")    //DLL returns Added or Updated so dependant on that return value
                    {
                        // In edit mode, a dropdown selection that differs from the name box means
                        // the task was saved under the name in the box. The list is then rebuilt
                        // so that name can be selected.
                        if (editTaskPanel.Visible && ddEditTaskList.Text != txtTaskName.Text)
                        {  //re-load the dropdown of tasks to include the id of the successfully saved task while in edit task mode
                            if (ddEditTaskList.Items.Count > 0)
                            {
                                ddEditTaskList.Items.Clear();
                            }
                            // GetTaskList returns a "Please select Task" entry followed by the
                            // sorted non-reserved task names, so the rebuilt dropdown keeps that
                            // prompt first.
                            List<string> sTaskList = GetTaskList(btnSaveNewTask);
                            foreach (string strTask in sTaskList)
                            {
                                ddEditTaskList.Items.Add(strTask);
                            }
                        }
                           
                        if (bStartTheTask)
                        {
                            // Both the start request and the status check below target the name
                            // currently in the task name text box.
                            GetWebResponse("http_func_task_start/" + (txtTaskName.Text == strTaskName ? strTaskName : txtTaskName.Text), btnSaveNewTask, false, true);
                            // A false result while a start was requested adds the "did not
                            // re-started" note to the alert text.
                            bStopped = HasTaskStoppedStarted((txtTaskName.Text == strTaskName ? strTaskName : txtTaskName.Text), "true", btnSaveNewTask);
                        }
                        if (ddEditTaskList.Text != txtTaskName.Text) {
                            try
                            {
                                // Assigning a DropDownList Text that matches no item throws. The
                                // error is logged and swallowed so the update is still reported as
                                // successful.
                                ddEditTaskList.Text = txtTaskName.Text;
                            }
                            catch (Exception excep) {
                                SilentPrintTracer.Tracer.Error(excep);
                            }
                            
                        }
                        SilentPrintTracer.Tracer.Trace(strTaskName + " successfully updated");
                        
                        if (bAlert)
                        {
                            string strMessage = "Task has been successfully updated" + ((bStartTheTask && !bStopped) ? " but did not re-started automatically." : "");
                            // The startup script calls the client function
                            // UpdateTaskHasChanged(true) before showing the alert. It is
                            // registered against contentPanel, so it goes out with that panel's
                            // partial postback.
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "UpdateTaskHasChanged(true); alert('" + strMessage + "');", true);
                        }
                    }
                    else if (xmlNode.InnerText == "Added")
                    {
                        SilentPrintTracer.Tracer.Trace(strTaskName + " successfully added");
                        // The status listing is refreshed so the task created under the new name
                        // appears.
                        UpdateTasksStatusListing(false);
                        if (bAlert)
                        {
                            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "UpdateTaskHasChanged(true); alert('A new task with the revised name has been created');", true);
                        }

                    }
                    else
                    {
                        SilentPrintTracer.Tracer.Error(strTaskName + " failed to be added / updated:" + xmlNode.InnerText);
                        // Unrecognised <Task> text is taken as the service's error description. It
                        // is passed through CleanStringForJScriptAlert before it goes inside the
                        // single-quoted alert literal.
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('An error occurred when updating the task:\\n\\n" + CleanStringForJScriptAlert(xmlNode.InnerText) + "');", true);
                    }
                }
                else
                {
                    try
                    {
                        // Without a <Task> element, the reply is checked for a <message> element
                        // that carries the service's error text.
                        xmlNode = xmlDoc["return"]["message"];  
                    }
                    catch { xmlNode = null; }

                    if (xmlNode != null)
                    {
                        // The generic prefix is removed so the exception carries only the
                        // service's own error text.
                        throw new Exceptions.UnsuccessfulTaskUpdateException(xmlNode.InnerText.Replace("An unhandled exception occured: ", ""));
                    }
                    else
                    {
                        // With neither element present, a fallback message naming the task is
                        // used.
                        throw new Exceptions.UnsuccessfulTaskUpdateException("An error occurred when updating " + strTaskName);
                    }
                }
                // Reached only when nothing above has thrown, so after a failure the status timer
                // keeps whatever state it had.
                taskStatusTimer.Enabled = true; //start the timer again
                UpdateTasksStatusListing(false);
            }
            catch (Exceptions.ServerBusyException ex) {
                SilentPrintTracer.Tracer.Error(ex);
                // Rethrown as a new busy exception with the same message, so callers can still
                // tell a busy service apart from other failures.
                throw new Exceptions.ServerBusyException(ex.Message);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // Everything else is rewrapped, including the inner WebResponseException and the
                // UnsuccessfulTaskUpdateException thrown above. For example, message "X" for task
                // "Invoices" becomes "X - whilst updating the task named Invoices".
                throw new Exceptions.UnsuccessfulTaskUpdateException(ex.Message + " - whilst updating the task named " + strTaskName, ex.InnerException);
            }
            finally
            {
                if (myWebClient != null) {
                    myWebClient.Dispose();
                }
            }
        }

        
        /// <summary>
        /// Post a new task via the Save New Task button
        /// </summary>
        private void PostNewTask(string strTaskName, string xmlConfig, bool bStartTheTask, bool bAdvancedEditCreation)
        {
            // Besides the name and XML, the trace also records whether an automatic start was
            // requested.
            SilentPrintTracer.Tracer.Trace("Task name= " + strTaskName + ", xml submitted=" + xmlConfig + ", Start the task=" + bStartTheTask);
            WebClient myWebClient = new WebClient();
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlNode = null;
            string strUrl = "";
            // Set only when a start is requested; a false value then changes the success message.
            bool bStopped = false;
            try
            {
                string strResponse = "";  //The web response is going to be the same no matter whether created or updated
                strUrl = SPGlobalVariables.SPConfig["SPServiceIP"];
                try
                {
                    SPGlobalVariables.StopTrayTimer();  //stop the tray apps tmer while I make a request so as not to cause issues to the service being busy
                    if (Session["LogAllServiceCalls"] != null)
                    {
                        SilentPrintTracer.Tracer.Trace("Making service call from website - /http_func_config_add/" + strTaskName);
                    }
                    // Posts the XML body to the add endpoint. The reply parsing below expects the
                    // same <return><Task> shape that the update path reads.
                    strResponse = myWebClient.UploadString(strUrl + "http_func_config_add/" + strTaskName, xmlConfig);
                    // The busy check is the same as in UpdateExistingTask. The helper may replace
                    // the response and client through the ref parameters.
                    bool bBusy = CheckForServerBusyResponse(ref strResponse, ref myWebClient, strUrl + "http_func_config_add/" + strTaskName, xmlConfig);
                    if (bBusy)
                    {
                        throw new Exceptions.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                    }
                    SilentPrintTracer.Tracer.Trace("Response= " + strResponse);
                }
                catch (Exceptions.ServerBusyException ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exceptions.ServerBusyException(ex.Message);
                }
                catch (Exception ex)
                {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
                }
                finally
                {
                    SPGlobalVariables.StartTrayTimer();
                }

                xmlDoc.LoadXml(strResponse);   //this should be the same regardless of added or updated
                // Unlike the update path, there is no guard here. A reply without a <return> root
                // throws NullReferenceException, which the outer catch turns into
                // UnsuccessfulTaskCreationException.
                xmlNode = xmlDoc["return"]["Task"];    //call will return <return> <Task>Added or Updated</Task> </return>

                if (xmlNode != null)
                {
                    // The comparison is case-sensitive, so only exactly "Added" or lowercase
                    // "renamed" counts as success.
                    if (xmlNode.InnerText == "Added" || xmlNode.InnerText == "renamed")    //DLL returns Added or Updated so dependant on that return value
                    {
                        if (bStartTheTask)
                        {
                            // The start request targets the requested name directly. The status
                            // check after it decides whether the alert says the start failed.
                            GetWebResponse("http_func_task_start/" + strTaskName, btnSaveNewTask, false, true);
                            bStopped = HasTaskStoppedStarted(strTaskName, "true", btnSaveNewTask);
                        }

                        UpdateTasksStatusListing(false);
                        // The new-task form is cleared only for the ordinary creation path. The
                        // handler is called with null sender and args, so it must not rely on
                        // them.
                        if (!bAdvancedEditCreation)
                        {
                            btnClearNewTask_Click(null, null);
                        }
                        hidFade.Value = "True";
                        SilentPrintTracer.Tracer.Trace(strTaskName + " successfully added");
                        // For example, task "Invoices" with a start requested but not confirmed
                        // gives "Invoices has been successfully created but was not able to be
                        // started automatically."
                        string strMessage = strTaskName + " has been successfully created" + ((bStartTheTask && !bStopped) ? " but was not able to be started automatically." : "");
                        // The message contains the task name, so it is JavaScript-string-encoded
                        // before it goes inside the single-quoted alert.
                        ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + HttpUtility.JavaScriptStringEncode(strMessage) + "');", true);
                    }
                    else
                    {
                        // Any other <Task> text becomes the exception message. The outer catch
                        // rewraps it, still as UnsuccessfulTaskCreationException.
                        throw new Exceptions.UnsuccessfulTaskCreationException(xmlNode.InnerText);
                    }
                    UpdateTasksStatusListing(false);
                    // The status UpdatePanel is refreshed explicitly so the new listing is sent
                    // back with this postback.
                    taskStatusPanel.Update();
                }
                else
                {
                    xmlNode = xmlDoc["return"]["message"];
                    if (xmlNode != null)
                    {
                        // The generic prefix is removed so the user sees only the service's
                        // message.
                        throw new Exceptions.UnsuccessfulTaskCreationException(xmlNode.InnerText.Replace("An unhandled exception occured: ", ""));
                    }
                    else
                    {
                        throw new Exceptions.UnsuccessfulTaskCreationException("An unknown error occurred when creating this task"); 
                    }
                }
            }
            catch (Exceptions.ServerBusyException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.ServerBusyException(ex.Message);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // All non-busy failures, including the WebResponseException from the inner catch,
                // surface as UnsuccessfulTaskCreationException with the same message.
                throw new Exceptions.UnsuccessfulTaskCreationException(ex.Message, ex.InnerException);
            }
            finally
            {
                if (myWebClient != null)
                {
                    myWebClient.Dispose();
                }
                // The status timer is re-enabled in the finally, so it restarts after failures as
                // well as after success.
                taskStatusTimer.Enabled = true; //start the timer again
            }
        }

        /// <summary>
        /// Update Service Status Box
        /// </summary>
        private void UpdateServiceStatusBox()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The root element's text is taken as the service state; only "Started" and
                // "Stopped" are told apart below.
                xmlDoc.LoadXml(GetWebResponse("http_func_status", taskStatusTimer, false, false));
                XmlNode mainNode = xmlDoc.DocumentElement;

                //set service status start button boxes
                if (mainNode != null && mainNode.InnerText.Length > 0)
                {
                    // Client buttons are set with jQuery so that only the action opposite to the
                    // current state stays clickable.
                    if (mainNode.InnerText == "Started")
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "disable", "$('#btnStartProcessing').attr('disabled', 'true');$('#btnStopProcessing').removeAttr('disabled');", true);
                    }
                    else if (mainNode.InnerText == "Stopped")
                    {
                        ScriptManager.RegisterStartupScript(this, typeof(string), "disable", "$('#btnStopProcessing').attr('disabled', 'true');$('#btnStartProcessing').removeAttr('disabled');", true);
                    }
                    else //unknown state
                    {
                        // When the state is unknown, both server-side buttons and both client
                        // buttons are enabled so either action can be tried.
                        btnStartService.Enabled = true;
                        btnStopService.Enabled = true;
                        ScriptManager.RegisterStartupScript(this, typeof(string), "enable", "$('#btnStartProcessing').removeAttr('disabled');$('#btnStartProcessing').removeAttr('disabled');", true);
                        ScriptManager.RegisterStartupScript(this, typeof(string), "enable", "$('#btnStartProcessing').removeAttr('disabled');$('#btnStopProcessing').removeAttr('disabled');", true);
                    }
                }
                try
                {
                    string strComputerName = SPGlobalVariables.SPConfig["SPServiceIP"].Replace("http://", "");
                    int nPortPos = strComputerName.LastIndexOf(":");
                    // With no colon, LastIndexOf returns -1 and Substring throws, so the label
                    // falls back to "Unavailable".
                    strComputerName = strComputerName.Substring(0, nPortPos);
                    lblComputerName.Text = strComputerName;
                }
                catch{
                    lblComputerName.Text = "Unavailable";
                }
                // The licence status is refreshed first because UpdateLicenceInformation only
                // reads the fields this call fills.
                SPGlobalVariables.SPLicence.GetLicenceStatus();
                UpdateLicenceInformation();
            }
            catch (Exceptions.ServerBusyException) { }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // Other failures are rethrown with context added. The original inner exception is
                // passed on, not the caught exception itself.
                throw new Exception(ex.Message + " - when updating the service status", ex.InnerException);
            }
            finally
            {
                // The finally reveals the panel with a fade the first time only, and refreshes
                // both UpdatePanels even after an error.
                if (!pnlServiceStatus.Visible)
                {
                    ScriptManager.RegisterStartupScript(this, typeof(string), "show", "FadeControlIn('" + pnlServiceStatus.ID + "');", true);
                    pnlServiceStatus.Visible = true;
                }
                serviceStatusPanel.Update();
                panel_status_update.Update();
            }
        }

        /// <summary>
        /// UpdateLicenceInformation
        /// Deals with updating the licence information on the settings page
        /// </summary>
        private void UpdateLicenceInformation()
        {
            try
            {
                // The colour and description from the licence object are put straight into the
                // label's HTML markup.
                lblLicenceStatus.Text = "<span style='color:" + SPGlobalVariables.SPLicence.sStatusColor + ";'>" + SPGlobalVariables.SPLicence.sLicenceStatusDescription.ToUpper() + "</span>";
                // When the session holds a version, it is appended upper-cased in parentheses
                // after the upper-cased status description.
                lblLicenceStatusDescription.Text = "The current licence status is <strong><span style='color:" + SPGlobalVariables.SPLicence.sStatusColor + ";'>" + SPGlobalVariables.SPLicence.sLicenceStatusDescription.ToUpper() + (Session["SPVersion"] != null ? " (" + Session["SPVersion"].ToString().ToUpper() + ")" : "") + "</span></strong>";
                // The additional-info and error labels are shown only when their licence text is
                // non-empty, and are blanked and hidden otherwise.
                if (!String.IsNullOrEmpty(SPGlobalVariables.SPLicence.sLicenceMessage))
                {
                    lblLicenceStatusAdditionalInfo.Text = "<br /><br />" + SPGlobalVariables.SPLicence.sLicenceMessage;
                    lblLicenceStatusAdditionalInfo.Visible = true;
                }
                else {
                    lblLicenceStatusAdditionalInfo.Text = "";
                    lblLicenceStatusAdditionalInfo.Visible = false;
                }
                if (!String.IsNullOrEmpty(SPGlobalVariables.SPLicence.sErrorMessage))
                {
                    lblLicenceErrorMessage.Text = "<br /><br /><h3>Licence Errors</h3><span class='red'>" + SPGlobalVariables.SPLicence.sErrorMessage + "</span>";
                    lblLicenceErrorMessage.Visible = true;
                }
                else
                {
                    lblLicenceErrorMessage.Text = "";
                    lblLicenceErrorMessage.Visible = false;
                }
                bool bShowExpiry = false;
                // Only status IDs 2 and 6 turn on the expiry section; ID 1 and every unlisted ID
                // leave it off.
                switch (SPGlobalVariables.SPLicence.nLicenceStatusID)
                {
                    case 1:
                        bShowExpiry = false;
                        break;
                    case 2:
                        bShowExpiry = true;
                        break;
                    case 6:
                        bShowExpiry = true;
                        break;
                }
                if (bShowExpiry)
                {
                    if (Session["SPVersion"] == null)
                    {
                        // The version is loaded on demand. If it is still missing afterwards, the
                        // expiry section is skipped and its labels keep their previous values.
                        CheckSPVersion();
                    }
                    if (Session["SPVersion"] != null)
                    {
                        bool bShowAlert = false;
                        bool bAlmostExpired = false;
                        bool bExpired = false;
                        bool bUndeterminedDate = false;
                        // A default DateTime counts as "no expiry yet". The label then shows
                        // "Identifying" and no expiry alert text appears.
                        if (SPGlobalVariables.SPLicence.ExpiryDate == new DateTime())
                        {
                            bUndeterminedDate = true;
                            SilentPrintTracer.Tracer.Trace("Undetermined expiry date located as the date returned was: " + SPGlobalVariables.SPLicence.ExpiryDate.ToShortDateString());
                        }
                        // Status ID 6 selects the "has expired" wording instead of "close to
                        // expiry".
                        if (SPGlobalVariables.SPLicence.nLicenceStatusID == 6)
                        {
                            bExpired = true;
                        }
                        string sSPVersion = Session["SPVersion"].ToString();
                        switch (sSPVersion.ToLower())
                        {
                            // For home and office versions, any expiry less than a month away,
                            // including dates already past, shows the alert.
                            case "home":
                                if (SPGlobalVariables.SPLicence.ExpiryDate < DateTime.Now.AddMonths(1))
                                {
                                    bShowAlert = true;
                                    bAlmostExpired = true;
                                }
                                else
                                {
                                    bShowAlert = false;
                                    bAlmostExpired = false;
                                }
                                break;
                            case "office":
                                if (SPGlobalVariables.SPLicence.ExpiryDate < DateTime.Now.AddMonths(1))
                                {
                                    bShowAlert = true;
                                    bAlmostExpired = true;
                                }
                                else
                                {
                                    bShowAlert = false;
                                    bAlmostExpired = false;
                                }
                                break;
                            default:
                                // For other versions, an expiry 10 days ahead sets both flags and
                                // one 3 months ahead shows only the date. An expiry already past
                                // sets neither, so nothing is shown.
                                if (SPGlobalVariables.SPLicence.ExpiryDate < DateTime.Now.AddMonths(1) && SPGlobalVariables.SPLicence.ExpiryDate > DateTime.Now)
                                {   //close to expiry
                                    bShowAlert = true;
                                    bAlmostExpired = true;
                                }
                                else if (SPGlobalVariables.SPLicence.ExpiryDate > DateTime.Now) {
                                    bShowAlert = true;
                                    bAlmostExpired = false;
                                }
                                else
                                {
                                    bShowAlert = false;
                                    bAlmostExpired = false;
                                }
                                break;
                        }
                        // When no alert is due, the expiry labels are not touched and keep their
                        // previous contents.
                        if (bShowAlert)
                        {
                            lblLicenceExpiry.Visible = true;
                            lblLicenceExpiry.Text = "<br /><br /><strong>Licence Expiry: </strong>" + (!bUndeterminedDate ? SPGlobalVariables.SPLicence.ExpiryDate.ToShortDateString() : "Identifying");
                            //Now work out the additional information for licence expiring / expired
                            if (bAlmostExpired && !bUndeterminedDate)
                            {
                                if (!bExpired)
                                {
                                    lblLicenceExpiryAlert.Text = "<br /><br />Your licence is close to expiry. Please ensure that your computer has internet connection to allow any automatic licence updates.";
                                }
                                else 
                                {
                                    lblLicenceExpiryAlert.Text = "<br /><br />Your licence has expired. Please ensure that your computer has internet connection to allow any automatic licence updates.";
                                }
                                lblLicenceExpiryAlert.Visible = true;
                            }
                            else
                            {
                                lblLicenceExpiryAlert.Text = "";
                                lblLicenceExpiryAlert.Visible = false;
                            }
                        }
                        
                    }

                }
                else
                {
                    // Outside the expiry statuses, the expiry date label is blanked and hidden.
                    lblLicenceExpiry.Text = "";
                    lblLicenceExpiry.Visible = false;
                    lblLicenceExpiryAlert.Text = "";
                    lblLicenceExpiryAlert.Visible = true;
                }
                // The licence panel is refreshed after its labels change so the partial postback
                // sends them back.
                LicenceUpdatePanel.Update();
                //only disable/enable the buttons in a valid effort to communicate with the service
                if (SPGlobalVariables.SPLicence.nLicenceStatusID == 2 || SPGlobalVariables.SPLicence.nLicenceStatusID == 8 || SPGlobalVariables.SPLicence.nLicenceStatusID == 3)
                {
                    // For status IDs 2, 8 and 3, the client script locks the credential fields. It
                    // puts the current password back, JavaScript-string-encoded because it sits
                    // inside a quoted literal.
                    ScriptManager.RegisterStartupScript(LicenceUpdatePanel, this.GetType(), "DisableCredentials", "$('#txtUserName').attr('disabled', 'true');$('#txtUserPassword').val('" + (txtUserPassword.Text != "" ? HttpUtility.JavaScriptStringEncode(txtUserPassword.Text) : "") + "');$('#txtUserPassword').attr('disabled', 'true');", true);
                    if (SPGlobalVariables.SPLicence.nLicenceStatusID == 2)
                    {
                        // Only ID 2 relabels the button for deactivation; for IDs 8 and 3 the
                        // button is hidden below.
                        btnActivateDeactivate.Text = "Deactivate SilentPrint3";
                    }
                }
                else
                {
                    // For every other status, the fields are unlocked and a "******" placeholder
                    // is cleared, so the user types a real password.
                    ScriptManager.RegisterStartupScript(LicenceUpdatePanel, this.GetType(), "EnableCredentials", "$('#txtUserName').removeAttr('disabled');$('#txtUserPassword').removeAttr('disabled'); if($('#txtUserPassword').val() == '******'){$('#txtUserPassword').val('');}", true);
                    btnActivateDeactivate.Text = "Activate SilentPrint3";
                }
                SilentPrintTracer.Tracer.Trace("Licence status is " + SPGlobalVariables.SPLicence.nLicenceStatusID.ToString());

                //only show the button to activate/deactivate if in the correct state
                if (SPGlobalVariables.SPLicence.nLicenceStatusID == 8 || SPGlobalVariables.SPLicence.nLicenceStatusID == 3)
                {
                    btnActivateDeactivate.Visible = false;
                }
                else
                {
                    btnActivateDeactivate.Visible = true;
                }
                ActivateDeactivateUpdatePanel.Update();
                serviceStatusPanel.Update();
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller continues with whatever labels were already
                // set.
                SilentPrintTracer.Tracer.Error(ex);
            }
        }

        #region Delete Task
        protected void btnDeleteTask_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                // All nine panels are hidden before the delete result is shown in the response
                // area.
                HidePanels(true, true, true, true, true, true, true, true, true);
                if (hidTaskStatusClicked.Value.Length < 1)
                {
                    // With no task selected in the hidden field, only the task-list request is
                    // made and nothing is deleted.
                    GetWebResponse("http_func_tasks_get", btnDeleteTask, true, true);
                }
                else
                {
                    string strTaskID = hidTaskStatusClicked.Value;
                    string strMessage = "";
                    bool bDeleted = false;
                    string strHTML = GetWebResponse("http_func_config_delete/" + strTaskID, btnDeleteTask, false, true);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(strHTML);
                    //cycle through xml childnodes
                    foreach (XmlNode child in xmlDoc.ChildNodes)
                    {
                        if (child.InnerText == "Deleted")
                        {
                            bDeleted = true;
                        }
                        if (child.Name == "message" && child.InnerText.Length > 0)
                        {
                            strMessage = child.InnerText;
                            throw new Exceptions.TaskNotDeletedException(strTaskID + " could not be deleted" + ((strMessage.Length > 0) ? " - " + strMessage : ""));
                        }
                    }
                    if (bDeleted)
                    {
                        if (SPGlobalVariables.IncompatibleTaskListing.Contains(strTaskID))
                        {
                            // Deleting a task listed as incompatible is followed by a request to
                            // the service's start endpoint.
                            GetWebResponse("http_func_start", btnDeleteTask, false, true);
                        }
                        bool bSetVariableYet = false;
                        // Every remaining task registers a script under the same type and key.
                        // ScriptManager keeps only one script per type and key, so just one
                        // selection reaches the client.
                        foreach (string sTask in SPGlobalVariables.TaskListing)
                        {
                            if (sTask != strTaskID)
                            {
                                ScriptManager.RegisterStartupScript(this, typeof(string), "SelectedTask", "$('#hidTaskStatusClicked').val('" + HttpUtility.JavaScriptStringEncode(sTask) + "');", true);
                                bSetVariableYet = true;
                                SilentPrintTracer.Tracer.Trace("Updated selected task to " + sTask);
                            }
                        }
                        if (!bSetVariableYet)
                        {
                            // When no other task remains, the selection is cleared and the
                            // client's buttons and inputs are re-enabled.
                            ScriptManager.RegisterStartupScript(this, typeof(string), "SelectedTask", "$('#hidTaskStatusClicked').val('');$('.btn').removeAttr('disabled');$('.ExistInst').removeAttr('disabled');$('.proc').removeAttr('disabled');", true);
                            SilentPrintTracer.Tracer.Trace("Updated selected task to empty");
                        }
                        
                        // Only the first entry that matches the deleted ID is removed from the
                        // shared listing; the loop stops right after removing it.
                        for (int i = 0; i < SPGlobalVariables.TaskListing.Count; i++)
                        {
                            if (SPGlobalVariables.TaskListing[i] == strTaskID)
                            {
                                SPGlobalVariables.TaskListing.Remove(SPGlobalVariables.TaskListing[i]);
                                break;
                            }
                        }
                        // The task ID is HTML-encoded before it goes into the label markup.
                        lblResponse.Text = "<h1>Task Deleted</h1>" + HttpUtility.HtmlEncode(strTaskID) + " has been successfully deleted";
                        responseDiv.Visible = true;

                    }
                    else
                    {
                        throw new Exceptions.TaskNotDeletedException(strTaskID + " could not be deleted" + ((strMessage.Length > 0) ? " - " + strMessage : ""));
                    }
                }
                // The sidebar reset and the session button record run after both the list-only and
                // the delete paths.
                ResetSideBarButtons(btnDeleteTask);
                SetSessionButton(btnDeleteTask);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // Any failure, including TaskNotDeletedException, is logged and handed to
                // ResetForError with context text instead of propagating.
                ResetForError("btnDeleteTask_Click", ex, "when viewing tasks to delete");
            }
        }
        #endregion

        #region Show Logs
        /// <summary>
        /// ClearLogSearch
        /// </summary>
        private void ClearLogSearch(bool bClearTask)
        {
            // With false, the selected task dropdown is kept and only the input and output lists
            // and the validation text are cleared.
            if (bClearTask)
            {
                ddLogTasks.Items.Clear();
            }
            lstLogInputs.Items.Clear();
            lstLogOutputs.Items.Clear();
            lblLogValidateError.Text = "";
        }
        #endregion

        #region Printer List
        private void PrinterList(DropDownList dd)
        {
            SilentPrintTracer.Tracer.Trace("Dropdown=" + dd.ID);
            try
            {
                if (dd.Items.Count > 0)
                {
                    dd.Items.Clear();
                }
                // The prompt is added first, so index 0, which is selected at the end, is always
                // the placeholder.
                dd.Items.Add("Select Printer");
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(GetWebResponse("http_func_get_all_local_printers", dd, false, true));
                // Printer names are read from <name> children of a <printers> element under the
                // root. "printers" is matched case-insensitively, but "name" must match exactly.
                foreach (XmlNode child in xmlDoc.DocumentElement.ChildNodes)
                {
                    if (child.Name.ToLower() == "printers")
                    {
                        foreach (XmlNode xmlNode in child.ChildNodes)
                        {
                            if (xmlNode.Name == "name")
                            {
                                dd.Items.Add(xmlNode.InnerText);
                            }
                        }
                    }
                }
                // "Convert To PDF" is added only to ddPrinterList, and only when a version is
                // known and is not exactly "Home". This comparison is case-sensitive.
                if (dd.ID == "ddPrinterList" && Session["SPVersion"] != null && Session["SPVersion"].ToString() != "Home")
                {
                    dd.Items.Add("Convert To PDF");
                }
                dd.SelectedIndex = 0;
               
            }
            catch (Exceptions.WebResponseException ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                // The caught exception's full string, with its stack trace, goes into the new
                // message, and no inner exception is attached.
                throw new Exception(ex + " - when listing the printers");
            }
        }
        #endregion

        #region Hide Panels
        private void HidePanels(bool bLogs, bool bNewTask, bool bPreferences, bool bTaskDetailsStatus, bool bBatchJob, bool bEditTask, bool bAdvancedEditing, bool bEnterpriseAdvert, bool bLicence)
        {
            SilentPrintTracer.Tracer.Trace("bLogs=" + (bLogs ? "true" : "false") + ", bNewTask=" + (bNewTask ? "true" : "false") + ", bPreferences=" + (bPreferences ? "true" : "false") + ", bTaskDetailsStatus=" + (bTaskDetailsStatus ? "true" : "false") + ", bBatchJob=" + (bBatchJob ? "true" : "false") + ", bEditTask=" + (bEditTask ? "true" : "false") + ", bAdvancedEditing=" + (bAdvancedEditing ? "true" : "false"));
            if (bLogs) { logFormPanel.Visible = false; }
            if (bNewTask) { newTaskPanel.Visible = false; }
            if (bPreferences) { preferencesPanel.Visible = false; }
            if (bTaskDetailsStatus) { taskDetailedStatusPanel.Visible = false; }
            if (bBatchJob) { BatchJobPanel.Visible = false; }
            if (bEditTask) { editTaskPanel.Visible = false; }
            if (bAdvancedEditing) { advEditorPanel.Visible = false; }
            if (bEnterpriseAdvert) { EnterpriseAdvertPanel.Visible = false; }
            if (bLicence) { LicencePanel.Visible = false; }
            // Whatever the flags, the header label is cleared and the detail and batch timers are
            // stopped.
            lblTableHeaderText.Text = "";
            lblTableHeaderText.Visible = false;
            taskDetailTimer.Enabled = false;
            tmrBatchJob.Enabled = false;
        }
        #endregion

        #region Task List and Inputs
        /// <summary>
        /// btnViewLogs_Click
        /// Load a list of tasks for the dd
        /// </summary>
        protected void btnViewLogs_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                // Every panel except the log form is hidden, and the log search is reset with the
                // task dropdown emptied.
                HidePanels(false, true, true, true, true, true, true, true, true);
                ClearLogSearch(true);
                List<string> sTasks = GetTaskList(btnViewLogs);
                // GetTaskList always puts a placeholder first, so a count of one means the service
                // returned no usable tasks.
                if (sTasks.Count > 1)
                {
                    ddLogTasks.DataSource = sTasks;
                    ddLogTasks.DataBind();
                    ddLogTasks.SelectedIndex = 0;  //add a select option to insist the user selects a correct task/if empty only have this one value
                    responseDiv.Visible = false;
                    logFormPanel.Visible = true;
                }
                else
                {
                    lblResponse.Text = "<h3>Task Logs</h3>No Tasks Found";
                }
                ResetSideBarButtons(btnViewLogs);
                SetSessionButton(btnViewLogs);
                // The client-side flag is reset so the log display starts from its not-shown
                // state.
                ScriptManager.RegisterStartupScript(this, typeof(string), "showLog", "bLogShown = false;", true);
            }
            catch (Exception ex)
            {
                SilentPrintTracer.Tracer.Error(ex);
                ResetForError("btnViewLogs_Click", ex, "");
            }
        }

        /// <summary>
        /// GetTaskList
        /// </summary>
        private List<string> GetTaskList(Control cont)
        {
            SilentPrintTracer.Tracer.Trace("Control=" + cont.ID);
            List<string> TaskList = new List<string>();
            try
            {
                string strHTML = GetWebResponse("http_func_tasks_get", cont, false, true);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strHTML);
                XmlNode mainNode = xmlDoc.DocumentElement;
                // A root element named "error" in any case, with a <message> child, is turned into
                // WebResponseException carrying that text.
                if (mainNode.Name.ToLower() == "error" && mainNode["message"] != null)
                {
                        throw new Exceptions.WebResponseException(mainNode["message"].InnerText);
                }
                foreach (XmlNode child in mainNode.ChildNodes)
                {
                    if (child.Name == "task")
                    {
                        // Tasks whose <reserved> text is "true", in any case, are left out. A task
                        // without <reserved> or <name> throws and goes through the general catch.
                        if(child["reserved"].InnerText.ToLower() != "true"){
                        TaskList.Add(child["name"].InnerText);
                        }
                    }
                }

            }
            catch (Exceptions.WebResponseException ex)
            {
                TaskList.Clear();
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.WebResponseException(ex.Message + " - when retrieving the task list", ex.InnerException);
            }
            catch (Exception ex)
            {
                TaskList.Clear();
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message + " - when retrieving the task list", ex.InnerException);
            }
            string strconcat = "";
            foreach (string s in TaskList)
            {
                strconcat += s + ",";
            }
            SilentPrintTracer.Tracer.Trace("Return=" + strconcat);
            //sort the tasklist so that its in alphabetical order and then ad the holding value
            TaskList.Sort();
            List<string> outputList = new List<string>();
            outputList.Add("Please select Task");
            foreach (string s in TaskList)
            {
                outputList.Add(s);
            }
            return outputList;
        }

        /// <summary>
        /// GetInputList
        /// </summary>
        private List<string> GetInputList(string strTask)
        {
            SilentPrintTracer.Tracer.Trace("Task=" + strTask);
            List<string> InputList = new List<string>();
            try
            {
                // The task's configuration is fetched with btnViewLogs as the control passed to
                // GetWebResponse.
                string strHTML = GetWebResponse("http_func_config_get/" + strTask, btnViewLogs, false, true);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strHTML);
                XmlNode mainNode = xmlDoc.DocumentElement;
                // Input names are read from root > task > inputs > input > name.
                foreach (XmlNode child in mainNode.ChildNodes)
                {
                    if (child.Name == "task")
                    {
                        foreach (XmlNode task in child.ChildNodes)
                        {
                            if (task.Name == "inputs")
                            {
                                foreach (XmlNode input in task.ChildNodes)
                                {
                                    if (input.Name == "input")
                                    {
                                        foreach (XmlNode proc in input.ChildNodes)
                                        {
                                            if (proc.Name == "name")
                                            {
                                                InputList.Add(proc.InnerText);
                                            }
                                        }
                                    }
                                }
                                // The break stops after the first <inputs> element of a task. The
                                // outer loop still visits any further <task> elements.
                                break;
                            }
                        }
                    }
                }
                string strconcat = "";
                foreach (string s in InputList)
                {
                    strconcat += s + ",";
                }
                SilentPrintTracer.Tracer.Trace("Return=" + strconcat);
            }
            catch (Exceptions.WebResponseException ex)
            {
                InputList.Clear();
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exceptions.WebResponseException(ex.Message + "- when retrieving the input list", ex.InnerException);
            }
            catch (Exception ex)
            {
                InputList.Clear();
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message + "when retrieving the input list", ex.InnerException);
            }
            // Unlike GetTaskList, no placeholder is added, so an empty list means the task has no
            // inputs.
            return InputList;
        }

        #endregion

    }
}
