using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using SilentPrintTracer;

namespace SilentPrintWebClient
{
    /// <summary>
    /// The page start and the page members the other parts of the page call: reading replies from
    /// the service, the edition and the computer name kept in the session, and the small
    /// conversions between the service's values and the values shown on the page.
    /// </summary>
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Page start: reads the ?button= / ?tray= query, starts tracing from the configured
        /// logLevel, finds the service, sets the session values the page reads (the client's own
        /// version among them) and shows the first screen.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack)
            {
                return;
            }

            try
            {
                string strLogFolder = Server.MapPath("~/Logs");
                Directory.CreateDirectory(strLogFolder);
                Tracer.Init(SPGlobalVariables.SPConfig["logLevel"], Path.Combine(strLogFolder, "interface_log.txt"));
                Tracer.Trace("------------------------------------NEW INSTANCE OF THE SILENT PRINT WEBSITE------------------------------------");

                foreach (string strFolder in Enum.GetNames(typeof(WebFolders)))
                {
                    Directory.CreateDirectory(Server.MapPath("~/" + strFolder));
                }
                Directory.CreateDirectory(Server.MapPath("~/Settings"));

                if (Request.QueryString["tray"] != null)
                {
                    Session["tray"] = Request.QueryString["tray"].ToLower();
                }
                if (SPGlobalVariables.bLogAllServiceCalls)
                {
                    Session["LogAllServiceCalls"] = "true";
                }

                Session["GUIVersion"] = typeof(Default).Assembly.GetName().Version.ToString();
                GetUsersComputerName();
                hidResultsFileID.Value = Session["computername"].ToString();
                hidTraceLevel.Value = SPGlobalVariables.SPConfig["logLevel"];

                string strServiceIPAddress = SPGlobalVariables.SPConfig["SPServiceIP"];
                SPGlobalVariables.strServiceIPAddress = strServiceIPAddress;
                new WebPortFinder().FindServicePort(strServiceIPAddress, ref strServiceIPAddress);
                SPGlobalVariables.strServiceIPAddress = strServiceIPAddress;

                CheckSPVersion();
                UpdateTasksStatusListing(false);
                UpdateServiceStatusBox();
                taskStatusTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ResetForError("Page_Load", ex, "");
                return;
            }

            string strButton = Request.QueryString["button"];
            if (string.IsNullOrEmpty(strButton))
            {
                return;
            }
            Session["button"] = strButton;
            switch (strButton)
            {
                case "btnViewLogs": btnViewLogs_Click(null, null); break;
                case "btnCreateTask": btnCreateTask_Click(null, null); break;
                case "btnPreferences": btnPreferences_Click(null, null); break;
                case "btnLicence": btnLicence_Click(null, null); break;
                case "btnReturnVersion": btnReturnVersion_Click(null, null); break;
                case "btnStartStopTask": btnStartStopTask_Click(null, null); break;
                case "btnDeleteTask": btnDeleteTask_Click(null, null); break;
                case "btnTaskStatus": btnTaskStatus_Click(null, null); break;
                case "btnEditTask": btnEditTask_Click(null, null); break;
                case "btnBatchJobs": btnBatchJobs_Click(null, null); break;
                case "btnAdvancedEditing": btnAdvancedEditing_Click(null, null); break;
            }
        }

        /// <summary>
        /// Calls a function of the service and returns its reply. When bParse is set the reply is
        /// also rendered through ParseXMLResponse for the control given; bLogCall marks a call
        /// that is traced when every service call is logged.
        /// </summary>
        public string GetWebResponse(string strFunction, Control control, bool bParse, bool bLogCall)
        {
            ExtendedWebClient client = null;
            string strURL = "";
            string strXMLResult = "";

            try
            {
                strURL = SPGlobalVariables.SPConfig["SPServiceIP"] + strFunction;

                if (bLogCall && Session["LogAllServiceCalls"] != null)
                {
                    Tracer.Trace("Making service call from website - " + strFunction);
                }
                client = new ExtendedWebClient();
                WebClient wc = client;
                strXMLResult = new UTF8Encoding().GetString(client.DownloadData(strURL));

                // A busy service is asked again a few times before giving up
                bool bBusy = CheckForServerBusyResponse(ref strXMLResult, ref wc, strURL, null);
                if (bBusy)
                {
                    throw new Exceptions.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                }

                if (string.IsNullOrEmpty(strXMLResult))
                {
                    throw new Exceptions.WebResponseException("No response has been received from the SilentPrint service");
                }
                Tracer.Trace("Response= " + strXMLResult);
            }
            catch (Exceptions.ServerBusyException ex)
            {
                Tracer.Error(ex);
                throw new Exceptions.ServerBusyException(ex.Message);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exceptions.WebResponseException(ex.Message, ex.InnerException);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

            if (bParse)
            {
                ParseXMLResponse(strXMLResult, control);
            }

            return strXMLResult;
        }

        /// <summary>
        /// When the service answers busy, the call is made again up to four times 500 ms apart;
        /// returns true if it is still busy after that.
        /// </summary>
        private bool CheckForServerBusyResponse(ref string xmlContent, ref System.Net.WebClient client, string strURL, string strDataToPost)
        {
            bool bReturn = false;
            int nRetries = 1;

            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(xmlContent);
                XmlNode docNode = xdoc.DocumentElement;
                if (docNode.Name.ToLower() == "busy")
                {
                    bReturn = true;

                    Tracer.Trace("Server returned a busy status");
                    for (; (bReturn && nRetries < 5); nRetries++)
                    {
                        Tracer.Trace("Retry attempt number " + nRetries);

                        if (!string.IsNullOrEmpty(strDataToPost))
                        {
                            xmlContent = client.UploadString(strURL, strDataToPost);
                        }
                        else
                        {
                            xmlContent = client.DownloadString(strURL);
                        }

                        xdoc = new XmlDocument();
                        xdoc.LoadXml(xmlContent);
                        docNode = xdoc.DocumentElement;
                        if (docNode.Name.ToLower() != "busy")
                        {
                            bReturn = false;
                        }
                        else
                        {
                            Tracer.Trace("Server returned a busy status");
                            Thread.Sleep(500);
                        }
                    }

                    if (bReturn)
                    {
                        try
                        {
                            XmlNode message = docNode["Return"];
                            if (message != null && message.InnerText.Length > 0)
                            {
                                Tracer.Trace("Server busy message: " + message.InnerText);
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.Error(ex);
                        }
                    }
                }
                else
                {
                    bReturn = false;
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
            }

            return bReturn;
        }

        /// <summary>
        /// Sets Session["SPVersion"] from the edition the service names itself by in its handshake
        /// (its remote service type, e.g. FARemoteService_SilentPrint_Business gives Business).
        /// </summary>
        private void CheckSPVersion()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(GetWebResponse("http_func_handshake", btnReturnVersion, false, true));
                string strServiceType = xmlDoc.DocumentElement.InnerText;
                Session["SPVersion"] = ReturnSPVersion(strServiceType);
                Tracer.Trace("Service type = " + strServiceType + ", SPVersion = " + Session["SPVersion"]);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
            }
        }

        /// <summary>
        /// The edition the service's type name ends in (Home, Office, Business, Enterprise): the
        /// page's own branches decide what each edition shows
        /// </summary>
        public static string ReturnSPVersion(string strServiceType)
        {
            return strServiceType.Substring(strServiceType.LastIndexOf('_') + 1).Trim();
        }

        /// <summary>
        /// Refreshes the task list box from the service
        /// </summary>
        private void UpdateTasksStatusListing(bool bLogCall)
        {
            GetWebResponse("http_func_tasks_get", taskStatusPanel, true, bLogCall);
            taskStatusPanel.Update();
        }

        /// <summary>
        /// Sets Session["computername"] as the system tray names this computer in the files it
        /// shares with the page: the machine name when the browser runs on this computer, else
        /// the browser's address with dashes.
        /// </summary>
        private void GetUsersComputerName()
        {
            string strComputerName = "";
            try
            {
                if (Request.IsLocal)
                {
                    strComputerName = Environment.MachineName.ToLower();
                }
                else
                {
                    strComputerName = Request.UserHostAddress.Replace(".", "-");
                }
                if (string.IsNullOrEmpty(strComputerName))
                {
                    throw new Exceptions.MissingValuesException("Unable to identify the name of this computer");
                }
                Session["computername"] = strComputerName;
                Tracer.Trace("Computer name=" + strComputerName);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exceptions.MissingValuesException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Makes text safe inside a single-quoted alert('...')
        /// </summary>
        public static string CleanStringForJScriptAlert(string strText)
        {
            return HttpUtility.JavaScriptStringEncode(strText ?? "");
        }

        /// <summary>
        /// The name the service's task template gives each IPO type
        /// </summary>
        public static string GetIPORealName(string strIPOType)
        {
            string strSuffix = "";
            int nIndex = strIPOType.LastIndexOf('_');
            if (nIndex > -1 && strIPOType.Substring(nIndex + 1).All(char.IsDigit))
            {
                strSuffix = strIPOType.Substring(nIndex);
                strIPOType = strIPOType.Substring(0, nIndex);
            }
            switch (strIPOType.Trim())
            {
                case "FAInput_Folder": return "Watch Folder" + strSuffix;
                case "FAInput_ServerBatch": return "Manual Batch In" + strSuffix;
                case "FAProcess_BatchFileSort": return "Batch Sorter" + strSuffix;
                case "FAOutput_PrinterCombi": return "Printer" + strSuffix;
                case "FAOutput_ConvertToPDF": return "ToPDF" + strSuffix;
                case "FAOutput_FailedFolder": return "Failed Files" + strSuffix;
                case "FAOutput_Folder": return "Archive" + strSuffix;
                case "FAOutput_DeleteFromPending": return "Clean Up" + strSuffix;
                case "FAOutput_ServerBatch": return "Manual Batch Out" + strSuffix;
                default: return strIPOType.Trim() + strSuffix;
            }
        }

        /// <summary>
        /// A service enum value as the drop-downs hold it: the scale values lose their SCALE_
        /// prefix (SCALE_PRESERVE_RATIO becomes Preserve Ratio); duplex and orientation values are
        /// held as the service writes them
        /// </summary>
        public static string CreateUserDisplayVersion(string strEnumValue)
        {
            if (!strEnumValue.StartsWith("SCALE_"))
            {
                return strEnumValue;
            }
            string[] words = strEnumValue.Substring("SCALE_".Length).Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", words.Select(w => w.Substring(0, 1).ToUpper() + w.Substring(1).ToLower()));
        }

        /// <summary>
        /// The inverse of CreateUserDisplayVersion for the scale: Preserve Ratio becomes
        /// SCALE_PRESERVE_RATIO
        /// </summary>
        public static string GetConfigurationVersion(string strDisplayValue)
        {
            return "SCALE_" + strDisplayValue.Trim().Replace(' ', '_').ToUpper();
        }

        /// <summary>
        /// Asks the service whether it can reach and write to a folder. Alerts the user and
        /// returns false when it cannot.
        /// </summary>
        private bool IsPathVisibleToTheService(string strPath, string strDescription, ref bool bReadOnly, ref bool bOptionChange, ref bool bFolderFound)
        {
            List<string> rights = new List<string>();
            ExtendedWebClient client = new ExtendedWebClient();
            try
            {
                string strURL = SPGlobalVariables.SPConfig["SPServiceIP"] + "http_func_local_directory_check";
                string strPost = "<paths><path>" + HttpUtility.HtmlEncode(strPath) + "</path></paths>";
                string strResponse = client.UploadString(strURL, strPost);
                WebClient wc = client;
                if (CheckForServerBusyResponse(ref strResponse, ref wc, strURL, strPost))
                {
                    throw new Exceptions.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strResponse);
                XmlNode rightsNode = xmlDoc.DocumentElement.FirstChild;
                if (rightsNode != null)
                {
                    foreach (XmlNode right in rightsNode.ChildNodes)
                    {
                        rights.Add(right.InnerText.ToUpper());
                    }
                }
            }
            finally
            {
                client.Dispose();
            }

            bFolderFound = rights.Contains("EXISTS");
            bReadOnly = rights.Contains("READABLE") && !rights.Contains("WRITABLE");
            bOptionChange = false;
            if (rights.Contains("WRITABLE"))
            {
                return true;
            }

            string strMessage = bReadOnly ? "The " + strDescription + " " + strPath + " is read only to the SilentPrint service"
                                          : "The " + strDescription + " " + strPath + " is not accessible to the SilentPrint service";
            ScriptManager.RegisterStartupScript(contentPanel, contentPanel.GetType(), "alert", "alert('" + CleanStringForJScriptAlert(strMessage) + "');", true);
            return false;
        }

        /// <summary>
        /// The options a drop-down list holds, as text
        /// </summary>
        private List<string> ReturnListOptions(DropDownList dd)
        {
            List<string> options = new List<string>();
            foreach (ListItem li in dd.Items)
            {
                options.Add(li.Text);
            }
            return options;
        }

        /// <summary>
        /// The input file types the service supports, comma separated; kept in the session
        /// </summary>
        private void GetSupportedFileTypes(ref string strFileTypes)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(GetWebResponse("http_func_get_input_supported_file_types", chkLstFileMaskInput, false, true));
            List<string> types = new List<string>();
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                types.Add(node.InnerText);
            }
            strFileTypes = string.Join(",", types);
            Session["SupportedFileTypes"] = strFileTypes;
        }
    }
}
