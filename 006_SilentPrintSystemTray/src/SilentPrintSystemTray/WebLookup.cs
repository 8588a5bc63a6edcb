/*
 * Locates the local print service over HTTP by requesting its handshake page and checking the XML
 * reply. ExtendedWebClient applies a per-request timeout read from the ClientTimeout configuration
 * entry, and TrayPortFinder.TestGetWebResponse uses it for every probe. FindServicePort tries the
 * given address first, then the default port 7183, then a Fibonacci-spaced series of ports. While
 * it searches, a cancellable scanning dialog runs on a background thread, and closing that dialog
 * sets a flag the polling loop checks. When a different working URL is found, it is written back
 * to the shared configuration and the caller is told to restart.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.Xml;

using UWS.Configuration;
using SilentPrintLicence;
using SilentPrintConfiguration;
using Alerts;
using SilentPrintTracer;


namespace SilentPrintSystemTray
{
    public class ExtendedWebClient : WebClient
    {
        
        /// <summary>
        /// Milliseconds applied to each WebRequest this client creates; it is set from
        /// configuration during construction.
        /// </summary>
        public int Timeout { get; set; }

        public ExtendedWebClient()
            : this( 2000 ) { }

        /// <summary>
        /// Timeout is taken from the ClientTimeout configuration entry through GetTimeOut. A
        /// missing or non-numeric entry makes construction throw MissingConfigurationException.
        /// </summary>
        public ExtendedWebClient( int timeout )
        {
            this.Timeout = GetTimeOut();
        }

        /// <summary>
        /// WebClient calls this for each request, so copying Timeout here makes DownloadData give
        /// up after that many milliseconds.
        /// </summary>
        protected override WebRequest GetWebRequest( Uri address )
        {
            var webRequest = base.GetWebRequest( address );

            if( webRequest != null )
            {
                webRequest.Timeout = this.Timeout;
            }

            return webRequest;
        }

        private int GetTimeOut()
        {
            int nTimeout = 2000;

            try
            {
                nTimeout = Convert.ToInt32(Program.SPConfig["ClientTimeout"].ToString());
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Program.MissingConfigurationException("Unable to extract a valid value for ClientTimeout within the configuration file", null);
            }

            Tracer.Trace("Returned = " + nTimeout.ToString());

            return nTimeout;
        }
    }

    public class TrayPortFinder
    {
        /// <summary>
        /// Created on the worker thread by ShowInitialiseSplash; while it is still null, each
        /// port-search pass starts another worker.
        /// </summary>
        private Scanning scanSplash;
        /// <summary>
        /// Prevents a second dialog when several workers start before scanSplash has been assigned.
        /// </summary>
        private Boolean bSplashRunning;
        /// <summary>
        /// Set when the dialog closes; FindServicePort's loop stops at its next condition check.
        /// </summary>
        private Boolean bCancelPolling;

        /// <summary>
        /// Copied from FindServicePort's bShowDialogue; when false, the dialog is created but never
        /// shown, which still stops further workers.
        /// </summary>
        private Boolean bShowSplash = true;

        /// <summary>
        /// Address currently being probed. FindServicePort updates it only after the dialog exists,
        /// whereas Program.pi.strAddressToCheck is updated on every search step.
        /// </summary>
        public String strAddressToCheck = "";

        public TrayPortFinder() { }

        /// <summary>
        /// Performs a single handshake against strURL, with the page name appended directly. Any
        /// failure, including an unrecognised reply, leaves bServiceLocated false.
        /// </summary>
        public TrayPortFinder(String strURL, ref Boolean bServiceLocated)
        {
            try
            {
                String strResponse = "";

                try
                {
                    strResponse = TestGetWebResponse(strURL + "http_func_handshake");
                    bServiceLocated = CheckForServiceResponse(strResponse);
                }
                catch (Exception ex)
                {
                    bServiceLocated = false;
                    Tracer.Error(ex);
                }
            }
            catch (Exception ex)
            {
                bServiceLocated = false;
                Tracer.Error(ex);
            }
        }


        /// <summary>
        /// Returns true once a handshake succeeds, trying at most 25 URLs. On success at a URL
        /// other than Program.Configuration.SPServiceIP, it stores that URL and sets strFinalURL
        /// and bRestart. If the working URL equals the configured one, neither ref argument is
        /// changed.
        /// </summary>
        public Boolean FindServicePort(String strIPAddress, ref Boolean bRestart, ref String strFinalURL, Boolean bShowDialogue)
        {
            bShowSplash = bShowDialogue;

            Tracer.Trace("IP address = " + strIPAddress);

            Boolean bFoundPort = false;
            Boolean bSearchPorts = false;
            String strStrippedIP = "";
            String strResponse = "";
            String strURL = "";
            int nLastFibNumber1 = 0;
            int nLastFibNumber2 = 1;

            strStrippedIP = strIPAddress.Replace("http://", "");
            strStrippedIP = strStrippedIP.Replace("/", "");
            int nPortIndex = strStrippedIP.LastIndexOf(":");
            if (nPortIndex > -1)
            {
                strStrippedIP = strStrippedIP.Substring(0, nPortIndex);
            }

            Tracer.Trace("Stripped address = " + strStrippedIP);

            try
            {
                bCancelPolling = false;
                int nLoop = 0;

                // Each pass probes one URL. An unreachable URL still uses up one of the 25 passes.
                while((!bFoundPort) && (nLoop < 25) && (!bCancelPolling))
                {
                    try
                    {
                        // Runs on every pass; once the address has been rewritten to localhost,
                        // the check returns at once.
                        CheckForLocalhost(ref strIPAddress, ref strStrippedIP);

                        //first check the default port number... if it's not there, do a find port
                        if ((nLoop == 0) && (nPortIndex > -1))
                        {
                            // Makes sure the handshake page name lands after a slash.
                            if (strIPAddress.Substring(strIPAddress.Length - 1, 1) != @"/")
                            {
                                strIPAddress += @"/";
                            }
                            strURL = strIPAddress;
                            Tracer.Trace("Attempting to contact " + strURL);
                            strResponse = TestGetWebResponse(strURL + "http_func_handshake");
                            if (!String.IsNullOrEmpty(strResponse))
                            {
                                bFoundPort = CheckForServiceResponse(strResponse);
                            }
                        }
                        else
                        {
                            // With no port given, the first pass lands here while bSearchPorts is
                            // false, so 7183 is tried. Later passes use Fibonacci offsets from
                            // 7183: 7184, 7185, 7186, 7188, 7191, 7196 and so on.
                            strURL = @"http://" + strStrippedIP + ":" + (bSearchPorts ? ReturnNewPortNumber(ref nLastFibNumber1, ref nLastFibNumber2).ToString() : "7183") + @"/";

                            //here we are going to set a property that allows routines to tell the user that port mode is underway
                            Program.pi.strAddressToCheck = strURL;

                            bSearchPorts = true;

                            // scanSplash is assigned on the worker thread, so it may still be null
                            // on the next pass and start another worker; bSplashRunning stops a
                            // second dialog.
                            if ((scanSplash == null) && (bSearchPorts != false))
                            {
                                BackgroundWorker backGroundThread = new BackgroundWorker();
                                backGroundThread.DoWork += new DoWorkEventHandler(ShowInitialiseSplash);
                                backGroundThread.RunWorkerAsync();
                            }
                            else
                            {
                                strAddressToCheck = strURL;
                            }

                            Tracer.Trace("Attempting to contact " + strURL);
                            strResponse = TestGetWebResponse(strURL + "http_func_handshake");
                            if (!String.IsNullOrEmpty(strResponse))
                            {
                                bFoundPort = CheckForServiceResponse(strResponse);
                            }
                        }
                        
                        // Only a URL that differs from the stored one is written back, and the
                        // updated configuration is also pushed to Program.SPLicence.
                        if ((bFoundPort) && (strURL != Program.Configuration.SPServiceIP))
                        {
                            try
                            {
                                Program.Configuration.SPServiceIP = strURL;
                                Tracer.Trace("Updating the configuration file with new port information - " + strURL);
                                Program.SPConfig["SPServiceIP"] = strURL;
                                Program.SPLicence.SPConfig = Program.SPConfig;
                                strFinalURL = strURL;
                                bRestart = true;
                                Tracer.Trace("bRestart = " + bRestart);
                                Tracer.Trace("Configuration file successfully updated");
                            }
                            catch (Exception x)
                            {
                                Tracer.Error(x);
                                throw new Program.UpdateConfigurationException("It has not been possible to update the SilentPrint port information within the configuration file.\n\nThis error is most likely to be caused by a user permissions issue.\n\nPlease run the software as administrator once to attempt to resolve the issue.", null);
                            }
                        }
                    }
                    catch (Program.UpdateConfigurationException ex)
                    {
                        Tracer.Error(ex);
                        throw new Program.UpdateConfigurationException(ex.Message, ex.InnerException);
                    }
                    catch (Program.WebResponseException)
                    {
                        // continue still runs the finally block, so the attempt is counted, but
                        // the Final Url trace is skipped.
                        continue;
                    }
                    finally
                    {
                        nLoop++;
                    }
                    Tracer.Trace("Final Url = " + strFinalURL);
                }
            }
            catch (Program.UpdateConfigurationException ex)
            {
                Tracer.Error(ex);
                throw new Program.UpdateConfigurationException(ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                // Other failures escape the loop here and are rethrown as a plain Exception that
                // keeps the message. These include a missing ClientTimeout entry when the web
                // client is built.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Clears the search flag on Program.pi whether the search succeeded, failed or
                // threw.
                Program.pi.bSearchPorts = false;
            }

            return bFoundPort;
        }

        private Boolean CheckForLocalhost(ref String strIPAddress, ref String strStippedAddress)
        {
            Boolean bLocalHost = false;

            try
            {
                if (strIPAddress.LastIndexOf("localhost") != -1)
                {
                    return true;
                }

                IPHostEntry ihe = Dns.GetHostEntry(Dns.GetHostName());
                IPAddress[] ips = ihe.AddressList;
                IPAddress ip = null;
                foreach (IPAddress address in ips)
                {
                    if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip = address;
                        break;
                    }
                }
                if ((ip != null) && (strStippedAddress.Trim() == ip.ToString()))
                {
                    bLocalHost = true;
                }

                //now replace the IP adress, with localhost;
                if (bLocalHost)
                {
                    strIPAddress = strIPAddress.Replace(strStippedAddress, "localhost");
                    strStippedAddress = strStippedAddress.Replace(strStippedAddress, "localhost");
                }

                Tracer.Trace("Returned: localhost = " + bLocalHost);

                return bLocalHost;
            }
            catch (Exception x)
            {
                throw new Exception(x.Message, x.InnerException);
            }
        }

        /// <summary>
        /// Runs on a BackgroundWorker thread. ShowDialog blocks that thread until the dialog
        /// closes, and closing it triggers cancelPolling.
        /// </summary>
        private void ShowInitialiseSplash(Object sender, DoWorkEventArgs e)
        {
            if (!bSplashRunning)
            {
                bSplashRunning = true;
                TrayPortFinder tpf = this;
                scanSplash = new Scanning(ref tpf);
                scanSplash.FormClosing += new FormClosingEventHandler(cancelPolling);

                if (bShowSplash)
                {
                    scanSplash.ShowDialog();
                }
            }
        }

        private void cancelPolling(Object sender, FormClosingEventArgs e)
        {
            bCancelPolling = true;
        }


        /// <summary>
        /// Returns true for any of these root-element cases: a name attribute of "client service
        /// handshake" (value compared case-insensitively), an error root whose text contains the
        /// version message, the non-local-access text, or a busy root. Unparseable XML is logged
        /// and yields false.
        /// </summary>
        private Boolean CheckForServiceResponse(String strResponse)
        {
            Boolean bResponse = false;

            try
            {
                Tracer.Trace("Checking the following response: " + strResponse);
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, external resources referenced by the reply are not fetched
                // during parsing.
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(strResponse);
                XmlNode node = xmldoc.DocumentElement;

                foreach (XmlAttribute x in node.Attributes)
                {
                    if ((x.Name == "name") && (x.Value.ToLower() == "client service handshake"))
                    {
                        bResponse = true;
                        break;
                    }
                }
                
                if ((node != null) && ((node.Name.ToLower() == "error") && (node.InnerText.LastIndexOf("This version of the service") != -1)))
                {
                    bResponse = true;
                }

                if (!bResponse)
                {
                    if ((node != null) && (node.InnerText == "Non-local access to service prohibited."))
                    {
                        bResponse = true;
                    }
                    if ((node != null) && (node.Name.ToLower() == "busy"))
                    {
                        bResponse = true;
                    }
                }

            }
            catch (Program.NonLocalAccessException ex)
            {
                Tracer.Error(ex);
                throw new Program.NonLocalAccessException(ex.Message, null);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                bResponse = false;
            }

            Tracer.Trace("Returned = " + bResponse);

            return bResponse;
        }

        /// <summary>
        /// Advances a Fibonacci pair and returns 7183 plus their sum. Starting from (0,1) it gives
        /// 7184 and leaves (1,1), then 7185 with (1,2), then 7186 with (2,3).
        /// </summary>
        private int ReturnNewPortNumber(ref int nLastFib1, ref int nLastFib2)
        {
            int nPort = 7183;
            int nNewPortNumber = 0;

            try
            {
                //Hey! Maths was fun!
                Tracer.Trace("Returning new port number - Last Fib1 = " + nLastFib1.ToString() + ", Last Fib2 = " + nLastFib2.ToString());
                nNewPortNumber = nPort + (nLastFib1 + nLastFib2);
                nLastFib1 = nLastFib2;
                // Subtracting the base recovers the sum, so nLastFib2 becomes the newest Fibonacci
                // number.
                nLastFib2 = nNewPortNumber - 7183;
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
            Tracer.Trace("Returned = " + nNewPortNumber.ToString());
            return nNewPortNumber;
        }

        /// <summary>
        /// Downloads the URL with the configured timeout and decodes the bytes as UTF-8. Any
        /// download failure, including a timeout, becomes a WebResponseException, which
        /// FindServicePort treats as a signal to move to the next URL.
        /// </summary>
        public String TestGetWebResponse(String strURL)
        {
            byte[] bResponse;
            String strReturn = "";

            // Built outside the try block, so a configuration error from the timeout lookup is not
            // turned into a WebResponseException.
            ExtendedWebClient wc = new ExtendedWebClient();

            try
            {
                bResponse = wc.DownloadData(strURL);

                UTF8Encoding objUTF8 = new UTF8Encoding();
                strReturn = objUTF8.GetString(bResponse);

            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Program.WebResponseException(ex.Message, ex.InnerException);
            }
            finally
            {
                wc.Dispose();
                bResponse = null;
            }

            return strReturn;
        }
    }
}
