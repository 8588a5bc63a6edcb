namespace SilentPrintWebClient {
    using System;
    using System.Net;
    using System.Text;
    using System.IO;
    using System.Diagnostics;
    using static Exceptions;
    using System.Xml;
    using SilentPrintConfiguration;
    using System.Collections.Generic;
    using SilentPrintLicence;
    
    /// <summary>
    /// This class provides the basis for constructing an extended WebClient which allows
    /// the timeout to be overwritten
    /// </summary>
    public class ExtendedWebClient : WebClient {
        /// <summary>
        /// The number of milliseconds before a timeout occurs when client and server are not responding
        /// </summary>
        public int Timeout { get; set; }

		/// <summary>
		/// Default constructor - the time out is read from the configuration file
		/// </summary>
		public ExtendedWebClient() : this(300) {}

		/// <summary>
		/// Constructor - the time out is read from the configuration file
		/// </summary>
		/// <param name="timeout">Not used; the configured time out applies</param>
		public ExtendedWebClient(int timeout) {

            // Set the timeout based on the value within the configuration
            // - This also ensures the desired parameter is not set
            Timeout = GetTimeOut();
        }

        /// <summary>
        /// Overwrites the GetWebRequest of the WebClient to extend the time out
        /// </summary>
        /// <param name="address">Web address</param>
        /// <returns>WebRequest object</returns>
        protected override WebRequest GetWebRequest(Uri address) {
            WebRequest request = base.GetWebRequest(address);
            if (request != null) {
                // The configured timeout replaces the WebRequest default for each request this
                // client makes.
                request.Timeout = Timeout;
            }
            return request;
        }

        #region Private methods

        /// <summary>
        /// Retrieves the timeout value within the configuration file
        /// </summary>
        /// <returns>Timeout value within configuration file</returns>
        private int GetTimeOut() {
            // This default is never returned, because a failed read throws instead.
            int nTimeout = 2000;

            try {
                // ClientTimeout is in milliseconds and must parse as an Int32.
                nTimeout = Convert.ToInt32(SPGlobalVariables.SPConfig["ClientTimeout"].ToString());
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Error(ex);
                throw new MissingConfigurationException("Unable to extract a valid value for ClientTimeout within the configuration file", null);
            }

            SilentPrintTracer.Tracer.Trace("Returned = " + nTimeout.ToString());
            return nTimeout;
        }

        #endregion
    }

    /// <summary>
    /// Seeks the web location of the SilentPrint service
    /// </summary>
    public class WebPortFinder {
        #region Public methods

        /// <summary>
        /// Seeks the port through which the service can be communicated
        /// </summary>
        /// <param name="strIPAddress">Configured address of the SilentPrint service</param>
        /// <param name="strServiceIPAddress">Address of the SilentPrint service</param>
        /// <returns>True if the service is located on the web</returns>
        public bool FindServicePort(string strIPAddress, ref string strServiceIPAddress) {
            SilentPrintTracer.Tracer.Trace("IP address = " + strIPAddress);
            bool bFound = false;
            bool bCalculatePortNumber = false;
            string strStrippedAddress = "";
            string strResponse = "";
            string strRetVal = "";
            string strException = "";
            int nNumber1 = 0;
            int nNumber2 = 1;

            // Strip off the http:// from the beginning of the service address
            // - This will leave the components to build URLs with
            // - An example would be the localhost value and the http://localhost string
            strStrippedAddress = strIPAddress.Replace("http://", "");
            strStrippedAddress = strStrippedAddress.Replace("/", "");

            // Strip any port number from the stripped address
            int nIndex = strStrippedAddress.LastIndexOf(":");
            // The last colon marks a port, so "localhost:7183" becomes "localhost". nIndex > -1 is
            // later used as the sign that a port was configured.
            if (nIndex > -1) {
                strStrippedAddress = strStrippedAddress.Substring(0, nIndex);
            }
            SilentPrintTracer.Tracer.Trace("Stripped address = " + strStrippedAddress);

            try {
                int i = 0;
                // At most 24 probes are made. The loop stops at the first reply that
                // CheckForServiceResponse accepts.
                while ((!bFound) && (i < 24)) {
                    try {
                        // This runs on every pass. If the stripped host equals this machine's
                        // first IPv4 address, both strings are rewritten to "localhost", so later
                        // URLs are built from "localhost". The return value is ignored.
                        CheckForLocalhost(ref strIPAddress, ref strStrippedAddress);

                        // Only the first pass tries the configured address, and only if it carried
                        // a port. After that the probes start again at the default 7183. Without a
                        // configured port, pass 0 already probes 7183.
                        if ((i == 0) && (nIndex > -1)) { // Test if a port has been defined within the configuration
                            if (strIPAddress.Substring(strIPAddress.Length - 1, 1) != @"/") {
                                strIPAddress += @"/";
                            }
                            strRetVal = strIPAddress;
                            strResponse = TestGetWebResponse(strIPAddress + @"http_func_handshake");
                            if (!string.IsNullOrEmpty(strResponse)) {
                                bFound = CheckForServiceResponse(strResponse);
                            }
                        } else {
                            // The first probe without a configured port uses 7183 and every later
                            // probe adds a Fibonacci offset, so the ports run 7184, 7185, 7186,
                            // 7188, 7191 and so on. With 24 attempts the highest offset stays far
                            // below the int limit.
                            strRetVal = @"http://" + strStrippedAddress + @":" + (bCalculatePortNumber ? ReturnNewPortNumber(ref nNumber1, ref nNumber2).ToString() : @"7183") + @"/";
                            bCalculatePortNumber = true;
                            strResponse = TestGetWebResponse(strRetVal + @"http_func_handshake");
                            if (!string.IsNullOrEmpty(strResponse)) {
                                bFound = CheckForServiceResponse(strResponse);
                            }
                        }

                        // The configuration and the ref result are written only when the found
                        // address differs from the configured one. When the configured address
                        // answers, strServiceIPAddress keeps its incoming value.
                        if ((bFound) && (strRetVal != strIPAddress)) {
                            SilentPrintTracer.Tracer.Trace("Updating the configuration file with new port information - " + strRetVal);

                            // Update the global configuration
                            SPGlobalVariables.SPConfig["SPServiceIP"] = strRetVal;
                            // The licence is handed the updated configuration so that both hold
                            // the new SPServiceIP.
                            SPGlobalVariables.SPLicence.SPConfig = SPGlobalVariables.SPConfig;
                            strServiceIPAddress = strRetVal;

                            SilentPrintTracer.Tracer.Trace("Configuration file successfully updated");
                        }
                    } catch (WebResponseException ex) {
                        // Only the message of the latest failed probe is kept. It becomes the text
                        // of the ServicePortException raised after the loop.
                        strException = ex.Message;
                    } finally {
                        i++;
                    }
                }
                if (!bFound) {
                    throw new ServicePortException(strException, null);
                }
            } catch (Exception ex) {
                // Every failure, including the ServicePortException above, leaves here as a plain
                // Exception. The message is prefixed, and the inner exception is taken from the
                // caught exception's own inner exception.
                throw new Exception(@"Unable to locate the port on which the SilentPrint service is running: " + ex.Message, ex.InnerException);
            }

            // Return whether the service was found
            return bFound;
        }

        #endregion

        #region Private methods

        private bool CheckForLocalhost(ref string strIPAddress, ref string strStippedAddress) {
            bool bFound = false;
            try {
                // An address that already contains "localhost" returns before any DNS lookup.
                if (strIPAddress.LastIndexOf(@"localhost") != -1) {
                    return true;
                }
                // Only the first IPv4 (InterNetwork) entry of the local host is compared. Other
                // addresses of this machine are not treated as local.
                IPHostEntry localhost = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                IPAddress hostIp = null;
                foreach (IPAddress address in localhost.AddressList) {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                        hostIp = address;
                        break;
                    }
                }
                if ((hostIp != null) && (strStippedAddress.Trim() == hostIp.ToString())) {
                    bFound = true;
                }
                if (bFound) {
                    strIPAddress = strIPAddress.Replace(strStippedAddress, @"localhost");
                    strStippedAddress = strStippedAddress.Replace(strStippedAddress, @"localhost");
                }
                SilentPrintTracer.Tracer.Trace(@"Returned: localhost = " + bFound);
                return bFound;
            } catch (Exception ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Checks a response URL for the client's handshake message
        /// </summary>
        /// <param name="strResponse">Response URL</param>
        /// <returns>True or false representing whether a service has been found</returns>
        private bool CheckForServiceResponse(string strResponse) {
            bool bIsService = false;

            try {
                SilentPrintTracer.Tracer.Trace("Checking the following response: " + strResponse);
                XmlDocument xmlResponse = new XmlDocument();
                // With no resolver, external DTDs and entities in the reply are not fetched while
                // parsing.
                xmlResponse.XmlResolver = null;
                xmlResponse.LoadXml(strResponse);
                XmlNode xmlResponseDocumentElement = xmlResponse.DocumentElement;

                // Test the response for the known value
                foreach (XmlAttribute xmlAttribute in xmlResponseDocumentElement.Attributes) {
                    // The attribute value is compared case-insensitively, but the attribute name
                    // "name" must match exactly.
                    if ((xmlAttribute.Name == "name") && (xmlAttribute.Value.ToLower() == "client service handshake")) {
                        bIsService = true;
                        break;
                    }
                }

                // If the name is not correct, check for a service not matching the client's version number
                // - in this situation, the service should return an error - when the testing of the service
                // - returns a version mismatch error, return true
                if (xmlResponseDocumentElement != null && xmlResponseDocumentElement.Name.ToLower() == "error" &&
                    xmlResponseDocumentElement.InnerText.LastIndexOf("This version of the service") != -1) {
                    bIsService = true;
                }

                // If the response is still not correct, check for a "Service busy" response
                // - it could be the printer attached to that server is busy
                // This change is required for backwards compatibility with versions of 2.1 and older
                // to avoid multiple confirmation prompts
                if (!bIsService) {
                    if (xmlResponseDocumentElement != null && xmlResponseDocumentElement.InnerText == "Non-local access to service prohibited.") {
                        bIsService = true;
                    }
                    if (xmlResponseDocumentElement != null && xmlResponseDocumentElement.Name.ToLower() == @"busy") {
                        bIsService = true;
                    }
                }
            } catch (NonLocalAccessException ex) {
                SilentPrintTracer.Tracer.Error(ex);
                throw new NonLocalAccessException(ex.Message, null);
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Error(ex);
                bIsService = false;
            }

            SilentPrintTracer.Tracer.Trace("Returned = " + bIsService);
            return bIsService;
        }

        /// <summary>
        /// Calculates the next port number using Fibbonaci sequence starting from 7183
        /// </summary>
        /// <param name="nLastFib1">Last Fibbonaci number (Port Number = 7183 + nLastFib1 + nLastFib2)</param>
        /// <param name="nLastFib2">Second last Fibbonaci number (Port Number = 7183 + nLastFib1 + nLastFib2)</param>
        /// <returns>Next Fibbonaci number</returns>
        private int ReturnNewPortNumber(ref int nLastFib1, ref int nLastFib2) {
            int nFibonacciBase = 7183;
            int nFibonacciNewPort = 0;

            try {
                SilentPrintTracer.Tracer.Trace("Returning new port number - " + 
                                                 "Last Fib1 = " + nLastFib1.ToString() + 
                                                 ", Last Fib2 = " + nLastFib2.ToString());
                // The new port is the base plus the sum of the two previous offsets. The offsets
                // then shift along, for example from (1,2) to (2,3), giving 7186 and then 7188.
                nFibonacciNewPort = nFibonacciBase + (nLastFib1 + nLastFib2);
                nLastFib1 = nLastFib2;
                // This stores the offset alone, not the port number, so the next call sums offsets
                // again.
                nLastFib2 = nFibonacciNewPort - 7183;
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }

            SilentPrintTracer.Tracer.Trace("Returned = " + nFibonacciNewPort.ToString());
            return nFibonacciNewPort;
        }

        /// <summary>
        /// Downloads the web location (response) for the URL passed in
        /// </summary>
        /// <param name="strURL">URL to test</param>
        /// <returns>Response from URL</returns>
        public string TestGetWebResponse(string strURL) {
            SilentPrintTracer.Tracer.Trace("Testing for " + strURL);
            // A new client is created per URL, so ClientTimeout is re-read each time. A missing or
            // invalid ClientTimeout throws here, outside the try, so it is not a
            // WebResponseException and ends the whole port search.
            ExtendedWebClient wc = new ExtendedWebClient();
            byte[] response;
            string strResponse = "";

            try {
                response = wc.DownloadData(strURL);

                UTF8Encoding enc = new UTF8Encoding();
                // The reply is decoded as UTF-8 no matter what charset the server declares.
                strResponse = enc.GetString(response);
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Trace("No connection made to " + strURL);
                // Any download failure, timeouts included, is turned into a WebResponseException.
                // FindServicePort counts that as a failed probe and moves on.
                throw new WebResponseException(ex.Message, ex.InnerException);
            } finally {
                wc.Dispose();
                response = null;
            }

            // An empty body is returned as "", and the caller then skips the handshake check for
            // that port.
            if (!string.IsNullOrEmpty(strResponse)) {
                SilentPrintTracer.Tracer.Trace("Returned = " + strResponse);
            }

            return strResponse;
        }

        #endregion
    }

    /// <summary>
    /// Global variables accessible globally by all classes
    /// </summary>
    public static class SPGlobalVariables {
        /// <summary>
        /// True while a service call is in progress
        /// </summary>
        public static bool bServiceCallInProgress { get; set; }

        /// <summary>
        /// Name of the client
        /// </summary>
        public static string strClientName { get; set; }

        /// <summary>
        /// Address of the service
        /// </summary>
        public static string strServiceIPAddress { get; set; }

        /// <summary>
        /// True when the service may be contacted more than once
        /// </summary>
        public static bool bContactServiceMultipleAttempts { get; set; }

        // Stores any running tasks which are compatible with the client
        public static List<string> TaskListing = new List<string>();

        // Stores a list of running tasks which are not compatible with the client
        public static List<string> IncompatibleTaskListing = new List<string>();

        /// <summary>
        /// Variable set to true when logging every call to the service is desired in addition to the normal error
        /// logs
        /// </summary>
        public static bool bLogAllServiceCalls = false;

        /// <summary>
        /// Variable set to true when logging every call to the service so that all
        /// service call information is written to the service log rather than
        /// just writing the raw data that is passed to the service.  The advantage
        /// here is that all information is within one file but the disadvantage is that
        /// it wouldn't be known which response was intended for which request.
        /// </summary>
        public static bool bLogWithinServiceLog = false;

        /// <summary>
        /// Path to the service log
        /// </summary>
        public static string strServiceLogPath = "";


        /// <summary>
        /// Number of attempts to write the stop file in the results directory
        /// </summary>
        public static int nWriteFileAttempts = 0;

        /// <summary>
        /// Number of attempts to delete the stop file in the results directory
        /// </summary>
        public static int nDeleteFileAttempts = 0;

        /// <summary>
        /// Client configuration
        /// </summary>
        public static SilentPrintConfiguration.SilentPrintConfigurationFile SPConfig = new SilentPrintConfiguration.SilentPrintConfigurationFile(1);

        /// <summary>
        /// Licence built from the client configuration
        /// </summary>
        public static SilentPrintLicence.Licence SPLicence = new SilentPrintLicence.Licence(SPConfig);

        /// <summary>
        /// Stop the system tray timer if:
        /// a service call is to be made
        /// </summary>
        public static void StopTrayTimer() {
            try {
                // The flag is set before the file write and stays set even when the write fails.
                bServiceCallInProgress = true;
                // The stop file only has to exist, so an empty file is written. StartTrayTimer
                // removes it to let the tray timer run again.
                using (var writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Results", "stopTimer"))) {
                    writer.Write(@"");
                    SilentPrintTracer.Tracer.Trace("stopTimer file created in " + AppDomain.CurrentDomain.BaseDirectory + @"\Results");
                }
            } catch (UnauthorizedAccessException ex) {
                // Access-denied failures are skipped up to four times. The fifth throws and resets
                // the counter, so the next failure starts the count again.
                if (nWriteFileAttempts > 3) {
                    // Avoid flooding the log with the attempts to write to the file
                    nWriteFileAttempts = 0;
                    throw new Exception(ex.Message, ex.InnerException);
                } else {
                    nWriteFileAttempts++;
                }
            } catch (IOException ex) {
                // Don't treat the file busy exception as an error
                if (ex.Message.LastIndexOf(@"The process cannot access the file") >= 0) {
                } else {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new SystemTrayTimerException(ex.Message, ex.InnerException);
                }
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Error(ex);
                throw new SystemTrayTimerException(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Starts the system tray timer if:
        /// a service call has been completed
        /// </summary>
        public static void StartTrayTimer() {
            try {
                // The flag is cleared even if the stop file cannot be deleted.
                bServiceCallInProgress = false;
                FileInfo stopTimer = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Results", "stopTimer"));
                // A missing stop file is not an error, so calling this twice is harmless.
                if (stopTimer.Exists) {
                    stopTimer.Delete();
                    SilentPrintTracer.Tracer.Trace("stopTimer file deleted from " + AppDomain.CurrentDomain.BaseDirectory + @"\Results");
                }
            } catch (UnauthorizedAccessException ex) {
                // This uses the same four-skip rule as StopTrayTimer, with its own counter.
                if (nDeleteFileAttempts > 3) {
                    // Avoid flooding the log with the attempts to delete the file
                    SilentPrintWebClient.SPGlobalVariables.nDeleteFileAttempts = 0;
                    throw new Exception(ex.Message, ex.InnerException);
                } else {
                    nDeleteFileAttempts++;
                }
            } catch (IOException ex) {
                // Don't treat the file busy exception as an error
                if (ex.Message.LastIndexOf(@"The process cannot access the file") >= 0) {
                } else {
                    SilentPrintTracer.Tracer.Error(ex);
                    throw new SystemTrayTimerException(ex.Message, ex.InnerException);
                }
            } catch (Exception ex) {
                SilentPrintTracer.Tracer.Error(ex);
                throw new SystemTrayTimerException(ex.Message, ex.InnerException);
            }
        }
    }
}
