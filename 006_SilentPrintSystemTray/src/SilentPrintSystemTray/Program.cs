using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using SilentPrintTracer;
using UWS.Configuration;

namespace SilentPrintSystemTray
{
    static class Program
    {

        /// <summary>
        /// All exceptions related to missing licence details
        /// </summary>
        public class LicenceCredentialsException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public LicenceCredentialsException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// All exceptions related to the license
        /// </summary>
        public class LicenceException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public LicenceException(string message, Exception innerException) : base(message, innerException) { }
            public LicenceException(string message) : base(message) { }
        }

        /// <summary>
        /// All exceptions related to the busy state of the server
        /// </summary>
        public class ServerBusyException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public ServerBusyException(string message, Exception innerException) : base(message, innerException) { }
            public ServerBusyException(string message) : base(message) { }
        }

        /// <summary>
        /// All exceptions related to cretion of files
        /// </summary>
        public class CreateFileException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public CreateFileException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// All exceptions related to deletion of files
        /// </summary>
        public class DeleteFileException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public DeleteFileException(string message, Exception innerException) : base(message, innerException) { }
            public DeleteFileException(string message) : base(message) { }
        }

        /// <summary>
        /// All exceptions related to templates
        /// </summary>
        public class MissingTemplateException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public MissingTemplateException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// All exceptions related to contacting the website
        /// </summary>
        public class WebsiteConnectionException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public WebsiteConnectionException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// All exceptions related to updating the configuration file
        /// </summary>
        public class UpdateConfigurationException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public UpdateConfigurationException(string message, Exception innerException) : base(message, innerException) { }
        }
 
        /// <summary>
        /// All exceptions related to missing values
        /// </summary>
        public class MissingValuesException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public MissingValuesException(string message, Exception innerException) : base(message, innerException) { }
            public MissingValuesException(string message) : base(message) { }
        }

        /// <summary>
        /// All exceptions related to missing configuration file values
        /// </summary>
        public class MissingConfigurationException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public MissingConfigurationException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// All exceptions related to responses from the web
        /// </summary>
        public class WebResponseException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public WebResponseException(string message, Exception innerException) : base(message, innerException) { }
            public WebResponseException(string message) : base(message) { }
        }

        /// <summary>
        /// All exceptions related to attempts to configure remotely
        /// </summary>
        public class NonLocalAccessException : Exception
        {
            /// <summary>
            /// Explains itself
            /// </summary>
            public NonLocalAccessException(string message, Exception innerException) : base(message, innerException) { }
        }


        public struct ProductInformation
        {
            public static Guid gAppID;
            public static string strProductName = "SilentPrint3";
            public static string strCopyright = "";
            public static string strFramework = "";
            public static string strVersion = "";
            public static string strSupportEmail = "supports@vendor.example";
        }

        public struct Configuration
        {
            public static string hostIP = "";
            public static string WebClientPath = "";
            public static string ResultsFilePath = "";
            public static string HelpFilePath = "";
            public static string TemplatesPath = "";
            public static string JobFilesPath = "";
            public static string LogFilesPath = "";
            public static string SPServiceIP = "";
            public static bool VirtualHosting = false;
            public static bool bLogWithinServiceLog = false;
            public static bool bOnline = true;
        }

        public static Mutex _mutey = null;
        const int ERROR_ALREADY_RUNNING = 1639;

        private static Alerts.AlertsClass alert = new Alerts.AlertsClass();

        //the configuration file
        public static SilentPrintConfiguration.SilentPrintConfigurationFile SPConfig = null;
        public static SilentPrintLicence.Licence SPLicence = null;
        
        //needed for status updates
        public static string strLastMessageShown = "";
        public static NotifyIcon ni = null;

        //keep track of whether web browser is available
        public static bool bBrowserLoaded = false;
        public static bool bIconLoaded = false;

        public const int RESTART_APPLICATION = 1640;
        public static bool bServiceIPSettings = false;

        public static DateTime dtLastUsed=DateTime.Now;

        public static ProcessIcon pi;


        [STAThread]
        static void Main(string[] args)
        {
            bool bNonTracerMessages = false;
            try
            {
                //***************************************
                //Create/Update Config and determine mode
                //***************************************
                        
                    SPConfig = new SilentPrintConfiguration.SilentPrintConfigurationFile(2);

                    // The configuration object reports load problems through m_ErrorText rather
                    // than by throwing, so a non-empty text is turned into an exception here
                    // before the licence is built from it.
                    if ((SPConfig == null) || !String.IsNullOrEmpty(SPConfig.m_ErrorText))
                    {
                        if (SPConfig == null)
                        {
                            throw new SilentPrintConfiguration.SilentPrintConfigurationException("An error has occurred whilst loading the configuration file", null);
                        }
                        throw new SilentPrintConfiguration.SilentPrintConfigurationException(SPConfig.m_ErrorText, null);
                    }
                   
                    SPLicence = new SilentPrintLicence.Licence(SPConfig);
                    
                    // "settings" as the first argument starts the tray in server settings mode.
                    // Any other first argument is taken as installer data.
                    if (args.Length > 0)
                    {
                        if (args[0] != null && args[0] == "settings")
                        {
                            bServiceIPSettings = true;
                        }
                  
                    }

                    
                    //make sure this is the only instance of the application running
                    try
                    {
                        // OpenExisting succeeds only when another instance already holds the named
                        // mutex, in which case this process exits with 1639. A missing mutex
                        // throws, and the catch below creates it.
                        Mutex.OpenExisting("SPMutext");
                        //The exception is fired if the other instance is not found 
                        //You cannot ceate a new instance in a true case                     
                        Environment.Exit(ERROR_ALREADY_RUNNING); //Quit from the new instance               

                    }
                    catch (Exception) //If there is no mutex by that name make the new mutex and start the application
                    {
                        // The mutex is held in a static field and owned by this process for its
                        // whole life, so later instances keep finding it.
                        _mutey = new Mutex(true, "SPMutext");
                    }


                    if (!String.IsNullOrEmpty(SPConfig.m_ErrorText))
                    {
                        throw new SilentPrintConfiguration.SilentPrintConfigurationException(SPConfig.m_ErrorText, null);
                    }
                    

                    string strLogPath= "";
                    string strLogLevel = "";

                    try //the config values we do need to identify when we create the tracer
                    {
                        strLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SilentPrint3 Client", "Logs");
                        // Installer runs log at full level to the install log, reset the saved
                        // user settings and suppress message boxes through bNonTracerMessages.
                        if (args.Length > 0 && !bServiceIPSettings)
                        {
                            bNonTracerMessages = true;
                            SilentPrintSystemTray.Properties.Settings.Default.Reset();
                            strLogLevel = "full";
                        }
                        else
                        {
                            strLogLevel = SPConfig["LogLevel"].ToLower();
                        }
                        
                        if ((strLogPath == null) || (strLogPath.Length<1))
                        {
                            TurnOffTimers();
                            if (!bNonTracerMessages) alert.ClassErrorAlert("Unable to locate a value for LogFilesPath within the configuration file", "SilentPrint Error");
                            CloseProgram("");          
                        }
                        else
                        {
                            strLogPath = bNonTracerMessages ? Path.Combine(strLogPath, "SilentPrintInstall.log") : Path.Combine(strLogPath, "system_tray_log.txt");
                        }
                        if (strLogLevel != null)
                        {
                            // Any level other than off, error or full falls back to error. For
                            // example, "Verbose" becomes "error".
                            if (strLogLevel != "off" && strLogLevel != "error" && strLogLevel != "full")
                            {
                                strLogLevel = "error";
                            }
                        }
                        else
                        {
                            strLogLevel = "error";
                        }

                    }
                    catch (Exception ex)
                    {
                        TurnOffTimers();
                        Tracer.Error(ex);
                        if (!bNonTracerMessages) alert.ClassErrorAlert("An error has occurred when retrieving the logging values from the configuration file:\n\n" + ex.Message, "Configuration Error");
                        CloseProgram("");
                    }

                    //Update the log file path if specified by the configuration setting
                    bool bLogWithinServiceLog = false;
                        string strServiceLogPath = "";
                       
                        try
                        {
                            // A missing or empty LogWithService counts as false. A value that is
                            // not a boolean makes Convert.ToBoolean throw, which is only traced,
                            // so logging stays at the default path.
                            if (!String.IsNullOrEmpty(SPConfig["LogWithService"])) //new setting - when not specified should default to false
                            {
                                    bLogWithinServiceLog = Convert.ToBoolean( SPConfig["LogWithService"] );
                            }
                            else
                            {
                                bLogWithinServiceLog = false;
                            }
                                

                            if (bLogWithinServiceLog)
                            {
                                strServiceLogPath = SPConfig["ServiceLogPath"];
                                // The service log path replaces the whole log file path, file name
                                // included, and only when it is non-empty.
                                if (!String.IsNullOrEmpty(strServiceLogPath))
                                {
                                    strLogPath = strServiceLogPath;
                                    Program.Configuration.bLogWithinServiceLog = true;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Tracer.Error(ex); //can't do much if fails
                        }
                    //create the tracer instance

                        Tracer.Init(strLogLevel, strLogPath);
                        Tracer.Trace("");
                        Tracer.Trace("------------------------------------NEW INSTANCE OF THE SYSTEM TRAY APPLICATION------------------------------------");
                        Tracer.Trace("");

                        Tracer.Trace("Log file path=" + strLogPath);
                        Tracer.Trace("Log level=" + strLogLevel);

                        
    
                    //**********************
                    //Check known input data
                    //**********************
                    //If known startup data is received process the data and terminate
                    if (args.Length > 0 && !bServiceIPSettings)
                    {
                        if (args[0] != null)
                        {
                            string strValue = "";
                            for (int i = 0; i < args.Length; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        strValue = "Website IP Address";
                                        break;
                                    case 1:
                                        strValue = "SilentPrint Service IP Address";
                                        break;
                                    case 2:
                                        strValue = "Website Root Folder Path";
                                        break;
                                    case 3:
                                        strValue = "Website Virtually Hosted";
                                        break;

                                }
                                Tracer.Trace("Parameter received: " + strValue + " = " + args[i]);
                            }
                            // The configuration is rewritten and the process returns without
                            // showing any tray icon.
                            UpdateConfigurationFile(args[0], args[1], args[2], args[3]);
                            return;
                        }
                    }

                    //****************************
                    //Finalise Application Startup
                    //****************************
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                   
                    // Sets bOnline and subscribes to network change events before the icon is
                    // first shown.
                    IsNetWorkAvailable();
                    
                    using (pi = new ProcessIcon())
                    {
                        //Display the icon in the system tray
                        Tracer.Trace("Initialising new icon");
                        pi.Display(bServiceIPSettings);
                        
                        //Make this process run until it is explicitly killed
                        Application.Run();
                        Tracer.Trace("Icon initialised successfully");
                    } 
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);

                TurnOffTimers();
                if (!bNonTracerMessages) alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
                CloseProgram("");
            }

        }

        private static void UpdateConfigurationFile(string strHostIP, string strServiceIP, string strWebRoot, string strVirtuallyHosted)
        {
            try
            {
                Tracer.Trace("Updating the configuration file - hostIP = " + strHostIP + ", ServiceIP = " + strServiceIP + ", Web Root = " + strWebRoot + 
                    ", Virtually Hosted = " + strVirtuallyHosted);
                SPConfig["hostIP"] = strHostIP;
                SPConfig["SPServiceIP"] = strServiceIP;
                // The licence keeps its own reference to the configuration, so it is handed the
                // updated object after the IP values change.
                SPLicence.SPConfig = SPConfig; //when SPConfig value changed - it needs to be passed to the Licence instance too
                // A backslash is always appended, so a root already ending in one ends up with
                // two.
                SPConfig["WebRoot"] = strWebRoot + "\\";
                SPConfig["VirtualHosting"] = strVirtuallyHosted;
                Tracer.Trace("Configuration file successfully updated");

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                // Only the inner exception is passed on, so the original exception and its stack
                // are not kept.
                throw new UpdateConfigurationException(ex.Message, ex.InnerException);
            }


        }

        /// <summary>
        /// Removes a file to say the system tray is no longer running
        /// </summary>
        private static void InformWebsiteTrayIsClosed(string strComputerName)
        {
            try
            {
                Tracer.Trace("Computer name=" + strComputerName);
                // The flag name is the results path directly followed by "open_" and the computer
                // name, so the path must already end with a separator.
                FileInfo fiTrayOpen = new FileInfo(Program.Configuration.ResultsFilePath + "open_" + strComputerName);
                int i=0;
                bool bDeleted=false;  

                if (fiTrayOpen.Exists)
                {
                    // Makes up to four delete attempts with no pause between them. Failures are
                    // silently ignored.
                    for (; ((i < 4) && !bDeleted); i++)
                    {
                        try
                        {
                            fiTrayOpen.Delete();
                            bDeleted = true;
                        }
                        catch
                        {
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
        }


        /// <summary>
        /// Turns off the system tray timers
        /// </summary>
        public static void TurnOffTimers()
        {
            try
            {
                // Safe to call before the icon exists, as happens when startup fails early.
                if (pi != null)
                {
                    if (pi.tmr != null)
                    {
                        pi.tmr.Enabled = false;
                        Tracer.Trace("Turned off the system tray status timer");
                    }
                    if (pi.tmrDialogue != null)
                    {
                        pi.tmrDialogue.Enabled = false;
                        Tracer.Trace("Turned off the system tray dialogue timer");
                    }

                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
            }

        }

        /// <summary>
        /// Stops the timer that polls the service for status
        /// </summary>
        public static void StopPollingServiceStatus()
        {
            int i = 0;
            bool bCreated = false;

            try
            {
                // pi is not checked for null here, unlike in TurnOffTimers.
                if (pi.tmr != null)
                {
                    pi.tmr.Enabled = false;
                    Tracer.Trace("System tray status timer turned off");
                }
                else
                {
                    Tracer.Trace("System tray status timer is not running");
                }
                // Makes up to four attempts to create the empty stopTimer flag file that tells
                // polling to pause. Each failure is traced, and if all four fail a
                // CreateFileException is raised and shown as an alert.
                for (; ((i < 4) && !bCreated);i++ )
                {
                    try
                    {
                        using (StreamWriter s = new StreamWriter(Program.Configuration.ResultsFilePath + "\\stopTimer"))
                        {
                            s.Write("");
                            bCreated = true;
                            if (Program.Configuration.bLogWithinServiceLog)
                            {
                                Tracer.Trace("stopTimer file created in " + Program.Configuration.ResultsFilePath);
                            }
                        }
                    }
                    catch (Exception innerException)
                    {
                        Tracer.Error(innerException);
                    }
                }
                if (!bCreated)
                {
                    throw new CreateFileException("Unable to create the stopTimer flag at " + Program.Configuration.ResultsFilePath + "\\stopTimer", null);
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
        }

        /// <summary>
        /// Starts / Restarts the timer that polls the service for status
        /// </summary>
        public static void StartPollingServiceStatus()
        {
            int i = 0;
            bool bDeleted = false;
            try
            {
                FileInfo f = new FileInfo(Program.Configuration.ResultsFilePath+"\\stopTimer");
                if (f.Exists)
                {
                    i = 0;
                    // Makes up to ten delete attempts, one second apart, so this can block the
                    // calling thread for about ten seconds.
                    while ((i < 10) && !bDeleted)
                    {
                        try
                        {
                            
                            f.Delete();
                            bDeleted = true;
                            if (Program.Configuration.bLogWithinServiceLog)
                            {
                                Tracer.Trace("stopTimer file deleted from " + Program.Configuration.ResultsFilePath);
                            }
                        }
                        catch (Exception innerException)
                        {
                            Thread.Sleep(1000);
                            Tracer.Error(innerException);
                        }
                        finally
                        {
                            i++;
                        }
                    }
                    if (!bDeleted)
                    {
                        throw new DeleteFileException("Unable to delete the stopTimer flag at " + Program.Configuration.ResultsFilePath + "\\stopTimer\n\nPlease delete this file before continuing.", null);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
            finally
            {
                // The timer restarts only when this call actually deleted the flag. If no flag
                // existed, bDeleted stays false and the timer stays as it was.
                if (pi.tmr != null)
                {
                    if (bDeleted)
                    {
                        pi.tmr.Enabled = true;
                        Tracer.Trace("System tray status timer turned on");
                    }
                }
                
            }
        }

        /// <summary>
        /// Close the Siltent Print application and terminate the Icon
        /// </summary>
        /// <param name="strComputerName">The name of the computer running SilentPrint.  Blank if this function is requested from the service - so the file is not deleted on exit.
        /// If populated - then exit has been requested from the webpage - the uery should inform the system tray that the website is open</param>

        public static void CloseProgram(string strComputerName)
        {
            try
            {
                Tracer.Trace("Computer name=" + strComputerName);
                // An empty name skips removing the open flag. Passing null throws, and Exit in the
                // finally still ends the process.
                if (strComputerName.Length > 0)
                {
                    InformWebsiteTrayIsClosed(strComputerName);
                }
                if (pi != null) pi.Dispose();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
            finally
            {
                // Always terminates the process, even if disposing the icon or removing the flag
                // fails.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Creates a new web browser and loads the UltiDev URL
        /// </summary>
        public static void OpenBrowser()
        {
            fmBrowser browser = new fmBrowser();
            browser.Show();
            
        }

        /// <summary>
        /// Opens a web page in the desktop's browser: the Windows shell opens the address itself;
        /// under Mono on Linux the desktop's opener (xdg-open) is handed it
        /// </summary>
        public static void OpenWebPage(string strUrl)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", strUrl);
            else
                Process.Start(strUrl);
        }

        /// <summary>
        /// Resets the dtLastUsed value for system restarts
        /// </summary>
        public static void ResetLastUsed()
        {
            dtLastUsed = DateTime.Now;
        }

        /// <summary>
        /// Builds the URL of the web page to view a job through QuickPrint mode
        /// </summary>
        /// <param name="bAlertError">Whether to notify the user when connecting to the website fails</param>
        /// <param name="appID">The applicationId to use when building this URL</param>
        /// <param name="host">The IP address of the server to connect to</param>
        /// <param name="optionalPathAndQueryString">the desired view on that site</param>
        /// <param name="portOrder">Will connect to the server under port number specified</param>
        /// <returns>the url built from the configuration file</returns>  
        public static string FindObnoRelWebsiteURL(bool bAlertError, Guid appID, string host = null,
            string optionalPathAndQueryString = null, params ushort[] portOrder)
        {
            StringBuilder sbURL = null;
            string strURL = "";
            try
            {

                IsNetWorkAvailable();
                // Offline mode uses DefaultWebAddress, or the local web client address when that
                // setting is empty.
                if (Program.Configuration.bOnline) //if user is online then use UltiDev - else it will just use the local web page
                {
                    Tracer.Trace("Identifying UltiDev URL");
                    
                   
                    WebAppConfigEntry endpoint;

                    // "*IOS*" is a marker value: it asks for the default host with the flag set to
                    // true, and the marker is never used as a host itself.
                    if (string.IsNullOrEmpty(host) || host == "*IOS*")
                    {
                        bool isIOS = host == "*IOS*";
                        host = Metabase.GetDefaultHost(isIOS);
                    }
                    
                    // The address is taken from the web server's registration of the explorer
                    // application. appID only selects the target inside GoToApplication.aspx.
                    endpoint = Metabase.FindApplication(AppPoolRegistrationHelper.LegacyCassiniExplorerAppID);

                    string[] strMetabaseAddresses = endpoint.GetBrowseUrls(new string[] { host });

                    sbURL = new StringBuilder();
                    sbURL.Append(strMetabaseAddresses[0]); //always just look up the first/default address
                    // For example, an appID of ab12... with ports 80 and 8080 gives
                    // ".../GoToApplication.aspx/AB12...,80,8080/".
                    sbURL.AppendFormat("GoToApplication.aspx/{0}", appID.ToString().ToUpper());
                    if (portOrder != null)
                    {
                        foreach (ushort port in portOrder)
                        {
                            sbURL.AppendFormat(",{0}",port);
                        }

                    }
                    sbURL.Append("/");
                    if (!string.IsNullOrEmpty(optionalPathAndQueryString))
                    {
                        // add optionalPathAndQueryString at end if it isn't empty
                        sbURL.Append(optionalPathAndQueryString.TrimStart( new char[] { '/' } ));
                    }

                    //if installed on a local machine we will check to see if we are trying to 
                    //connect to the local IP address
                    IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
                    // The loop exits at the first IPv4 address but stores nothing, so the check
                    // below uses AddressList[0] whatever its family.
                    foreach (IPAddress ip in ipHostInfo.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            break;
                        }
                    }
                    
                    strURL = sbURL.ToString();
                    // When the address contains this host's first address, the configured hostIP
                    // is replaced with localhost.
                    if (strURL.LastIndexOf(ipHostInfo.AddressList[0].ToString()) != -1)
                    {
                        strURL = strURL.Replace(SilentPrintSystemTray.Program.Configuration.hostIP, "localhost");
                    }
                }
                else
                {
                    Tracer.Trace("Identifying DefaultWebAddress");
                    strURL = SPConfig["DefaultWebAddress"];
                    if (string.IsNullOrEmpty(strURL))
                    {
                        strURL = "http://localhost/SilentPrint%20Web%20Client/";
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                if (bAlertError) alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
            Tracer.Trace(string.Format("Returned {0}",strURL));
            // Returns an empty string when an error occurred before the address was built.
            return strURL;
        }




        /// <summary>
        /// Will set the Program.Configuration.bOnline value to true or false depending on the network availability
        /// </summary>
        private static void IsNetWorkAvailable()
        {
            try
            {
                Tracer.Trace("()");
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // This only ever sets bOnline to true. It stays as it was when no interface is up,
                // and only the change event can set it to false.
                foreach (NetworkInterface ni in networkInterfaces)
                {
                    if ((ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        && (ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                        && (ni.OperationalStatus == OperationalStatus.Up))
                    {
                        Program.Configuration.bOnline = true;
                        break;
                    }
                }

                // A new handler is added on every call, and this runs from both startup and each
                // URL lookup.
                NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                alert.ClassErrorAlert(ex.Message, "SilentPrint Error");
            }
            Tracer.Trace("Internet availability = " + Program.Configuration.bOnline);

        }

        private static void NetworkChange_NetworkAvailabilityChanged(object sender,
           NetworkAvailabilityEventArgs e)
        {
            // If the network is available, true is 
            // passed to the method. 
            Program.Configuration.bOnline = e.IsAvailable;
            Tracer.Trace("Network status changed to " + Program.Configuration.bOnline);
        }
        
    }
}
