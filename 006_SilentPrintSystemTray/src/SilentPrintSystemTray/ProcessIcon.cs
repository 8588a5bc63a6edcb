/*
 * Runs the notification-area icon of a client that talks to a local HTTP service, and to a website
 * through marker and request files in the website's Results folder. Display runs a chain of
 * startup steps in a fixed order; any step that returns false stops the chain and closes the
 * program, and otherwise Display builds the icon, its menus and two timers. The 2-second timer
 * polls the service status and drives the icon colour and balloon messages. The 500 ms timer reads
 * a per-computer Dialogue file in which the website places comma-separated requests; it opens
 * file, folder and licence dialogues or starts batch uploads, and writes the answers into
 * Results_<id>.txt. GetWebResponse is the shared path for service calls, and ShowError and
 * ShowBubbleMessage share Program.strLastMessageShown so the same text is not shown twice in a
 * row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading; 
using System.Net;
using System.IO;
using System.Xml;
using System.Text;
using System.ComponentModel;
using System.Linq;
using System.Security;

using Alerts;
using SilentPrintSystemTray.Properties;
using SilentPrintTracer;
using IWshRuntimeLibrary;
using Timer = System.Windows.Forms.Timer;

namespace SilentPrintSystemTray
{
    /// <summary>
    /// Holds all tray behaviour for one running instance; the NotifyIcon itself lives in
    /// Program.ni, is created by the constructor, configured by Display and released by Dispose, so
    /// the constructor must run before Display.
    /// </summary>
    class ProcessIcon : IDisposable
    {
        //Global 
        public Timer tmr;
        /// <summary>
        /// Carries the result of each startup step inside Display; once one step sets it to false,
        /// the later steps are skipped and the program is closed instead of showing the icon.
        /// </summary>
        private bool         bContinue = true;  
        /// <summary>
        /// Drives tmrDialogue_Tick every 500 ms. It is switched off while a request is being
        /// handled, so that a modal dialogue pumping messages cannot re-enter the tick, and it is
        /// switched off for good when a request file cannot be created, read, emptied or released.
        /// </summary>
        public  Timer        tmrDialogue;
        /// <summary>
        /// Last service state seen by tmr_Tick: 1 for Started, 2 for Stopped, 3 for any other reply
        /// or a failed call. The start and stop balloons are shown only when this value changes, so
        /// a service that stays started produces one balloon, not one every two seconds.
        /// </summary>
        private int          nServiceCode;
        private Scanning     scanSplash;
        /// <summary>
        /// First comma-separated field of the request being handled (for example "input" or
        /// "BatchSelect"); it is written back as the first field of the answer line so the website
        /// can match the answer to its request.
        /// </summary>
        private string       strInputOutput = "";
        /// <summary>
        /// Second field of the current request; it picks the answer file, so an id of 17 sends the
        /// answer to Results_17.txt in the Results folder.
        /// </summary>
        private string       strResultsFileID = "";
        /// <summary>
        /// Folder of the most recent folder or file selection, reused as the starting folder of the
        /// next folder, batch or licence dialogue; it stays empty until the user first confirms a
        /// selection.
        /// </summary>
        private string       strLastFolderBrowsed = "";
        /// <summary>
        /// Set by GetComputerName to either the lowercase machine name or the first IPv4 address
        /// with dots replaced by dashes; it is part of the per-computer file names
        /// Dialogue_&lt;name&gt;.txt and open_&lt;name&gt;, so it must be set before those files
        /// are touched.
        /// </summary>
        private string       strComputerName = "";
        /// <summary>
        /// Full text of the last status reply. Comparing the whole reply means any change in it
        /// counts as a change, not only a change of the Status element. GetWebResponse sets it to
        /// "Connection Error" on failure, so the first good reply afterwards is always treated as
        /// new.
        /// </summary>
        private string       strLastServiceStatus = "";
        /// <summary>
        /// Licence description last announced by tmr_Tick; the comparison ignores case, so a reply
        /// that differs only in capitals does not produce another balloon.
        /// </summary>
        private string       strLastLicenceStatus = "";
        /// <summary>
        /// File-dialogue filter fragment for the types the service accepts, such as "PDF
        /// (*.pdf)|*.pdf|TIF (*.tif)|*.tif"; it is appended to the fixed "Text files" and "All
        /// files" entries in the save-log and batch-select dialogues.
        /// </summary>
        private string       strSupportedFileTypes = "";
        public  string       strAddressToCheck = "";
        //If bSearchPorts it set to false when using the search tool to check for an available SilentPrint
        //service. It allows the search for a port to be initiated.
        public bool          bSearchPorts = true;   
        //Allow only one dialogue to be processed at a time, this stores the time of the last request
        private DateTime     dtLastRequest = DateTime.Now;
        //Allows access to the alert class which will display bubble and dialogue messages
        private AlertsClass  alert = new AlertsClass();
        //If a message is to be sent from the service which is required to be marked as a follow up message on the log (in the device) then the 
        //default log including %%more%% will be replaced with one incuding the required message. An example of this is when a file is made available
        //for download. The message will not be displayed immediately because it will be shown another time.
        //A dictionary will be used to isolate those messages on which a follow up message needs to be added. The tag to all of these messages will be
        //%%more_uws_log_ref=source{i}%%
        private Dictionary<string, bool>    dicMessageNotToBeDisplayed = new Dictionary<string,bool>();

   
        /// <summary>
        /// Creates the shared NotifyIcon early so that Dispose has an object to release even when
        /// Display stops before the icon is made visible.
        /// </summary>
        public ProcessIcon()
        {
            //Instantiate the child
            Program.ni = new NotifyIcon();
        }

        
        /// <summary>
        /// Fills the set of status texts that ShowBubbleMessage logs instead of showing. Keys are
        /// lowercase because the lookup lowercases the message, and Dictionary.Add throws on a
        /// repeated key, so this must run only once per instance, which Display does at the end of
        /// a successful start.
        /// </summary>
        private void AddNonDisplayableMessages()
        {
            dicMessageNotToBeDisplayed.Add("start command received", true);
            dicMessageNotToBeDisplayed.Add("stop command received", true);
            // Both spellings are listed so the service's start and stop acknowledgements are
            // hidden whichever spelling the reply carries.
            dicMessageNotToBeDisplayed.Add("stop command recieved", true);
        }

 
        /// <summary>
        /// Asks the service for its accepted input types and turns them into a filter string. Each
        /// "type" child of the reply's root element becomes "UPPER (*.lower)|*.lower", the entries
        /// are joined with "|", and an empty result is treated as a failure. Returns false, after
        /// logging and a modal alert, on any error so Display stops.
        /// </summary>
        private bool UpdateSupportedFileTypes()
        {
            bool bReturn = true;
            List<String> lstSupportedFileTypes = new List<String>();

            try
            {
                Tracer.Trace("Retrieving the list of supported file types");

                //Read _Help/Supported_input_file_types html to retrieve the supported file types
                XmlDocument xdoc = new XmlDocument();
                // GetWebResponse already throws when the reply holds an error or message element,
                // so only a normal list of type elements reaches the loop below; a reply that is
                // not XML makes LoadXml throw into the catch.
                xdoc.LoadXml(GetWebResponse("http_func_get_input_supported_file_types"));

                foreach (XmlNode childnode in xdoc.DocumentElement.ChildNodes)
                {
                    if (childnode != null && childnode.Name == "type")
                    {
                        lstSupportedFileTypes.Add(childnode.InnerText);
                    }
                }

                //Sort alphabetically to make list more readable
                lstSupportedFileTypes.Sort();

                // Every entry except the last is followed by "|" so the filter never ends with an
                // empty pair. For the sorted list "pdf", "tif" the loop builds "PDF
                // (*.pdf)|*.pdf|TIF (*.tif)|*.tif".
                for (int i = 0; i < lstSupportedFileTypes.Count; i ++)
                {
                    //Don't want to close the filter with a |
                    if (i < lstSupportedFileTypes.Count - 1)
                    {
                        strSupportedFileTypes += lstSupportedFileTypes[i].ToUpper() + " (*." + lstSupportedFileTypes[i].ToLower() + ")|*." + lstSupportedFileTypes[i].ToLower() + "|";
                    }
                    else
                    {
                        strSupportedFileTypes += lstSupportedFileTypes[i].ToUpper() + " (*." + lstSupportedFileTypes[i].ToLower() + ")|*." + lstSupportedFileTypes[i].ToLower();
                    }
                }

                //Validate that the supported file types has been retrieved
                if (string.IsNullOrEmpty(strSupportedFileTypes))
                {
                    // An empty list lands in the catch below, so the user sees this text in an
                    // alert and Display closes the program.
                    throw new Program.MissingValuesException("Unable to identify and supported file types");
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                bReturn = false;
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }

            return bReturn;
        }


        /// <summary>
        /// Only the NotifyIcon is released here; the timers are created in Display and are switched
        /// off through Program.TurnOffTimers on the shutdown paths.
        /// </summary>
        public void Dispose()
        {
            Program.ni.Dispose();
        }


        /// <summary>
        /// Copies settings from Program.SPConfig into Program.Configuration in a fixed order: host
        /// address, the five folder paths under WebRoot, the application id, and the service
        /// address, followed by a port search, the service status check, the virtual-hosting flag
        /// and the website address. Returns false on the first missing value or on any exception,
        /// and it can restart the whole application when the port search or the service settings
        /// dialogue changes the configuration.
        /// </summary>
        private bool CheckConfigurationSettings()
        {
            bool bReturn = true;

            try
            {
                Tracer.Trace("Checking configuration file values");

                //hostIP
                Program.Configuration.hostIP = Program.SPConfig["hostIP"];
                if (Program.Configuration.hostIP == null || Program.Configuration.hostIP.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for hostIP within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for hostIP within the configuration file","SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("hostIP value=" + Program.Configuration.hostIP);
                }

                //ResultsFilePath
                Program.Configuration.ResultsFilePath = Program.SPConfig["WebRoot"] + @"Results\";
                if (Program.Configuration.ResultsFilePath == null || Program.Configuration.ResultsFilePath.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for ResultsFilePath within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for ResultsFilePath within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("ResultsFilePath value=" + Program.Configuration.ResultsFilePath);
                }

                //HelpFilePath
                Program.Configuration.HelpFilePath = Program.SPConfig["WebRoot"] + @"Help\";
                if (Program.Configuration.HelpFilePath == null || Program.Configuration.HelpFilePath.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for HelpFilePath within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for HelpFilePath within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("HelpFilePath value=" + Program.Configuration.HelpFilePath);
                }

                //TemplatesPath
                Program.Configuration.TemplatesPath = Program.SPConfig["WebRoot"] + @"Templates\";
                if (Program.Configuration.TemplatesPath == null || Program.Configuration.TemplatesPath.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for TemplatesPath within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for TemplatesPath within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("TemplatesPath value=" + Program.Configuration.TemplatesPath);
                }

                //JobFilesPath
                Program.Configuration.JobFilesPath = Program.SPConfig["WebRoot"] + @"Job_Files\";
                if (Program.Configuration.JobFilesPath == null || Program.Configuration.JobFilesPath.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for JobFilesPath within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for JobFilesPath within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("JobFilesPath value=" + Program.Configuration.JobFilesPath);
                }

        
                //LogFilesPath
                Program.Configuration.LogFilesPath = Program.SPConfig["WebRoot"] + @"Logs\";
                if (Program.Configuration.LogFilesPath == null || Program.Configuration.LogFilesPath.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for LogFilesPath within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for LogFilesPath within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    Tracer.Trace("LogFilesPath value=" + Program.Configuration.LogFilesPath);
                }

                //AppID value 
                string strAppID = Program.SPConfig["appID"];
                if (strAppID == null || strAppID.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for appID within the configuration file" );
                    alert.ClassErrorAlert("Unable to locate a value for appID within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    // The Guid constructor throws FormatException for text that is not a valid
                    // GUID; that exception goes to the outer catch, which shows it and returns
                    // false.
                    Program.ProductInformation.gAppID = new Guid(strAppID);
                    Tracer.Trace("appID value=" + strAppID);
                }

                //SPServiceIP
                Program.Configuration.SPServiceIP = Program.SPConfig["SPServiceIP"];
                if (Program.Configuration.SPServiceIP == null || Program.Configuration.SPServiceIP.Length < 1)
                {
                    Tracer.Error("Unable to locate a value for SPServiceIP within the configuration file");
                    alert.ClassErrorAlert("Unable to locate a value for SPServiceIP within the configuration file", "SilentPrint Error");
                    return false;
                }
                else
                {
                    //When the client system tray is first starting up identify that it has been able to contact the service
                    //if this file hasn't been deleted then it is the first time that the service has been contacted
                    if (!ServicePreviouslyContacted())
                    {
                        // Shown only on a first start, when ServicePreviouslyContacted found and
                        // removed its marker file; answering No shuts the program down, while Yes
                        // carries on with the port search.
                        DialogResult response = alert.ClassQuestionYesNo("Please confirm that the " + Program.ProductInformation.strProductName + " Service is installed and running before continuing.");
                        if (response == DialogResult.No)
                        {
                            Program.TurnOffTimers();
                            Program.CloseProgram(strComputerName);    

                        }
                    }


                    Tracer.Trace("SPServiceIP value=" + Program.Configuration.SPServiceIP);
                    TrayPortFinder tpf = new TrayPortFinder();
                    bool bPortChange = false;
                    string strServiceIPs = "";
                    // The search fills bPortChange and strServiceIPs by reference; its result
                    // decides between the restart branch, the service-settings prompt and the
                    // status check below.
                    bReturn = tpf.FindServicePort(Program.Configuration.SPServiceIP, ref bPortChange, ref strServiceIPs, true);
 
                    Tracer.Trace("Found service port = " + bReturn);
                    
                    if (bReturn)
                    {
                        //The port has been identified and the found port is different from the saved port then restart the application
                        if (bPortChange)
                        {
                            Tracer.Trace("Restarting the system tray");

                            //Release the mutex (see Program.cs)
                            Program._mutey.ReleaseMutex();
                            Program._mutey.Close();

                            //Ensure that the mutex has been properly released
                            bool bMutexReleased = false;
                            // At most 10 checks, j running from 1 to 10. Mutex.OpenExisting throws
                            // when no mutex named "SPMutext" can be opened, and any exception in
                            // the try, from the open or from the repeated release, sets
                            // bMutexReleased and ends the loop.
                            for (int j = 1; (!bMutexReleased && j < 11); j++)
                            {
                                try
                                {   
                                    //Will only return true if the mutex hasn't been released.
                                    Mutex mTest = Mutex.OpenExisting("SPMutext");
                                    Tracer.Trace("Attempt - " + j + " - Mutex has not been released");
                                    Program._mutey.ReleaseMutex();
                                }
                                catch (Exception) 
                                {
                                    Tracer.Trace("Mutex released successful");
                                    bMutexReleased = true;
                                }     
                            }


                            System.Windows.Forms.Application.Restart();
                            return false;
                        }
                    }
                                        
                    if (!bReturn)
                    {  
                        Tracer.Error("Unable to locate a running SilentPrint service at " + Program.Configuration.SPServiceIP + " when scanning to locate the current port");
                        // Reached when no running service answered on any port; Yes opens the
                        // service settings form so the address can be corrected, and No returns
                        // false so the program closes.
                        DialogResult result = System.Windows.Forms.MessageBox.Show("Unable to locate a running SilentPrint service at " + Program.Configuration.SPServiceIP + " using any local port\n\nWould you like to amend the service configuration?", "Service Error", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1, ((System.Windows.Forms.MessageBoxOptions)(4096)));
                        if (result == DialogResult.Yes)
                        {
                            ServiceSettings srv = new ServiceSettings();
                            srv.ShowDialog();

                            // Only the Save button yields DialogResult.OK; the mutex is then
                            // released in the same way as above and the application restarts so
                            // that the saved settings are read from the start.
                            if (srv.DialogResult == DialogResult.OK) //Save was clicked on the service settings
                            {
                                //Release the mutex (see Program.cs)                                
                                Program._mutey.ReleaseMutex();
                                Program._mutey.Close();

                                //Ensure that the mutex has been properly released
                                bool bMutexReleased = false;
                                for (int j = 1; (!bMutexReleased && j < 11); j++)
                                {
                                    try
                                    {   
                                        //Will only return true if the mutex hasn't been released.
                                        Mutex mTest = Mutex.OpenExisting("SPMutext");
                                        Tracer.Trace("Attempt - " + j + " - Mutex has not been released");
                                        Program._mutey.ReleaseMutex();
                                    }
                                    catch (Exception) 
                                    {
                                        Tracer.Trace("Mutex released successful");
                                        bMutexReleased = true;
                                    }     
                                }

                                System.Windows.Forms.Application.Restart();   
                            }
                            else //the service settings form ended on the x not the Save button
                            {
                                // Closing the settings form without saving ends startup with
                                // false, which makes Display shut the program down.
                                return false;
                            }

                        }
                        else
                        {
                            return false;
                        }
                    }
                    else  //If a service was running on the IP address searched check to sett if that port was already in use by another service or application.
                    {
                        try
                        {                                                    
                            //Check to see if the service is alrady running
                            //This doesn't seem necessary because the port checker used above initiates the service anyway, but there is an exception in 
                            //CheckInitialServiceStatus that ensures that the user is registered if they started off trying to use a remote licence by selecting use local licence
                            //If the licence can't be found locally, then once registered again the service must be started again
                            CheckInitialServiceStatus();
                        }
                        catch (Program.LicenceCredentialsException le)
                        {
                            Tracer.Error(le);
                            alert.ClassErrorAlert(le.Message, "SilentPrint Warning", MessageBoxIcon.Warning);               
                        }
                    }
                }


                // Any casing of "true" turns virtual hosting on; a missing key or any other text
                // leaves it off.
                string strVirtualHosting = Program.SPConfig["VirtualHosting"];
                if (!(strVirtualHosting == null) && strVirtualHosting.ToLower() == "true")
                {
                    Program.Configuration.VirtualHosting = true;
                }
                else
                {
                    Program.Configuration.VirtualHosting = false;
                }
                Tracer.Trace("VirtualHosting value=" + Program.Configuration.VirtualHosting);

                //Identify where the SilentPrint website is hosted            
           
                try
                {
                    // A failure here is logged and rethrown as a MissingValuesException naming the
                    // host, which the outer catch shows to the user before returning false.
                    Program.Configuration.WebClientPath = Program.FindObnoRelWebsiteURL(true , Program.ProductInformation.gAppID, null, null, null);

                }
                catch (Exception ex)
                {
                    Tracer.Error(ex);
                    throw new Program.MissingValuesException("An error occurred when attempting to identify the url for the SilentPrint website hosted on " + Program.Configuration.hostIP);
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                bReturn = false;
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }

            Tracer.Trace("Returned=" + (bReturn?"true":"false"));
            return bReturn;
        }
        

        /// <summary>
        /// Returns false only when the ServiceUnidentified marker exists under the Help folder, and
        /// deletes it in the same step so the next start returns true. Any error while checking or
        /// deleting also yields true, which skips the first-contact question. It relies on
        /// HelpFilePath having been set earlier in CheckConfigurationSettings.
        /// </summary>
        private bool ServicePreviouslyContacted()
        { 
            bool bReturn = false;

            try
            {
                //Identify whether the service help file exists. This file is removed once the service is contacted.
                //If the service was already running when it made the initial contact the file would have already been removed
                //by the website process.
                FileInfo fiHelpExists = new FileInfo(Path.Combine(Program.Configuration.HelpFilePath , "ServiceUnidentified"));
                if (fiHelpExists.Exists)
                {
                    bReturn = false;
                    fiHelpExists.Delete();
                }
                else
                {
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                bReturn = true;    
            }

            Tracer.Trace("Returned " + bReturn);

            return bReturn;
        }


        //This function expects the SPServiceIP to be known and correct prior to making the call to the service
        private void CheckInitialServiceStatus()
        {
            try
            {
                bool bStarted = false;
                bool bUnStarted = false;
                bool bError = false;

                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(GetWebResponse("http_func_service_status"));

                XmlNode docNode = xdoc.DocumentElement;
                if (docNode != null)
                {
                    foreach (XmlNode childnode in docNode.ChildNodes)
                    {
                        if (childnode.Name.ToLower() == "service")
                        {
                            Tracer.Trace("Service status returned = " + childnode.InnerText);

                            // The comparison is made on the lowercased text, so "Started" and
                            // "STARTED" both count as started.
                            switch(childnode.InnerText.ToLower()) {
                                case "started":
                                    bStarted = true;
                                    break;
                                case "unstarted":
                                    bUnStarted = true;
                                    break;
                                case "errored":
                                    bError = true;
                                    break;
                                default:
                                    bError = true;
                                    break;
                            }
                        }
                    }

                    // Covers a reply whose root has no service child at all; without this an empty
                    // status would be treated as neither running nor failed and no error would be
                    // looked up.
                    if (!bStarted && !bUnStarted && !bError)
                    {
                        bError = true;
                    }

                    //Check the error log to identify the reason for the error
                    if (bError == true)
                    {
                        xdoc = new XmlDocument();
                        xdoc.LoadXml(GetWebResponse("http_func_get_error"));
 
                        foreach (XmlNode childnode in xdoc.DocumentElement.ChildNodes)
                        {
                            if (!string.IsNullOrEmpty(childnode.InnerText))
                            {
                                if (childnode.InnerText.LastIndexOf("Non-local access to service prohibited.") != -1)
                                {
                                    // The extra sentences are added to the entry text before it is
                                    // thrown below, so the user sees the service's wording
                                    // followed by the upgrade note.
                                    childnode.InnerText += "\n\nThis version of SilentPrint does not support this feature.\n\nPlease upgrade to add this functionality.";
                                }

                                //Licence credential errors are not raised here
                                if (childnode.InnerText.IndexOf("The credential file could not be read or was invalid") == -1 && childnode.InnerText.IndexOf("is not compatible with the licence on this machine") == -1)
                                {
                                    throw new Program.WebResponseException(childnode.InnerText);
                                }
                            }
                        }
                    }
                }

            }
            catch (Program.LicenceCredentialsException le)
            {
                Tracer.Error(le);
                throw new Program.LicenceCredentialsException(le.Message, le.InnerException);

            }
            catch (Program.WebResponseException wre)
            {
                Tracer.Error(wre);
                throw new Program.WebResponseException(wre.Message, wre.InnerException);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);          
            }
        }


        /// <summary>
        /// Overwrites Dialogue_&lt;computer&gt;.txt so a request left from an earlier run is not
        /// acted on after this start. Up to five attempts are made with no pause between them; the
        /// fifth failure is rethrown, shown in an alert and returned as false. It needs
        /// strComputerName, so it must follow GetComputerName.
        /// </summary>
        private bool EmptyDialogueFile()
        {
            bool bReturn = true;

            try
            {
                bool bFileEmptied = false;
                int j = 0;
                while (!bFileEmptied && j < 5)
                {                  
                    try
                    {
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(Program.Configuration.ResultsFilePath + "Dialogue_"+ strComputerName +".txt", false))
                        {
                            // Writing an empty line leaves a file whose first line is empty, which
                            // tmrDialogue_Tick ignores because it only acts on a first line longer
                            // than one character.
                            sw.WriteLine("");
                            bFileEmptied = true;
                            Tracer.Trace("Emptied dialogue file at " + Program.Configuration.ResultsFilePath + "Dialogue_" + strComputerName + ".txt");
                        }
                    }
                    catch (Exception eInner)
                    {   
                        j++;
                        if (j > 4)
                        {
                            throw new Exception(eInner.Message, eInner.InnerException);
                        } 
                    }
                }
            }
            catch (Exception e)
            {
                bReturn = false;
                Tracer.Error(e);
                alert.ClassErrorAlert(e.Message, "SilentPrint Error");
            }

            Tracer.Trace("Returned=" + (bReturn ? "true" : "false"));
            return bReturn;
        }

        private bool GetComputerName()
        {
            bool bReturn = true;

            try
            {
                System.Net.IPHostEntry host;
                System.Net.IPAddress localAddr = null;
                host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                foreach (System.Net.IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        localAddr = ip;
                        break;
                    }
                }

                //If the local IP matches the hostIP the computer may be using a local IP address on the same machine, in this case just use the computer name
                //If the service isn't on the same machine bad things can happen, such as 2 devices trying to use the same IP because the IP's are different but the names are the same
                if (localAddr == null || localAddr.ToString() == Program.Configuration.hostIP)
                {
                    strComputerName = Environment.MachineName.ToLower();
                }
                else
                {
                    strComputerName = localAddr.ToString().Replace(".","-");
                }

                if (string.IsNullOrEmpty(strComputerName))
                {
                    throw new Program.MissingValuesException("Unable to identify the name of this computer");
                }


                Tracer.Trace("Computer name=" + strComputerName);
            }
            catch (Exception ex)
            {
                bReturn = false;
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }

            Tracer.Trace("Returned=" + (bReturn ? "true" : "false"));
            return bReturn;
        }

        /// <summary>
        /// Startup sequence: each step runs only while the previous ones succeeded, and the order
        /// matters because later steps use values set by earlier ones (folder paths, computer name,
        /// service address). On success the icon, menus, timers and startup flags are set up; on
        /// any failure the timers are stopped and the program closed.
        /// </summary>
        public void Display(bool bShowServiceSettings)
        { 
            bContinue = CheckConfigurationSettings();

            if (bContinue)
            {
                bContinue = GetComputerName();
            }

            if (bContinue)
            {
                bContinue = EmptyDialogueFile();
            }

            //The Results/dialogue_x.txt file is emptied before the folder is checked for the existence of the "dgProcessing" file
            //This is so that any requests made that weren't dealt with before are now deleted.
            if (bContinue)
            {
                // Passing true shows an alert if a leftover dgProcessing flag cannot be deleted;
                // without deleting it the dialogue timer would skip every request.
                bContinue = RemoveDialogueInProgress(true);
            }

            //When the site is closed by the user a closeSite file is created in the Results folder.
            //This file lets the System Tray know to remove the browser
            if (bContinue)
            {
                // A closeSite flag left from an earlier session is removed so it is not mistaken
                // for a fresh request to close the browser.
                bContinue = RemoveExistingCloseWebsiteFlag();
            }

            if (bContinue)
            {
                bContinue = GetSilentPrintInformation();
            }

            if (bContinue)
            {
                bContinue = UpdateSupportedFileTypes();
            }
            
            if (bContinue)
            {                   
                // The icon starts red and tmr_Tick later switches it to green or orange according
                // to the service status.
                Program.ni.Icon             = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Red;
                Program.ni.Text             = "SilentPrint";
                Program.ni.Visible          = true;
                // Double-clicking the icon opens the website browser window, or brings it forward
                // when it is already open.
                Program.ni.DoubleClick     += new EventHandler(Settings_DoubleClick);
                Program.ni.MouseClick      += new System.Windows.Forms.MouseEventHandler(this.IconLeftClick);
                
                // Items[1] and Items[2] below are positions in the menu this call builds, so
                // reordering that menu would attach Start, Stop and the settings click to other
                // items.
                Program.ni.ContextMenuStrip = new ContextMenus().Create(strComputerName, this);

                //Add the additional start service and stop service commands to the 'Service' menu
                //The menu will not have been translated yet hence the fixed reference
                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems.Add("Start");
                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems.Add("Stop");   
                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems[0].Click += new EventHandler(StartService);         
                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems[0].Image = Resources.Start;

                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems[1].Click += new EventHandler(StopService); 
                (Program.ni.ContextMenuStrip.Items[1] as ToolStripMenuItem).DropDownItems[1].Image = Resources.Stop;

                //Set the main timer
                tmr                = new Timer();
                tmr.Tick          += new EventHandler(tmr_Tick);
                // 2 seconds is the normal polling interval; GetWebResponse raises it to 30 seconds
                // after a failed call and sets it back to 2 seconds after the next successful one.
                tmr.Interval       = 2000;
                tmr.Enabled        = true;

                //Starts the background worker to poll for the service status
                Program.StartPollingServiceStatus();

                //Set the dialogue timer
                tmrDialogue        = new Timer();
                tmrDialogue.Tick  += new EventHandler(tmrDialogue_Tick);
                // Requests from the website are checked twice a second, so a request written to
                // the Dialogue file is normally picked up within half a second.
                tmrDialogue.Interval = 500;
                tmrDialogue.Enabled  = true;

                // From here on, errors in the tick handlers are shown as balloons through
                // ShowError instead of modal alerts, and InformWebsiteTrayIsRunning no longer
                // stops the timers itself on a general failure.
                Program.bIconLoaded = true;
                InformWebsiteTrayIsRunning();
                // The suppressed start and stop acknowledgements are registered only here, so
                // balloons raised before this line are not filtered.
                AddNonDisplayableMessages();
                
                
               if (bShowServiceSettings)
                {
                    // Simulates a click on the third menu item when the caller asks for the
                    // service settings to be shown straight after start-up.
                    Program.ni.ContextMenuStrip.Items[2].PerformClick();                
                }
         }
            else
            {
                Tracer.Trace("bContinue was false so closing down");
                // Any failed startup step ends here: timers are stopped first so no tick runs
                // against a half-built icon, then the program closes for this computer name.
                Program.TurnOffTimers();
                Program.CloseProgram(strComputerName);
            }
        }

        /// <summary>
        /// Only the left button re-shows the last status balloon; a right click is left to the
        /// NotifyIcon, which opens the context menu.
        /// </summary>
        private void IconLeftClick(object sender, MouseEventArgs e)
        {
            // If the button pressed is the left mouse button.  
            if (e.Button == MouseButtons.Left)
            {
                ShowStatus();
            }
        }

        //When the browser is opened the file "open_" + strComputerName is made by the browser
        //In the event that the browser is opened after the system tray following a manual browser close, this informs the browser that
        //the System Tray is still running and has to remain open
        private bool InformWebsiteTrayIsRunning()
        {
            // Creates open_<computer> when it is missing, or deletes and recreates it so its
            // timestamps are fresh; it runs at startup and on every dialogue tick. An IOException
            // whose message says the file is in use by another process is ignored and counts as
            // success; any other error returns false, which switches off the dialogue timer.
            bool bReturn = true;

            try
            {
                //Informs the service that the system tray is still running
                FileInfo fiCloseFile = new FileInfo(Program.Configuration.ResultsFilePath + "open_" + strComputerName);
                if (fiCloseFile.Exists == false)
                {
                    FileStream fs = fiCloseFile.Create();
                    fs.Close();
                }
                else
                {
                    //Update the file creation date to make it more recent
                    try
                    {
                        // Deleting before creating makes the file a new one each tick; if either
                        // step fails, the error is swallowed and the existing file is left in
                        // place.
                        fiCloseFile.Delete();

                        FileStream fs = fiCloseFile.Create();
                        fs.Close();
                    }
                    catch { }
                }
            }
            catch (IOException ioe) 
            {
                Tracer.Error(ioe);
                // The in-use case is recognised by the text of the exception message, so only that
                // wording is treated as harmless.
                if (ioe.Message.LastIndexOf("The process cannot access the file")==-1)
                {
                    ShowError("InformWebsiteTrayIsRunning", ioe.Message + "\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                    bReturn = false;
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);

                // Before the icon is shown, a failure here stops all timers and uses a modal
                // alert; after it is shown, only a balloon is raised and the caller disables the
                // dialogue timer.
                if (!Program.bIconLoaded)
                {
                    Program.TurnOffTimers();
                    alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
                }
                else
                {
                    ShowError("InformWebsiteTrayIsRunning", ex.Message, false);
                }
                bReturn = false;
            }

            return bReturn;
        }


        /// <summary>
        /// Menu handler that asks the service to start. Clearing strLastMessageShown first lets the
        /// next result be shown even when it repeats the previous text. Any Status other than
        /// "Started" is reported, preferring a non-empty message element over an error element and
        /// falling back to a fixed text, and the shown text is kept for ShowStatus.
        /// </summary>
        private void StartService(object sender, EventArgs e)
        {
            string strReturn = "";
            Program.strLastMessageShown = "";

            try
            {
                strReturn = GetWebResponse("http_func_start");

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strReturn);
                XmlNode status = doc.DocumentElement["Status"];

                //Even after the status is started the service may have performed tasks, such as printing that would be reported in the status return
                if (status == null || status.InnerText != "Started")
                {
                    XmlNode message = doc.DocumentElement["message"];
                    XmlNode error   = doc.DocumentElement["error"];
                   
                    if ((message != null && message.InnerText.Length > 0) || (error != null && error.InnerText.Length > 0))
                    {
                        // With both present, message wins: a reply carrying message "Busy
                        // printing" and error "Timeout" shows "Busy printing".
                        string strMessage = (message != null && message.InnerText.Length > 0) ? message.InnerText : error.InnerText;
                        Tracer.Error(strMessage);
                        ShowError("StartService", strMessage, false);
                        Program.strLastMessageShown = strMessage;
                    }
                    else
                    {
                        Tracer.Error("It has not been possible to start the SilentPrint Service");
                        ShowError("StartService", "It has not been possible to start the SilentPrint Service", false);
                        Program.strLastMessageShown = "It has not been possible to start the SilentPrint Service";
                    }
                }
                else //Service started successfully
                {
                    Tracer.Trace("Service started successfully");
                }
            }
            catch (Exception eInner)
            {
                Tracer.Error(eInner);
                ShowError("StartService", eInner.Message, false);
            }
        }

        /// <summary>
        /// Mirror of StartService for the stop command: success is a Status of exactly "Stopped",
        /// and every other reply is reported and stored for ShowStatus in the same way.
        /// </summary>
        private void StopService(object sender, EventArgs e)
        {
            string strReturn = "";
            Program.strLastMessageShown = "";

            try
            {   
                strReturn = GetWebResponse("http_func_stop");

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strReturn);
                XmlNode status = doc.DocumentElement["Status"];

                //Even after the status is stopped the service may have performed tasks, such as printing that would be reported in the status return
                if (status == null || status.InnerText != "Stopped")
                {
                    XmlNode message = doc.DocumentElement["message"];
                    XmlNode error = doc.DocumentElement["error"];

                    if ((message != null && message.InnerText.Length > 0) || (error != null && error.InnerText.Length > 0))
                    {
                        string strMessage = (message != null && message.InnerText.Length > 0) ? message.InnerText : error.InnerText;
                        Tracer.Error(strMessage);
                        ShowError("StopService", strMessage, false);
                        Program.strLastMessageShown = strMessage;
                    }
                    else
                    {
                        Tracer.Error("It has not been possible to stop the SilentPrint Service");
                        ShowError("StopService", "It has not been possible to stop the SilentPrint Service", false);
                        Program.strLastMessageShown = "It has not been possible to stop the SilentPrint Service";
                    }


                }
                else //Service stopped successfully
                {
                    Tracer.Trace("Service stopped successfully");   
                }
            }
            catch (Exception eInner)
            {
                Tracer.Error(eInner);
                ShowError("StopService", eInner.Message, false);
            }
        }

        /// <summary>
        /// Shows the last stored message again for 5 seconds; nothing happens when no message has
        /// been stored. The balloon keeps whatever icon the last ShowError or ShowBubbleMessage
        /// set.
        /// </summary>
        private void ShowStatus()
        {
            try
            {
                if (Program.strLastMessageShown.Length > 0)
                {
                    Program.ni.BalloonTipTitle = "Last Status";
                    Program.ni.BalloonTipText = Program.strLastMessageShown;
                    Program.ni.ShowBalloonTip(5000);
                }
            }
            catch (Exception eInner)
            {
                Tracer.Error(eInner);
                ShowError("ShowStatus", eInner.Message, false);
            }
        }

        /// <summary>
        /// Program.bBrowserLoaded decides between opening a new browser form modally and calling
        /// bringFormToFront on a newly created form; ShowDialog blocks this handler until the form
        /// closes, but timers keep ticking because the dialogue pumps messages.
        /// </summary>
        private void Settings_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                fmBrowser frm = new fmBrowser();              
                if (!Program.bBrowserLoaded)
                {
                    frm.ShowDialog();
                    frm.Dispose();
                }
                else
                {
                    frm.bringFormToFront();
                    Tracer.Trace("Website successfully brought to the front");    
                }
            }
            catch (Exception eInner)
            {
                Tracer.Error(eInner);
                ShowError("Settings_DoubleClick", eInner.Message, false);
            }
        }

        /// <summary>
        /// Handles one website request per tick. A dgProcessing flag file guards against overlap:
        /// when it exists the tick does nothing, otherwise it is created, the first line of
        /// Dialogue_&lt;computer&gt;.txt is read and dispatched by its first field, the file is
        /// emptied, and the flag is removed in the finally block of the read step.
        /// </summary>
        private void tmrDialogue_Tick(object sender, EventArgs e)
        {
            
            // The open_<computer> marker is refreshed before any request is read; if that fails
            // the dialogue timer is switched off and no further requests are handled.
            bool bReturn = InformWebsiteTrayIsRunning();

            if (bReturn)
            {
                //Checked whether the file dgProcessing file exists, if it does then a previous request has to be completed before this one can be used.
                //This is because in the event of multi-selection of files when attempting to submit a new job, if this file didn't exist the input files dialogue could open before the previous one had closed
                //However, the items selected would be added to the first request causing issues so the first request must be completed before the second request proceeds
                //This file is created when the tmrDialogue_Tick event is called, after the first "results" from the request are read from the "Dialogue_x.txt" file
                FileInfo fiDialogueProcessing = new FileInfo(Program.Configuration.ResultsFilePath + @"\dgProcessing" );
                if (fiDialogueProcessing.Exists)
                {
                    Tracer.Trace("Unable to run this dialogue file request as an existing request is taking place");
                }
                else
                {              
                    //Create a file to indicate a request is processing...
                    if (!CreateDialogueInProgress())
                    {
                        tmrDialogue.Enabled = false;
                        ShowError("tmrDialogue_Tick", "Unable to create the dgProcessing flag within the Results folder of the SilentPrint Website\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                    }
                    else
                    {
                       
                        // When the request file does not exist yet, an empty one is created and
                        // nothing else happens on this tick.
                        FileInfo fi = new FileInfo(Program.Configuration.ResultsFilePath + @"\Dialogue_"+ strComputerName + ".txt");
                        if (!fi.Exists)
                        {
                            try
                            {
                                FileStream fs = fi.Create();
                                fs.Close();
                            }
                            catch (Exception eInner)
                            {
                                tmrDialogue.Enabled = false;
                                Tracer.Error(eInner);
                                ShowError("tmrDialogue_Tick", "Unable to create the Dialogue.txt file within the Results folder of the SilentPrint Website\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                            }
                        }
                        else
                        {
                            try
                            {
                                // Only the first line is read, so a request must fit on one line;
                                // any further lines are discarded when the file is emptied below.
                                StreamReader readText = new StreamReader(fi.FullName);
                                string request = readText.ReadLine();
                                readText.Close();

                                // A first line of zero or one character, such as the empty line
                                // written at startup, is not a request.
                                if (request != null && request.Length > 1)
                                {
                                    //If dialogue was opened within the last 2 seconds don't open the dialogue yet, the timer stays on and opens it on a later tick
                                    //This ensures that a dialogue isn't opened twice if the web page makes several request at the same time. The results of the first dialogue will 
                                    //be passed to the second within the dialogue file but the dialogue file notification won't be removed for 5 seconds        
                                    if (dtLastRequest.AddSeconds(2) > DateTime.Now)
                                    {
                                        return;
                                    }

                                    //Disable the timer and enable again once opened dialogue has been closed - ensures same dialogue can't open
                                    tmrDialogue.Enabled = false;

                                    //Update the time of the last request
                                    dtLastRequest = DateTime.Now;
                              
                                    Tracer.Trace("Request=" + request);
                                    // For the request "input,17" this gives strInputOutput "input"
                                    // and strResultsFileID "17". A request without a comma has no
                                    // second field, so indexing it throws, and the general catch
                                    // below reports it and stops the dialogue timer.
                                    string[] strResponse = request.Split(',');
                                    strInputOutput = strResponse[0];
                                    strResultsFileID = strResponse[1];

                                    // These six request kinds must have exactly two fields and all
                                    // open the folder dialogue; a longer request with one of these
                                    // tags falls through to the "unrecognised value" error.
                                    if ((strInputOutput == "input" || strInputOutput == "output" || strInputOutput == "file" || strInputOutput == "failed" || strInputOutput == "iposource" || strInputOutput == "processfolder") && strResponse.Length == 2) 
                                    {
                                        OpenDialogue();
                                    }
                                    else if (strInputOutput == "BatchSelect") 
                                    {
                                        SelectBatchFiles();
                                    }
                                    else if (strInputOutput == "BatchProcess") 
                                    {
                                        // Batch uploads run on a worker thread with the whole
                                        // request line, so this tick goes on to empty the file and
                                        // re-enable the timer while the files are still being
                                        // sent.
                                        BackgroundWorker bw = new BackgroundWorker();
                
                                        bw.DoWork += new DoWorkEventHandler(ProcessBatchJob);        
                                        bw.RunWorkerAsync(request);  
                                    }
                                    else if (strInputOutput == "BatchOrder") 
                                    {
                                        // For "BatchOrder,9,2,a.pdf,b.pdf" fields from the fourth
                                        // onward are rejoined to "a.pdf,b.pdf" and the order code
                                        // is 2; text that is not a number in the third field makes
                                        // Convert.ToInt32 throw into the general catch.
                                        string strBatchFileList = "";
                                        for (int i = 3; i < strResponse.Length; i++)
                                        {
                                            if (i < strResponse.Length - 1)
                                            {
                                                strBatchFileList += strResponse[i] + ",";
                                            }
                                            else
                                            {
                                                strBatchFileList += strResponse[i];
                                            }
                                        }

                                        int nOrderBy = Convert.ToInt32(strResponse[2]);
                                        ReOrderBatchFiles(strBatchFileList, nOrderBy);
                                    }
                                    else if (strInputOutput == "viewlog") 
                                    {
                                        ShowLogFile(request);                   
                                    }
                                    else if (strInputOutput == "openwebpage") 
                                    {
                                        // Replace removes every occurrence of "openwebpage," in
                                        // the line, which for a normal request is just the leading
                                        // tag, leaving the address.
                                        OpenExternalWebsite(request.Replace("openwebpage,", ""));
                                    }
                                    else if (strInputOutput == "savelicence") 
                                    {
                                        SaveLicenceFile();
                                    }
                                    else if (strInputOutput == "importlicence") 
                                    {
                                        ImportLicenceFile();
                                    }
                                    else if (strInputOutput == "updatestartup") 
                                    {
                                        // The remainder, for example "true" or "false", is passed
                                        // on and converted to a bool by UpdateStartUpSetting.
                                        UpdateStartUpSetting(request.Replace("updatestartup,", ""));
                                    }
                                    else
                                    {
                                        Tracer.Error("An unrecognised value has been found in " + fi.FullName);
                                        ShowError("tmrDialogue_Tick", "An unrecognised value has been found in " + fi.FullName, false);
                                    }
              

                                    //Empty the dialogue file to allow other notifications
                                    bool bFileEmptied = false;
                                    int j = 0;
                                    // The request file is overwritten with nothing, with up to
                                    // five attempts and no pause; after the fifth failure the
                                    // exception goes to the general catch, which leaves the timer
                                    // switched off.
                                    while (!bFileEmptied && j < 5)
                                    {
                                        try
                                        {
                                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fi.FullName, false))
                                            {
                                                sw.Write("");
                                                bFileEmptied = true;
                                                Tracer.Trace("Emptied the dialogue.txt file at " + fi.FullName);
                                            }
                                        }
                                        catch (Exception eInner)
                                        {
                                           
                                            //Attempt to empty file 
                                            j++;
                                            if (j > 4)
                                            {
                                                throw new Exception(eInner.Message, eInner.InnerException);
                                            } 
                                        }
                                    }

                                    // Only reached after the file was emptied, so the same request
                                    // cannot be handled twice.
                                    tmrDialogue.Enabled = true;
                                }
                            }
                            catch (IOException ioe)
                            {
                                Tracer.Error(ioe);
                                // A file locked by another process is tolerated silently and the
                                // timer state is left unchanged, so this path does not re-enable
                                // it; any other IO failure reports the problem and switches the
                                // dialogue timer off.
                                if (ioe.Message.LastIndexOf("The process cannot access the file") < 0)
                                {
                                    if (!Program.bIconLoaded)
                                    {
                                        alert.ClassErrorAlert(ioe.Message + "\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", "SilentPrint Error");
                                        tmrDialogue.Enabled = false;
                                    }
                                    else
                                    {
                                        ShowError("tmrDialogue_Tick", ioe.Message + "\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                                        tmrDialogue.Enabled = false;
                                    }
                                }
                            }
                            catch (Exception eInner)
                            {

                                Tracer.Error(eInner);
                                if (!Program.bIconLoaded)
                                {
                                    // Before the icon is loaded, all timers stop and a modal alert
                                    // is used; afterwards only the dialogue timer stops and a
                                    // balloon reports the failure.
                                    Program.TurnOffTimers();
                                    alert.ClassErrorAlert(eInner.Message, "SilentPrint Error");
                                }
                                else
                                {
                                    ShowError("tmrDialogue_Tick", eInner.Message + "\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                                    tmrDialogue.Enabled = false;
                                }
                            }
                            finally
                            {
                                //Close the browser if it has been inactive and release the dgProcessing flag for the next request
                                BrowserInactivity();

                                // Passing false keeps the removal silent; a flag that cannot be
                                // deleted would block every later request, so the dialogue timer
                                // is stopped and a balloon explains why.
                                if (!RemoveDialogueInProgress(false))
                                {
                                    tmrDialogue.Enabled = false;
                                    ShowError("tmrDialogue_Tick", "Unable to delete the dgProcessing flag within the Results folder of the SilentPrint Website\n\nThe system tray has stopped running and will need restarting once the issue has been resolved.", false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                tmrDialogue.Enabled = false;
            }
        }
        
        /// <summary>
        /// Creates an empty dgProcessing file, making up to 10 attempts with a one-second pause
        /// after each failure. Returns true as soon as one attempt succeeds, or false after about
        /// 10 seconds of failures; the caller then stops the dialogue timer.
        /// </summary>
        private bool CreateDialogueInProgress()
        {
            bool bReturn = false;
            int count = 0;

            //Attempt to make the dialogueProcess file for 10seconds
            while (count < 10 && !bReturn)
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(Program.Configuration.ResultsFilePath + @"\dgProcessing"))
                    {
                        //blank file
                    }

                    bReturn = true;
                }
                catch (Exception ex)
                {
                    Tracer.Error(ex);
                    Thread.Sleep(1000);
                }

                count++;
            }

            return bReturn;
        }


        /// <summary>
        /// Deletes the closeSite flag left in the Results folder. A missing flag counts as success;
        /// otherwise up to 10 delete attempts are made with no pause, and if all fail a
        /// DeleteFileException is shown as an alert and false is returned, which stops Display.
        /// </summary>
        private bool RemoveExistingCloseWebsiteFlag()
        {
            bool bReturn = false;
            FileInfo fiCloseSite = new FileInfo(Program.Configuration.ResultsFilePath + @"\closeSite");

            //Attempt to clean this file from 10seconds
            int count = 0;
            // FileInfo reads the file state when first queried, so this check reflects the folder
            // at that moment; a flag created afterwards is not seen by this call.
            if (fiCloseSite.Exists)
            {
                try
                {
                    while (count < 10)
                    {
                        try
                        {
                            fiCloseSite.Delete();
                            Tracer.Trace("Successfully deleted the closeSite file at " + fiCloseSite.FullName);

                            bReturn = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            Tracer.Error(ex);
                        }

                        count++;
                    }

                    if (!bReturn) 
                    {
                        throw new Program.DeleteFileException("Unable to delete closeSite flag at " + fiCloseSite.FullName);
                    }
                }
                catch (Exception e)
                {
                    Tracer.Error(e);
                    alert.ClassErrorAlert(e.Message, "SilentPrint Error");
                }
            }
            else
            {
                bReturn = true;
            }


            Tracer.Trace("Returned=" + bReturn);
            return bReturn;
        }


        /// <summary>
        /// Deletes the dgProcessing flag with up to 10 attempts and no pause. A missing flag counts
        /// as success. bAlertError chooses whether a final failure is also shown in a modal alert;
        /// the failure is logged and false is returned either way.
        /// </summary>
        private bool RemoveDialogueInProgress(bool bAlertError)
        {
            bool bReturn = false;
            FileInfo fiDialogueProcessing = new FileInfo(Program.Configuration.ResultsFilePath + @"\dgProcessing");

            //Attempt to clean this file from 10seconds
            int count = 0;
            if (fiDialogueProcessing.Exists)
            {
                try
                {
                    while (count < 10)
                    {
                        try
                        {
                            fiDialogueProcessing.Delete();
              
                            bReturn = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            Tracer.Error(ex);
                        }

                        count++;
                    }

                    if (!bReturn)
                    {
                        throw new Program.DeleteFileException("Unable to delete dgProcess flag at " + fiDialogueProcessing.FullName);
                    }
                }
                catch (Exception e)
                {
                    Tracer.Error(e);

                    if (bAlertError)
                    {
                        alert.ClassErrorAlert(e.Message, "SilentPrint Error");
                    }
                }
            }
            else
            {
                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// Lets the user pick one .lic file, reads it as text and posts it to the service's
        /// licence_set function. The first result, message or error child with text decides the
        /// outcome: a result is shown as an info balloon, and a message or error is shown as an
        /// error even if it repeats the last one. An empty file raises a LicenceException.
        /// </summary>
        private void ImportLicenceFile()
        {

            Tracer.Trace("()");
            
            StreamReader sr = null;
            WebClient client = new WebClient();

            try
            {
                OpenFileDialog openFl = new OpenFileDialog();
                openFl.Title = "Select licence to import";
                if (strLastFolderBrowsed.Length > 0)
                {
                    openFl.InitialDirectory = strLastFolderBrowsed;
                }
                openFl.Filter = "Licence Files (*.lic)|*.lic";
                openFl.DefaultExt = "lic";
                openFl.RestoreDirectory = true;
                //Only allow the the selection of one licence file
                openFl.Multiselect = false;

                //Show the dialogue
                if (openFl.ShowDialog() == DialogResult.OK)
                {
                    string strContent = ""; 
                    using (sr = new StreamReader(openFl.FileName))
                    {
                        strContent = sr.ReadToEnd();
                    }

                    if (!string.IsNullOrEmpty(strContent))
                    {
                        XmlDocument xdoc = new XmlDocument();
                        // This call posts directly with WebClient.UploadString, so it does not go
                        // through GetWebResponse: there is no busy retry, no pause of the polling
                        // worker and no error-element check here.
                        xdoc.LoadXml(client.UploadString(Program.Configuration.SPServiceIP + "http_func_licence_set", strContent));

                        XmlNode docNode = xdoc.DocumentElement;
                        foreach (XmlNode childnode in docNode.ChildNodes)
                        {
                            if (childnode.Name.ToLower() == "result" && !string.IsNullOrEmpty(childnode.InnerText))
                            {
                                ShowBubbleMessage(childnode.InnerText, "Licence File");
                                break;
                            }
                            else if ((childnode.Name.ToLower() == "message" || childnode.Name.ToLower() == "error") && !string.IsNullOrEmpty(childnode.InnerText))
                            {
                                // Passing true shows the service's licence error even when it
                                // matches the last message shown.
                                ShowError("ImportLicenceFile",childnode.InnerText , true);
                                break;
                            }
                        }
                    }
                    else
                    {
                        throw new Program.LicenceException("No licence data could be identified within the imported licence file.");
                    }
                }
                else
                {
                    Tracer.Trace("Customer cancelled the import licence file dialogue");
                }

            }
            catch (Exception eInner)
            {
                Tracer.Error(eInner);
                ShowError("ImportLicenceFile", eInner.Message, false);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
                if (client != null)
                {
                    client = null;
                }
            }
        }
    
        /// <summary>
        /// Asks for a target file first, defaulting to "SilentPrint3 Licence.lic", then fetches the
        /// licence from the service and writes the text of the first non-empty data element to that
        /// file, replacing any existing one. When no data comes back a WebResponseException is
        /// raised and shown; cancelling the dialogue only logs.
        /// </summary>
        private void SaveLicenceFile()
        {
            Tracer.Trace("()");
            
            
            StreamWriter sw = null;

            try
            {   
                string strLicenceData = "";

                SaveFileDialog sdg = new SaveFileDialog();
                sdg.Filter = "Licence Files(*.lic)|*.lic";
                sdg.DefaultExt = "lic";
                sdg.Title = "Save licence file as";
                sdg.FileName = "SilentPrint3 Licence.lic";
                //Show dialogue
                if (sdg.ShowDialog() == DialogResult.OK)
                {
                    Tracer.Trace("Licence file is to be saved as " + sdg.FileName);
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(GetWebResponse("http_func_get_licence"));

                    XmlNode docNode = xdoc.DocumentElement;
                    foreach (XmlNode childnode in docNode.ChildNodes)
                    {
                        if (childnode.Name.ToLower() == "data" && !string.IsNullOrEmpty(childnode.InnerText))
                        {
                            strLicenceData = childnode.InnerText;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(strLicenceData))
                    {
                        using (sw = new StreamWriter(sdg.FileName, false))
                        {
                            sw.Write(strLicenceData);
                        }

                        ShowBubbleMessage("Licence file named " + sdg.FileName + " has been successfully saved.", "Licence File");
                    }
                    else
                    {
                        throw new Program.WebResponseException("No licence data was returned from the SilentPrint service");
                    }
                }
                else
                {
                    Tracer.Trace("Customer cancelled the save licence file dialogue");
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("SaveLicenceFile", e.Message, false);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Adds or removes the "SilentPrint3 Client.lnk" shortcut in the all-users Startup folder.
        /// Convert.ToBoolean accepts "true" or "false" in any casing and throws FormatException for
        /// other text; that error, and any access error when writing to that folder, is reported
        /// through ShowError.
        /// </summary>
        private void UpdateStartUpSetting(string sRunOnStartUp)
        {
            try
            {
                Tracer.Trace("sRunOnStartUp = " + sRunOnStartUp);

                //Convert the sRunOnStartUp string to a bool value
                bool bRunOnStartUp = Convert.ToBoolean(sRunOnStartUp);
                FileInfo fiShortcut = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup), "SilentPrint3 Client.lnk"));

                if (bRunOnStartUp) //Create Shortcut
                {
                    if (!fiShortcut.Exists)
                    {
                        //If it doesn't exist run the following code
                        //Need to add at least a reference to IWshShortcut to the project
                        //"IWshRuntimeLibrary" will be available
                        //http://msdn.microsoft.com/en-gb/library/aa394402%28VS.85%29.aspx
                        var wsh = new WshShell();
                        // The shortcut is created through the WshShell COM object and points at
                        // SilentPrintSystemTray.exe with the setup.ico icon from the application's
                        // startup folder; an existing shortcut is not replaced.
                        IWshShortcut shortcut = (IWshShortcut)wsh.CreateShortcut(fiShortcut.FullName);
                        shortcut.Description = "SilentPrint3 Client";
                        shortcut.IconLocation = Path.Combine(Application.StartupPath , "setup.ico");
                        shortcut.TargetPath = Path.Combine(Application.StartupPath,"SilentPrintSystemTray.exe");
                        shortcut.Save();
                    }
                    else
                    {
                        Tracer.Trace("Shortcut already exists and has not been recreated");
                    }
                }
                else //Remove Shortcut
                {
                    if (fiShortcut.Exists)
                    {
                        fiShortcut.Delete();
                    }
                    else
                    {
                        Tracer.Trace("Shortcut did not exist and has not been removed");
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("UpdateStartUpSetting", e.Message, false);
            }
        }

        /// <summary>
        /// Opens a web page only when the text parses as an absolute http or https address and
        /// Program.Configuration.bOnline is true; both refusals are always shown, because they pass
        /// true for bAlwaysDisplay.
        /// </summary>
        private void OpenExternalWebsite(string Url)
        {
            try
            {
                Tracer.Trace("Url = " + Url);

                Uri uriPage;
                if (!Uri.TryCreate(Url, UriKind.Absolute, out uriPage) || (uriPage.Scheme != Uri.UriSchemeHttp && uriPage.Scheme != Uri.UriSchemeHttps))
                {
                    Tracer.Error("Invalid web page address received - " + Url);
                    ShowError("OpenExternalWebsite", "Unable to open " + Url + " as it is not a valid web page address", true);
                }
                else if (Program.Configuration.bOnline)
                {
                    Program.OpenWebPage(uriPage.AbsoluteUri);
                }
                else
                {
                    Tracer.Trace("No internet connection available");
                    ShowError("OpenExternalWebsite", "Unable to open " + Url + " without an internet connection", true);
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("OpenExternalWebsite", e.Message, false);
            }
        }

        private void ShowLogFile(string request)
        {
            Tracer.Trace("Log file to show / save =" + request);
            
            string[] strFileDataArray = request.Split(',');

            try
            {   
                SaveFileDialog saveOtherLogs = new SaveFileDialog();
                saveOtherLogs.Filter = "Text files (*.txt)|*.txt|" + strSupportedFileTypes;
                saveOtherLogs.DefaultExt = "txt";
                saveOtherLogs.Title = "Save log file as";
                // The requested log name is offered as the save name; without one, a name from the
                // current tick count such as "Log_638000000000000000.txt" is used.
                if (strFileDataArray.Length > 1 && !string.IsNullOrEmpty(strFileDataArray[1]))
                {
                    saveOtherLogs.FileName = strFileDataArray[1];
                }
                else
                {
                    saveOtherLogs.FileName = "Log_" + (DateTime.Now.Ticks).ToString() + ".txt";
                }

                if (saveOtherLogs.ShowDialog() == DialogResult.OK)
                {

                    bool bFoundServiceLogFile = false;
                    bool bMainLogRequired = false;
                    string strPath = "";

                    //The new configuration may require that two types of file are generated. Firstly, the SilentPrint3 system tray for which all related logs will be in Logs
                    //Secondly, the log file for the SilentPrint service.
                    if (request == "viewlog,interface_log.txt" || request == "viewlog,system_tray_log.txt")
                    {
                        bMainLogRequired = true;
                    }

                    //If it is a log file related to SilentPrint system tray operation attempt to locate the 'LogWithService' property, and in the event of it being found, this is true
                    //Must be bMainLogRequired true because all SilentPrint service logs will be located in _Logs/Default_Log.txt - the service log file won't be requested during intial system tray service, that has already finished
                    //Even if a logging property is defined the service won't be able to hbe check for this during the start up(see Program.cs Main method), only during timered calls
                    //When the log file is requested then the config file will be up to date. 
                    if (bMainLogRequired)
                    {
                        try
                        {
                            // Convert.ToBoolean returns false for a missing setting and throws for
                            // text other than true or false; the catch turns that into false, so
                            // the file from the Logs folder is used.
                            bFoundServiceLogFile = Convert.ToBoolean(Program.SPConfig["LogWithService"]);
                            strPath = Program.SPConfig["ServiceLogPath"];
                            if (string.IsNullOrEmpty(strPath))
                            {
                                bFoundServiceLogFile = false;
                            }
                        }
                        catch (Exception e)
                        {
                            bFoundServiceLogFile = false;
                            Tracer.Error(e);
                        }
                    }

 
                    Tracer.Trace("Log with service log file = " + bFoundServiceLogFile);

                    if (!bFoundServiceLogFile)
                    {
                        // Without a second field the request cannot name a file, so it is reported
                        // as invalid instead of copying anything.
                        if (strFileDataArray.Length > 1 && !string.IsNullOrEmpty(strFileDataArray[1]))
                        {
                            FileInfo file = new FileInfo(Program.Configuration.LogFilesPath + @"//" + strFileDataArray[1]);
                            if (file.Exists == true)
                            {
                                file.CopyTo(saveOtherLogs.FileName, true);
                                Tracer.Trace("Saved " + file.FullName + " to " + saveOtherLogs.FileName);
                            }
                            else
                            {
                                 Tracer.Trace("No system log file could be found at " + file.FullName);
                                ShowError("ShowLogFile", "No system log file could be found at " + file.FullName, false);
                            }
                        }
                        else
                        {
                            Tracer.Error("Invalid parameters received when attempting to create and save a log file - " + request);
                            ShowError("ShowLogFile", "Invalid parameters received when attempting to open a log file", false); 
                        }

                    }
                    else
                    {
                        FileInfo file = new FileInfo(strPath);
                        if (file.Exists == true)
                        {
                            file.CopyTo(saveOtherLogs.FileName, true);
                            Tracer.Trace("Saved " + file.FullName + " to " + saveOtherLogs.FileName);
                        }
                        else
                        {
                            Tracer.Trace("No system log file could be found at " + file.FullName);
                            ShowError("ShowLogFile", "No system log file could be found at " + file.FullName, false);
                        }
                    }
                }
                else
                {
                    Tracer.Trace("User cancelled the save log dialogue");
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("ShowLogFile", e.Message, false);
            }
        }
        
        /// <summary>
        /// Closes the browser form when Program.dtLastUsed is more than two hours old and the form
        /// is open; it runs after every dialogue request that reaches the read step, and restarts
        /// status polling after closing the form.
        /// </summary>
        private void BrowserInactivity()
        {
            if (Program.dtLastUsed < DateTime.Now.AddHours(-2))
            { 
                    fmBrowser frm = (fmBrowser)Application.OpenForms["fmBrowser"];
                    if (frm != null)
                    {
                        Tracer.Trace("Closing the browser due to inactivity");
                        frm.Close();

                        //Restarts the background worker to poll for the service status
                        Program.StartPollingServiceStatus();
                    }  
            }
        }


        private void ClearDialogueFile()
        {
            try
            {
                bool bFileEmptied = false;
                int j = 0;
                while (!bFileEmptied && j < 5)
                {
                    try
                    {
                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter("" , false))
                        {
                            sw.Write("");
                            bFileEmptied = true;
                            Tracer.Trace("Emptied the dialogue.txt files");
                        }
                    }
                    catch (Exception eInner)
                    {
                        j++;
                        if (j > 4)
                        {
                            throw new Exception(eInner.Message, eInner.InnerException);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                alert.ClassErrorAlert(e.Message, "SilentPrint Error");
            }
        }


        /// <summary>
        /// Polls the service status every tick unless a stopTimer file exists in the Results
        /// folder. A changed reply sets icon, menu state, balloon and nServiceCode from its Status;
        /// an unchanged reply triggers a licence check instead. A Started status re-applies the
        /// green icon at the end, even if a balloon error in between turned it orange.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {

            //If the file stopTimer exists in _Results, the timer won't process the call (see Program.cs to view where it was created)
            //The file in Program.cs will make the timer wait for 30seconds
            FileInfo fiStopTimer = new FileInfo(Program.Configuration.ResultsFilePath + @"\stopTimer");
            // While the stopTimer file exists the tick returns before any service call, so nothing
            // is logged as a failure and the icon stays as it is.
            if (fiStopTimer.Exists)
            {
                Tracer.Trace("System Tray did not make the following call as stopTimer was in place - http_func_status");
                return;
            }

            try
            {
                XmlDocument xdoc = new XmlDocument();
                string strStatus = GetWebResponse("http_func_status");
                xdoc.LoadXml(strStatus);
              
                XmlNode status = xdoc.DocumentElement["Status"];              

                // The whole reply text is compared, so for example a reply with the same Status
                // but a different message element still counts as a change.
                if (strStatus != strLastServiceStatus)
                {
                    if (status != null && status.InnerText == "Started")
                    {
                        Program.ni.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Green;

                        SetDropDownStatus(false, true);

                        // The start balloon appears once per transition: going from 2 or 3 to 1
                        // shows it, and further Started replies leave nServiceCode at 1 without a
                        // balloon.
                        if (nServiceCode != 1)
                        {
                            ShowBubbleMessage("The SilentPrint Service has started processing tasks", "Status Update");
                            nServiceCode = 1;
                            Tracer.Trace("nServiceCode updated to 1 - started");
                        }

                    }
                    else if (status != null && status.InnerText == "Stopped")
                    {
                        Program.ni.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Red;

                        SetDropDownStatus(true, false);

                        if (nServiceCode != 2)
                        {
                            ShowBubbleMessage("The SilentPrint Service has stopped processing tasks", "Status Update");
                            nServiceCode = 2;
                            Tracer.Trace("nServiceCode updated to 2 - stopped");
                        }
                    }
                    else
                    {
                        // Any Status other than Started or Stopped, or none at all, turns the icon
                        // orange and shows the Status text, or a fixed "no status" text, unless it
                        // is already the last message shown.
                        Program.ni.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Orange; 

                        SetDropDownStatus(true, true);
       
                        if (status != null)
                        {
                            if (Program.strLastMessageShown != status.InnerText)
                            {
                                ShowBubbleMessage(status.InnerText, "Status Update");
                            }
                        }
                        else
                        {
                            if (Program.strLastMessageShown != "No status received from the SilentPrint service")
                            {
                                ShowBubbleMessage("No status received from the SilentPrint service", "Status Update");
                                Program.strLastMessageShown = "No status received from the SilentPrint service";
                            }
                        }

                        nServiceCode = 3;
                        Tracer.Trace("nServiceCode updated to 3 - warning");
                    }

                    // Stored only inside the change branch, so the licence check below runs on
                    // ticks where the reply text is the same as last time.
                    strLastServiceStatus = strStatus;
                }
                else //No change in the service statuses, but check for a licence change
                {
                    Program.SPLicence.GetLicenceStatus();
                    // The description is compared case-insensitively with the last announced one;
                    // a new description is built with its licence message and error message
                    // appended, each after a blank line when present.
                    if (Program.SPLicence.sLicenceStatusDescription.ToLower() != strLastLicenceStatus.ToLower())
                    {
                        //Use the following information         
                        string strLicenceStatusRecord = Program.SPLicence.sLicenceStatusDescription;
                        if (!string.IsNullOrEmpty(Program.SPLicence.sLicenceMessage))
                        {
                            strLicenceStatusRecord += "\n\n" + Program.SPLicence.sLicenceMessage;
                        }
                        if (!string.IsNullOrEmpty(Program.SPLicence.sErrorMessage))
                        {
                            strLicenceStatusRecord += "\n\n" + Program.SPLicence.sErrorMessage;
                        }

                        // For status IDs 2, 3 and 8 no balloon is raised; the text is only stored
                        // so a left click on the icon shows it.
                        if (Program.SPLicence.nLicenceStatusID != 8 && Program.SPLicence.nLicenceStatusID != 3 && Program.SPLicence.nLicenceStatusID != 2)
                        {
                            ShowBubbleMessage("Current licence status is " + strLicenceStatusRecord, "Licence");
                        }
                        else
                        {
                            Program.strLastMessageShown = "Current licence status is " + strLicenceStatusRecord;
                        }

                        strLastLicenceStatus = Program.SPLicence.sLicenceStatusDescription;
                    }
                    else if (Program.SPLicence.ExpiryDate < DateTime.Now.AddMonths(1) && Program.SPLicence.ExpiryDate > DateTime.Now)
                    {
                        //Alert the customer that they need to have an internet connected machine to update their licence
                        ShowBubbleMessage("Your licence is close to expiry. Please ensure that your computer has internet connection to allow any automatic licence updates.", "Licence Expiry");
                    }
                }

                // ShowError turns the icon orange, so this repeats the green icon on every Started
                // tick, not only when the status changed.
                if (status != null && status.InnerText == "Started")
                {
                    Program.ni.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Green;

                    SetDropDownStatus(false, true);
                    if (nServiceCode != 1)
                    {
                        nServiceCode = 1;
                        Tracer.Trace("nServiceCode updated to 1 - started");
                    }
                }
            }
            catch (Program.ServerBusyException se)
            {
                Tracer.Error(se);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex); 
                if (!Program.bIconLoaded) 
                {
                    alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
                }
                else
                {
                    ShowError("tmr_Tick", ex.Message, false);
                }
            }
        }

        private void SetDropDownStatus(bool bAllowStart, bool bAllowStop)
        {
        }

        private bool GetSilentPrintInformation()
        {
            bool bReturn = true;
            try
            {
                string strReturn = GetWebResponse("http_func_about");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strReturn);
                
                foreach (XmlNode childnode in doc.DocumentElement.ChildNodes)
                {
                    switch (childnode.Name)
                    {
                        case "Name":
                            Program.ProductInformation.strProductName = childnode.InnerText;
                            break;
                        case "Version":
                            Program.ProductInformation.strVersion = childnode.InnerText;
                            break;
                        case "Copyright":
                            Program.ProductInformation.strCopyright = childnode.InnerText;
                            break;
                        case "Framework":
                            Program.ProductInformation.strFramework = childnode.InnerText;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                bReturn = false;
                Tracer.Error(e);

                string strError = e.Message;
                if (strError == "Unable to connect to the remote server")
                {
                    strError = "Unable to locate an active version of the SilentPrint Service at " + Program.Configuration.SPServiceIP + ".\n\nPlease check the service configuration, re-start the service and try again";
                }
                
                alert.ClassErrorAlert(strError, "SilentPrint Error");
            }

            return bReturn;
        }


        
        //Function for making requests from the client system tray to the service
        //BrowserRequestHandling.cs has a function with the same name that makes different types of calls
        public string GetWebResponse(string strFunction)
        {
            
            // Calls the service function named by strFunction by appending it to SPServiceIP, so
            // that address must end where a function name can follow. It returns the reply as
            // UTF-8 text and throws a WebResponseException for an empty reply, an error or message
            // element, or a failed call, or a ServerBusyException when the service stays busy.
            WebClient    client  = new WebClient();
            Byte[]       requestResult;

            string strURL = "";
            string strXMLResult = "";

            try
            {
                strURL = Program.Configuration.SPServiceIP + strFunction;

                //Stop the polling service status - to prevent cross thread calls
                Program.StopPollingServiceStatus();
                
                if (Program.Configuration.bLogWithinServiceLog)
                {
                    Tracer.Trace("Making service call from system tray - " + strFunction);
                }
                // The reply bytes are decoded as UTF-8 regardless of any encoding the server
                // reports.
                requestResult = client.DownloadData(strURL);
                
                UTF8Encoding enc = new UTF8Encoding();
                strXMLResult = enc.GetString(requestResult);

                //If the error indicates that the server is busy make the call again, for the next 5seconds, if it remains busy stop trying
                bool bBusy = CheckForServerBusyResponse(ref strXMLResult, ref client, strURL, null);
                if (bBusy)
                {
                    throw new Program.ServerBusyException("The SilentPrint service is currently too busy to process the request. Please try again.");
                }

                if (string.IsNullOrEmpty(strXMLResult))
                {
                    throw new Program.WebResponseException("No response has been received from the SilentPrint service");
                }

                //Check for an error
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(strXMLResult);

                try
                {
                    // The first error or message child causes a throw with its text, except for
                    // children that mention the incompatible-licence text, which are passed over.
                    // Any other exception inside this loop is swallowed by the empty catch below.
                    foreach (XmlNode childnode in xdoc.DocumentElement.ChildNodes)
                    {
                        if (childnode.InnerText.IndexOf("is not compatible with the licence on this machine") > -1)
                        {
                            //Do not show this error any time during the polling call
                        }
                        else
                        {
                            if (childnode.Name.ToLower() == "error")
                            {
                                throw new Program.WebResponseException(xdoc.DocumentElement["error"].InnerText);
                            }
                            else if (childnode.Name.ToLower() == "message")
                            {
                                throw new Program.WebResponseException(xdoc.DocumentElement["message"].InnerText);
                            }
                        }
                    }
                }
                catch (Program.WebResponseException we)
                {
                    Tracer.Error(we);
                    throw new Program.WebResponseException(we.Message, we.InnerException);
                }
                catch { }

                // A successful call puts the status timer back to 2 seconds after any earlier
                // slow-down.
                if (tmr != null)
                {
                    tmr.Interval = 2000;
                }
            }
            catch(Program.ServerBusyException be)
            {
                Tracer.Error(be);
                throw new Program.ServerBusyException(be.Message);
            }
            catch (Exception e)
            {
                //In most cases if the web response cannot be received from the service the timer frequency for polling
                //the service status is increased to 30s.
                //However, if the timer has been changed to be faster (say 3s when hosting multiple services)
                //then the error log will be flooded with this error, other errors will be missed
                if (tmr == null || tmr.Interval != 3000)
                {
                    Tracer.Error(e);
                }
                
                // Every failure handled here, including an error element in an otherwise valid
                // reply, marks the connection as failed: the next successful status reply then
                // counts as a change, and polling drops to every 30 seconds.
                strLastServiceStatus = "Connection Error";
                nServiceCode = 3;


                
                if (tmr != null)
                {
                    tmr.Interval = 30000;
                }

                //Restart the polling thread to retry to connecto the service
                Program.StartPollingServiceStatus();
                                                        
                throw new Program.WebResponseException(e.Message, e.InnerException);
            }
            finally
            {
                // The polling worker stopped at the start of the call is restarted here on every
                // path; after a failure it is also started once from the catch above.
                if (client != null)
                {
                    client.Dispose();
                }
                requestResult = null;

                //Restart the polling of the service status
                Program.StartPollingServiceStatus();
            }

            return strXMLResult;
        }

        /// <summary>
        /// Shows an error balloon for 5 seconds and turns the icon orange, unless the text is the
        /// same as the last message shown and bAlwaysDisplay is false; either way nothing else
        /// happens for a repeated text.
        /// </summary>
        public void ShowError(string strFunction, string message, bool bAlwaysDisplay)
        {
            //If the message has already been shown don't show it again
            if (message != Program.strLastMessageShown || bAlwaysDisplay)
            {
            Program.strLastMessageShown = message;
            Program.ni.BalloonTipIcon   = ToolTipIcon.Error;
            Program.ni.BalloonTipText   = message;
            Program.ni.BalloonTipTitle  = "Error";
            Program.ni.ShowBalloonTip(5000);
            Program.ni.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Orange;  
            }
        }

        //In this case display info rather than error when the bubble is shown
        public void ShowBubbleMessage(string message, string strTitle)
        {
            // Messages registered as not to be displayed are matched in lowercase, so "Start
            // command received" is logged and not shown; other messages are shown as info balloons
            // only when they differ from the last one shown.
            if (!dicMessageNotToBeDisplayed.ContainsKey(message.ToLower()))
            {
                if (message != Program.strLastMessageShown)
                {
                    Program.strLastMessageShown = message;
                    Program.ni.BalloonTipIcon = ToolTipIcon.Info;
                    Program.ni.BalloonTipText = message;
                    Program.ni.BalloonTipTitle = strTitle;
                    Program.ni.ShowBalloonTip(5000); 
                }
            }
            else
            {
                Tracer.Trace("Message not shown = " + message);
            }

        }


        /// <summary>
        /// Builds one batch-upload document for a single file, writes it to "batch job
        /// template.xml" in the Templates folder, replacing the previous content, reads it back and
        /// returns the text. The batch and file names are escaped for XML, the task name is
        /// inserted as given, and the file content is embedded as Base64 of its raw bytes.
        /// </summary>
        string WriteToBatchJobXMLTemplate(string strTaskName, string strBatchName, string strFileName, int nFileNumber, int nBatchTotal)
        {
            Tracer.Trace("Task name=" + strTaskName + ", Batch name=" + strBatchName + ", File name=" + strFileName);
            
            StreamWriter sw = null;
            StreamReader sr = null;
            System.Text.StringBuilder xdoc = new System.Text.StringBuilder();

            try
            {              
                //Strip the path from the filename
                int nFileNameStart = strFileName.LastIndexOf(Path.DirectorySeparatorChar);
                // Keeps the text after the last directory separator: "C:\in\a.pdf" gives "a.pdf",
                // and a name with no separator has LastIndexOf -1, so the whole string is kept.
                string strJustTheFileName = strFileName.Substring(nFileNameStart + 1, strFileName.Length - (nFileNameStart + 1));

                //If the batchname or file name have > or < symbols the XML template file will not be valid, replace those symbols with their escape character for use within XML
                strBatchName      = SecurityElement.Escape(strBatchName);
                strJustTheFileName = SecurityElement.Escape(strJustTheFileName);

                sw = new StreamWriter(Program.Configuration.TemplatesPath + "batch job template.xml", false);
                sw.Write("<callMeWhatever><task name=" + '"' + strTaskName + '"' + ">");
                sw.Write("<batch name=" + '"' + strBatchName + '"' + " number=" + '"' + nFileNumber.ToString() + '"' +  " total=" + '"' + nBatchTotal.ToString() + '"' +  ">");
                sw.Write("<file name=" + '"' + strJustTheFileName + '"' + ">");
                sw.Write("<data>");
                // The whole input file is read into memory and embedded, so the document grows to
                // about four thirds of the file's size.
                sw.Write(encodeFileToBase64(strFileName));
                sw.Write("</data></file></batch></task></callMeWhatever>");
               
                sw.Close();

                sr = new StreamReader(Program.Configuration.TemplatesPath + "batch job template.xml");
                xdoc.Append(sr.ReadToEnd());
                sr.Close();
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
                if (sr != null)
                {
                    sr.Dispose();
                }
            }

            Tracer.Trace("Successfully updated the batch job template with the job information");
            return xdoc.ToString();
        }


        private void ProcessBatchJob(object sender, DoWorkEventArgs e) 
        {
            string request = e.Argument.ToString();
            Tracer.Trace("Request=" + request);

            string strBatchName = "";
            string strTaskName = "";
            string strDeleteFilesAfterSubmit = "";
            string strDeleteFileNamesList = "";
          
            try
            {

                string[] strResult = request.Split(',');
                // At least five fields are needed. With exactly five the file list is empty, Split
                // yields one empty name, and building its document fails, which the outer catch
                // reports.
                if (strResult.Length > 4)
                {
                    strBatchName               = strResult[1];
                    strTaskName                = strResult[2];
                    strDeleteFilesAfterSubmit  = strResult[3];
                    strDeleteFileNamesList     = strResult[4];

                    //This is required to handle files that could be in a different format to template.pdf. 
                    //During the process of a batch job a manual flow task could be initiated for more information on the various types of sInputFilePath please see flow documentation
                    //the 5th item in the sInputFilePath will be a list of files separated by commas so the remaining items need to be placed into the deletefilelist
                    string strFileNames = "";
                    // Fields from the sixth onward are rejoined and split again, so
                    // "BatchProcess,B,T,true,false,a.pdf,b.pdf" gives the list a.pdf, b.pdf and a
                    // total of 2; a comma inside a file name splits that name in two.
                    for (int i = 5; i < strResult.Length; i++)
                    {
                        if (i < strResult.Length - 1)
                        {
                            strFileNames += strResult[i] + ",";
                        }
                        else
                        {
                            strFileNames += strResult[i];
                        }
                    }

                    string[] strFileList = strFileNames.Split(',');
                    int nBatchTotal = strFileList.Length;

                    Tracer.Trace(nBatchTotal.ToString() + " files identified within the batch job named " + strBatchName);
                    bool bSubmitBatchJobXMLResult = false;
                    for (int i = 0; i < strFileList.Length; i++)
                    {
                        bSubmitBatchJobXMLResult = false;
                        string strFileXML              = WriteToBatchJobXMLTemplate(strTaskName, strBatchName, strFileList[i], i + 1, nBatchTotal);
                        
                        //Send file to service
                        bSubmitBatchJobXMLResult    = SubmitBatchJobXML(strFileXML);
                        // A reply without "files Added" gives false: that file is not deleted and
                        // the loop goes on to the next file, while an exception from the
                        // submission ends the whole batch.
                        if (bSubmitBatchJobXMLResult)
                        {
                            Tracer.Trace("Successfully submitted " + strFileList[i] + " as part of the batch job named " + strBatchName);
                                                                                    
                            //delete input files from newly submitted job if they existed
                            if (strFileList.Length > 0)
                            {                                    
                                // Only the exact lowercase text "true" enables deletion of the
                                // submitted input file; a failed delete ends the batch with a
                                // DeleteFileException.
                                if (strDeleteFilesAfterSubmit == "true")
                                {
                                
                                    FileInfo fiFileToDelete = new FileInfo(strFileList[i]);
                                    if (fiFileToDelete.Exists)
                                    {
                                        try
                                        {
                                            fiFileToDelete.Delete();
                                        }
                                        catch (Exception eInner)
                                        {
                                            Tracer.Error(eInner);
                                            throw new Program.DeleteFileException("An error occurred when deleting " + fiFileToDelete.FullName + ":\n\n" + eInner.Message);
                                        }
                                    }
                                }

                                // The list file <batch>.txt in the Job_Files folder is deleted
                                // after the first accepted file; later iterations find it missing
                                // and skip the delete.
                                if (strDeleteFileNamesList == "true")
                                {
                                    string strUploadedFilesListFolder = Program.Configuration.JobFilesPath + strBatchName + ".txt";
                                    
                                    FileInfo fiBatchFile = new FileInfo(strUploadedFilesListFolder);
                                    if (fiBatchFile.Exists)
                                    {
                                        try
                                        {
                                            fiBatchFile.Delete();
                                        }
                                        catch (Exception eInner)
                                        {
                                            Tracer.Error(eInner);
                                            throw new Program.DeleteFileException("An error occurred when deleting " + fiBatchFile.FullName + ":\n\n" + eInner.Message);
                                        }
                                    }
                                 }
                            }
                        }
                    }
                }
                else
                {
                    // Fewer than five fields cannot name a batch, task and flags, so nothing is
                    // sent and the user is told the job failed.
                    Tracer.Error("An error occurred when processing the recently submitted batch job.\n\nInvalid job information was received by the process.\n\nThis batch job failed to process.");
                    ShowError("ProcessBatchJob", "An error occurred when processing the recently submitted batch job.\n\nInvalid job information was received by the process.\n\nThis batch job failed to process.", false);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                ShowError("ProcessBatchJob", "An error occurred when processing the submitted batch job" + (strBatchName.Length > 0 ? " named " + strBatchName : "") + ":\n\n" + ex.Message, false);
            }
        }


        //When a busy service command is received after the SilentPrint 8 performance update, resubmit the call 5 times with a 500millisecond difference to retrieve the final response
        //See also GetWebResponse in WebBrowserControl project (BrowserRequestHandling.cs)
        private bool CheckForServerBusyResponse(ref string xmlContent, ref System.Net.WebClient client, string strURL, string strDataToPost)
        {
            // Returns true only when the service is still busy after the retries. A root element
            // named "busy" starts up to four further requests, nRetries running from 1 to 4, with
            // a 500 ms pause after each busy reply; the first non-busy reply ends the loop and is
            // left in xmlContent. Any exception, such as a reply that is not XML, returns false.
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

                        // A non-empty strDataToPost repeats the request as a POST of that data;
                        // otherwise it is repeated as a GET, matching the original call.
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
                            // The busy reply's Return element, when present, is only logged; the
                            // caller then raises ServerBusyException with its own fixed text.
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
                bReturn = false;
            }

            return bReturn;
        }

        //Submit the XML to the service.
        private bool SubmitBatchJobXML(string xmlContent)
        {
            // Posts one batch document to the service's manual-batch function. The address is read
            // from SPConfig here rather than from Program.Configuration. Returns true when a Task
            // child reads exactly "files Added"; a message child before it raises an exception
            // with the service's text, and an empty reply raises one as well.
            bool bReturn = false;
            WebClient client = new WebClient();
            try
            {
                string strReturn =  "";
                string strSPServiceIPAddress = Program.SPConfig["SPServiceIP"];

                if (Program.Configuration.bLogWithinServiceLog)
                {
                    Tracer.Trace("Making service call from system tray - http_func_in_manual_batch");
                }
                strReturn    = client.UploadString(strSPServiceIPAddress + "http_func_in_manual_batch", xmlContent);

                client.Dispose();

                Tracer.Trace("Response= " + strReturn);

                if (strReturn.Length > 0)
                {
                    XmlDocument xmlResponse = new XmlDocument();
                    xmlResponse.LoadXml(strReturn);

                    // Children are checked in order, so whichever of a matching Task or a message
                    // element comes first decides the result; a reply with neither returns false.
                    foreach (XmlNode childnode in xmlResponse.DocumentElement.ChildNodes)
                    {
                        if (childnode.Name == "Task" && childnode.InnerText == "files Added")
                        {
                            bReturn = true;
                            break;
                        }
                        else if (childnode.Name == "message")
                        {
                            throw new Exception(childnode.InnerText);
                        }
                    }
                }
                else
                {
                    throw new Exception("No response was received from the SilentPrint service");
                }

            }
            catch (Exception e)
            {
                bReturn = false;
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException); 
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

            Tracer.Trace("Response=" + bReturn);
            return bReturn;
        }

        //Conversion methods
        //The following are static functions - this means they don't need an instance of this class to be instantiated
        public static string encodeToBase64(string sPlain)
        {
            // Uses UTF-16 little-endian bytes, two per character for common text, so "A" becomes
            // the bytes 41 00 and the result "QQA=".
            byte[] b = System.Text.Encoding.Unicode.GetBytes(sPlain);
            return System.Convert.ToBase64String(b, 0, b.Length);
        }

        public static string encodeFileToBase64(string sPath)
        {
            // Encodes the file's raw bytes, not its text, through the FileInfo overload below.
            return encodeToBase64(new System.IO.FileInfo(sPath));
        }

        // Encode a File into base64.
        public static string encodeToBase64(FileInfo fi)
        {
            //Open a filestream on the file
            System.IO.FileStream fs = null;
            byte[] fileread;

            try
            { //Open the file
                // The file is opened read-only and read into a buffer sized to its length; on an
                // open or read failure the stream is closed and the original exception is rethrown
                // unchanged.
                fs = new System.IO.FileStream(fi.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                //Create a new binary stream to read in the file
                fileread = new byte[fs.Length];
                //Read it all
                fs.Read(fileread, 0, (int)fs.Length);
                fs.Close();
            }
            catch
            {
                if (fs != null)
                {
                    fs.Close();
                }

                throw;
            }
            try
            {
                return System.Convert.ToBase64String(fileread, 0, fileread.Length);
            }
            catch
            {
                throw;
            }
        }

        // Decode a file from base64 and store in file system.
        public static void decodeFromBase64ToFile(string sPath, string sB64)
        {
            byte[] b;
            try
            {
                // FromBase64String throws FormatException for text that is not valid Base64,
                // before any file is created.
                b = System.Convert.FromBase64String(sB64);
            }
            catch
            {
                throw;
            }

            try
            {
                // FileMode.Create replaces an existing file at sPath with the decoded bytes.
                System.IO.FileStream fs = new System.IO.FileStream(sPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                fs.Write(b, 0, b.Length);
                fs.Close();
            }
            catch
            {
                throw;
            }
        }

        // A folder selection all that allows session to be maintained
        private void OpenDialogue()
        {
            //Need to use sessions because if an open browser dialogue is open when this event occurs two dialogues may open on top of one another - 13/09/12
            //Three variables should be set up - computername, fileid, session
            //Session stores a different session for every single dialogue open event and is used
            //Create a form that will be hidden when the dialogue opens in future the hidden form which will remain after the dialogue has closed
            //Any future file dialogue opens will check for results using the sessions.
            //This opens the door for a manual print or manual upload to be achieved
            Form frmTop = new Form();
            // A hidden TopMost form is used as the owner of the dialogue so the folder picker
            // opens above other windows, including the browser that sent the request; it is
            // disposed in the finally block.
            frmTop.Visible = false;
            frmTop.TopMost = true;

            bool bEmptyResultsFile = false;
            int j = 0;
            try
            {
                FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
                folderBrowserDialog1.Description = "Select Folder";
                if (strLastFolderBrowsed.Length > 0)
                {
                    folderBrowserDialog1.SelectedPath = strLastFolderBrowsed;
                }
                folderBrowserDialog1.ShowNewFolderButton = true;

                // The answer always goes to Results_<id>.txt for the current request, whether the
                // user picks a folder or cancels.
                string strResultFile = Program.Configuration.ResultsFilePath + @"Results_" + strResultsFileID + ".txt";

                if (folderBrowserDialog1.ShowDialog(frmTop) == DialogResult.OK)
                {
                    string Directory = folderBrowserDialog1.SelectedPath.ToString();

                    strLastFolderBrowsed = Directory;
                    Tracer.Trace("Folder selected=" + Directory);

                    // Up to five attempts with no pause; the fifth failure is rethrown, and the
                    // catch below shows it as a balloon, so the website gets no answer for that
                    // request.
                    while (!bEmptyResultsFile && j < 5)
                    {
                                        
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                // The answer line is "<tag>,<folder>"; a folder on a mapped drive
                                // is written in its network form, so "Z:\Scans" with Z: mapped to
                                // \\host\share becomes "\\host\share\Scans".
                                sw.WriteLine(strInputOutput + "," + GetUNCPath(Directory));
                                bEmptyResultsFile = true;
                                Tracer.Trace("Written to results file at " + strResultFile + " = " + strInputOutput + "," + Directory);
                            }
                        }
                        catch (Exception eInner)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(eInner.Message, eInner.InnerException);
                            } 
                        }

                    }

                }
                else //Customer cancelled file dialogue so empty files
                {
                    while (!bEmptyResultsFile && j < 5)
                    {
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                // The word "empty" tells the website that the user cancelled
                                // instead of choosing a folder.
                                sw.WriteLine("empty");
                                bEmptyResultsFile = true;
                                Tracer.Trace("Emptied the results files at " + strResultFile);
                            }
                        }
                        catch (Exception eInner)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(eInner.Message, eInner.InnerException);
                            } 
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("OpenDialogue", e.Message, false);
            }
            finally
            {
                frmTop.Dispose();
            }
        }

        private void SelectBatchFiles()
        {
            // Same hidden owner form as in OpenDialogue, here with the red icon so the dialogue's
            // owner shows the application icon; it is disposed in the finally block.
            Form frmTop = new Form();
            frmTop.Visible = false;
            frmTop.TopMost = true;

            frmTop.Icon = SilentPrintSystemTray.Properties.Resources.SilentPrint3_Icon___Red;

            try
            {
                OpenFileDialog openFl = new OpenFileDialog();
                openFl.Title = "Select files";
                if (strLastFolderBrowsed.Length > 0)
                {
                    openFl.InitialDirectory = strLastFolderBrowsed;
                }
                // "All files" is the first entry and so the default filter, followed by the
                // service's supported types built at startup.
                openFl.Filter = "All files (*.*)|*.*|" + strSupportedFileTypes;
                openFl.DefaultExt = "pdf";
                openFl.RestoreDirectory = true;
                openFl.Multiselect = true;

                string strResultFile = Program.Configuration.ResultsFilePath + @"Results_" + strResultsFileID + ".txt";

                bool bEmptyResultsFile = false;
                int j = 0;

                if (openFl.ShowDialog(frmTop) == DialogResult.OK)
                {
                    string[] strFileNames = openFl.FileNames;
                    string strFilesSelected = "";
                    bool bDirectory = false;
                    foreach (string fileName in strFileNames)
                    {
                        //Find the directory from the first file in the list
                        if (!bDirectory)
                        {
                            try
                            {
                                // The starting folder for the next dialogue is taken from the
                                // first selected file; a name without a backslash makes Substring
                                // throw, which is ignored, and the next file is tried.
                                strLastFolderBrowsed = fileName.Substring(0, fileName.LastIndexOf(@"\"));
                                bDirectory = true;
                            }
                            catch 
                            {
                            }
                        }

                        strFilesSelected += fileName + ",";
                    }
                    // Removes the trailing comma, so choosing a.pdf and b.pdf gives
                    // "C:\in\a.pdf,C:\in\b.pdf" and the answer line
                    // "<tag>,C:\in\a.pdf,C:\in\b.pdf".
                    if (strFilesSelected.Substring(strFilesSelected.Length - 1, 1) == ",")
                    {
                        strFilesSelected = strFilesSelected.Substring(0, strFilesSelected.Length - 1);
                    }

                    Tracer.Trace("Selected files=" + strFilesSelected);

                    while (!bEmptyResultsFile && j < 5)
                    {
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                sw.WriteLine(strInputOutput + "," + strFilesSelected);
                                bEmptyResultsFile = true;
                                Tracer.Trace("Written to results file at " + strResultFile + " = " + strInputOutput + "," + strFilesSelected);
                            }
                        }
                        catch (Exception eInner)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(eInner.Message, eInner.InnerException);
                            } 
                        }
                    }
                }
                else //Customer cancelled file dialogue so empty files
                {
                    while (!bEmptyResultsFile && j < 5)
                    {
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                sw.WriteLine("empty");
                                bEmptyResultsFile = true;
                                Tracer.Trace("Emptied the results files at " + strResultFile);
                            }
                        }
                        catch (Exception eInner)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(eInner.Message, eInner.InnerException);
                            } 
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("SelectBatchFiles", e.Message, false);
            }
            finally
            {
                frmTop.Dispose();
            }
        }

        /// <summary>
        /// Windows networking call that returns the remote name of a mapped drive, such as
        /// \\host\share for "Z:"; a result of 0 means success, and length holds the buffer size in
        /// characters.
        /// </summary>
        [DllImport("mpr.dll", EntryPoint = "WNetGetConnection", CharSet = CharSet.Unicode, SetLastError = true)]
        //Using this means that the span of the mapped drive across different sub networks is not important, overcoming the error "Multiple Connections to a server share"
        //WNetGetUniversalName is not available on XP, hence it could not be used.
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName,
                                                  [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
                                                  ref int length);

        /// <summary>
        /// Turns a path on a mapped drive into its network form and returns any other path
        /// unchanged. With Z: mapped to \\host\share, "Z:\Docs\In" gives "\\host\share\Docs\In"; a
        /// local drive, an unmapped letter or any exception leaves the input as it is.
        /// </summary>
        public string GetUNCPath(string originalPath)
        {
            Tracer.Trace("Original path=" + originalPath);

            string strReturn = originalPath;

            try
            {
                StringBuilder sbRemoteName = new StringBuilder(512);
                int bufferSize = sbRemoteName.Capacity;

                // Only paths longer than two characters that begin with a letter followed by a
                // colon are looked up; a network path or a bare "Z:" is returned as given.
                if (originalPath.Length > 2 && originalPath[1] == ':')
                {
                    char c = originalPath[0];
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    {

                        // Call WNetGetConnection.
                        int result = WNetGetConnection(originalPath.Substring(0, 2),
                            sbRemoteName,
                            ref bufferSize);

                        if (result == 0)
                        {
                            DirectoryInfo fInfo = new DirectoryInfo(originalPath);
                            // Removes the drive root from the full path, so "Z:\Docs\In" with root
                            // "Z:\" leaves "Docs\In", which is then joined to the remote name
                            // after trailing spaces are trimmed from it.
                            string strPathRoot = Path.GetFullPath(originalPath).Substring(Path.GetPathRoot(originalPath).Length);
                            return Path.Combine(sbRemoteName.ToString().TrimEnd(), strPathRoot);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                originalPath = strReturn;
            }

            return originalPath;
        }

        /// <summary>
        /// Handles "BatchOrder": files that do not exist are logged and reported once with a forced
        /// error balloon, and the ones found are sorted by the given code and written as
        /// "&lt;tag&gt;,&lt;path&gt;,&lt;path&gt;..." to the request's results file. If none exist
        /// the answer is "empty". Codes 1 to 8 pick name, modified time, size or extension, each
        /// ascending then descending.
        /// </summary>
        private void ReOrderBatchFiles(string strBatchFileList, int nOrderBy)
        {
            try
            {
                Tracer.Trace("File list= " + strBatchFileList + ", Order by category=" + nOrderBy);
                string strResultFile = Program.Configuration.ResultsFilePath + @"Results_" + strResultsFileID + ".txt";

                string strNewBatchFileList = "";
                string strFileNotFound = "";

                string[] strFiles = strBatchFileList.Split(',');

                // The array keeps the same positions as the input list; entries for empty or
                // missing names stay null and are dropped below before sorting.
                FileInfo[] files = new FileInfo[strFiles.Length];

                bool bFilesExist = false;
                bool bWrittenToResult = false;
                int j = 0;
                for (int i = 0; i < strFiles.Length; i++)
                {
                    if (strFiles[i].Length > 0)
                    {
                        FileInfo fiOne = new FileInfo(strFiles[i]);
                        if (fiOne.Exists)
                        {
                            files[i] = fiOne;
                            bFilesExist = true;
                        }
                        else
                        {
                            strFileNotFound += fiOne.Name + ",";
                            Tracer.Error(fiOne.FullName + " could not be located");
                        }
                    }
                }

                if (strFileNotFound.Length > 0)
                {
                    Tracer.Error(strFileNotFound + " could not be located when re-ordering a batch job");
                    ShowError("ReOrderBatchFiles", "Some files could not be found when attempting to re-order. Please view logs for further details."  , true);
                }

                if (bFilesExist)
                {
                    //Only the files that were found are re-ordered
                    files = files.Where(f => f != null).ToArray();

                    // The default ordering is by name ascending, so an order code outside 1 to 8
                    // still produces a list sorted by name.
                    var strFileNames = from f in files
                                       orderby f.Name
                                       select f;

                    switch (nOrderBy)
                    {
                        case 1:
                            strFileNames = from f in files
                                           orderby f.Name
                                           select f;
                            Tracer.Trace("Files have successfully been order by Name ascending");
                            break;
                        case 2:
                            strFileNames = from f in files
                                           orderby f.Name descending
                                           select f;
                            Tracer.Trace("Files have successfully been order by Name descending");
                            break;
                        case 3:
                            strFileNames = from f in files
                                           orderby f.LastWriteTime
                                           select f;
                            Tracer.Trace("Files have successfully been order by last modified ascending");
                            break;
                        case 4:
                            strFileNames = from f in files
                                           orderby f.LastWriteTime descending
                                           select f;
                            Tracer.Trace("Files have successfully been order by last modified descending");
                            break;
                        case 5:
                            strFileNames = from f in files
                                           orderby f.Length
                                           select f;
                            Tracer.Trace("Files have successfully been order by file size ascending");
                            break;
                        case 6:
                            strFileNames = from f in files
                                           orderby f.Length descending
                                           select f;
                            Tracer.Trace("Files have successfully been order by file size descending");
                            break;
                        case 7:
                            // Extensions are compared in lowercase so ".PDF" and ".pdf" sort
                            // together.
                            strFileNames = from f in files
                                           orderby f.Extension.ToLower()
                                           select f;
                            Tracer.Trace("Files have successfully been order by file extension ascending");
                            break;
                        case 8:
                            strFileNames = from f in files
                                           orderby f.Extension.ToLower() descending
                                           select f;
                            Tracer.Trace("Files have successfully been order by file extension descending");
                            break;
                    }

                    // The LINQ queries are evaluated here. FileInfo.ToString returns the path as
                    // it was given in the request, so the answer keeps the website's own paths in
                    // the new order.
                    foreach (var file in strFileNames)
                    {
                        strNewBatchFileList += file + ",";
                    }
                    if (strNewBatchFileList.Substring(strNewBatchFileList.Length - 1, 1) == ",")
                    {
                        strNewBatchFileList = strNewBatchFileList.Substring(0, strNewBatchFileList.Length - 1);
                    }

                    // Up to five attempts with no pause; the fifth failure is rethrown and
                    // reported by the outer catch, and in that case no answer is written.
                    while (!bWrittenToResult && j < 5)
                    {
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                sw.WriteLine(strInputOutput + "," + strNewBatchFileList);
                                bWrittenToResult = true;
                                Tracer.Trace("Written to results file at " + strResultFile + " = " + strInputOutput + "," + strNewBatchFileList);
                            }
                        }
                        catch (Exception e)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(e.Message, e.InnerException);
                            } 
                        }

                    }
                }
                else
                {
                    // With no existing files the answer is "empty", the same value the dialogues
                    // use for a cancelled selection.
                    Tracer.Error("No files found existing for re-ordering");
                    while (!bWrittenToResult && j < 5)
                    {
                        try
                        {
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(strResultFile, false))
                            {
                                sw.WriteLine("empty");
                                bWrittenToResult = true;
                                Tracer.Trace("Emptied the results files at " + strResultFile);
                            }
                        }
                        catch (Exception e)
                        {
                            j++;
                            if (j > 4)
                            {
                                throw new Exception(e.Message, e.InnerException);
                            } 
                        } 
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                ShowError("ReOrderBatchFiles", e.Message, false);
            }
        }
    }
}
