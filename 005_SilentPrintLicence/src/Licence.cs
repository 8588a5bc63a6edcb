/*
 * Queries the SilentPrint service over HTTP for this installation's licence state and keeps the
 * parsed result in public fields that hold status text, a numeric ID, a message and a colour.
 * Every request goes through GetWebResponse, which builds the URL from the configured SPServiceIP
 * plus a function name, returns the response text, and throws WebResponseException when the XML
 * carries an error or message element. GetLicenceStatus resets the fields, then maps the status,
 * message, error, email and expiry elements onto them. The constructor runs it once, and
 * ActivateSilentPrint and DeactivateSilentPrint run it again after a successful call.
 * SetCredentials first fetches a temporary password, then posts the credentials processed with it.
 */
using System;
using System.Net;
using System.Text;
using System.Xml;
using SilentPrintTracer;
using SilentPrintConfiguration;
using MireTra.Agnostic.Security;

namespace SilentPrintLicence
{
    public class Licence
    {
        #region Class Variables and Properties

        /// <summary>
        /// Read by GetWebResponse for the SPServiceIP base address, so it must be set before any
        /// request; the constructor assigns it before its first status fetch.
        /// </summary>
        public SilentPrintConfigurationFile SPConfig;

        /// <summary>
        /// Set from the status element: 1 to 8 for recognised text, and 0 after a reset, for an
        /// empty status, or for unrecognised text, which is only traced.
        /// </summary>
        public int nLicenceStatusID { get; set; }
        public string sLicenceStatusDescription = "Undetermined";
        /// <summary>
        /// Display colour: this hex value for undetermined and in-progress states, red for
        /// unlicenced, expired, error or empty status, and green when licenced.
        /// </summary>
        public string sStatusColor = "#FCA80E";
        public string sLicenceMessage { get; set; } 
        public string sErrorMessage { get; set; }
        public string sEmailAddress { get; set; }
        /// <summary>
        /// DateTime.MinValue after a reset, and it stays so when the expiry element is missing,
        /// empty or cannot be parsed.
        /// </summary>
        public DateTime ExpiryDate { get; set; }
        /// <summary>
        /// Updated on every GetLicenceStatus call, including one that failed, so it records the
        /// attempt rather than a successful read.
        /// </summary>
        public DateTime LastChecked { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// The constructor makes a network round-trip. GetLicenceStatus logs rather than throws
        /// when its request or parse fails, so construction still succeeds, with reset field
        /// values, when the service cannot be reached.
        /// </summary>
        public Licence(SilentPrintConfigurationFile _SPConfig)
        {
            SPConfig = _SPConfig;
            //Get the status from the web.
            GetLicenceStatus();
        }

        #endregion

        #region Public Functions

        public void GetLicenceStatus()
        {
            try
            {
                // Clearing first means a failed fetch leaves default values instead of the
                // previous check's results, and any element missing from the response keeps its
                // default.
                ResetMyProperties();
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities that
                // the service response names.
                xmlDoc.XmlResolver = null;
                // GetWebResponse returns an empty string on a network failure, and LoadXml then
                // throws, which lands in the catch below with the reset values kept.
                xmlDoc.LoadXml(GetWebResponse("http_func_licence_check"));

                //Parse
                foreach (XmlNode xmlNode in xmlDoc.DocumentElement)
                {
                    // Element names are matched case-insensitively and later elements override
                    // earlier ones, so a status element that follows a message element replaces
                    // the message that element set.
                    switch (xmlNode.Name.ToLower())
                    {
                        case "status":
                            //Set the status object
                            if (!string.IsNullOrEmpty(xmlNode.InnerText))
                            {
                                // Example: status text Licenced lowers to licenced, giving ID 2,
                                // the licensed message and green, while sLicenceStatusDescription
                                // keeps the original casing.
                                switch (xmlNode.InnerText.ToLower())
                                {
                                    case "unlicenced":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 1;
                                        sLicenceMessage = "This installation is running in trial mode and so will include a watermark on all output.";
                                        sStatusColor = "red";
                                        break;
                                    case "licenced":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 2;
                                        sLicenceMessage = "This installation is licenced.";
                                        sStatusColor = "green";
                                        break;
                                    case "loading":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 3;
                                        sLicenceMessage = "The service is determining the licence status of this installation.";
                                        sStatusColor = "#FCA80E";
                                        break;
                                    case "activating":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 4;
                                        sLicenceMessage = "The service is currently attempting to activate this installation.";
                                        sStatusColor = "#FCA80E";
                                        break;
                                    case "deactivating":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 5;
                                        sLicenceMessage = "The service is currently attempting to de-activate this installation.";
                                        sStatusColor = "#FCA80E";
                                        break;
                                    case "expired":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 6;
                                        sStatusColor = "red";
                                        sLicenceMessage = "This installation is running in trial mode and so will include a watermark on all output.";
                                        break;
                                    case "error":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 7;
                                        sLicenceMessage = "An error has occurred when determining the licence status of this installation.";
                                        sStatusColor = "red";
                                        break;
                                    case "checking":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 8;
                                        sLicenceMessage = "The service is determining the licence status of this installation.";
                                        sStatusColor = "#FCA80E";
                                        break;
                                    case "recheck":
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        nLicenceStatusID = 8;
                                        sLicenceMessage = "The service is determining the licence status of this installation.";
                                        sStatusColor = "#FCA80E";
                                        break;
                                    // Unknown text is kept as the description, but the ID, message
                                    // and colour keep their reset values of 0, empty and the
                                    // default hex colour.
                                    default:
                                        sLicenceStatusDescription = xmlNode.InnerText;
                                        Tracer.Trace("Unexpected licence status returned from the service: " + xmlNode.InnerText);
                                        break;
                                }
                            }
                            else
                            {
                                // An empty status element sets ID 0 explicitly and reports that
                                // the status could not be identified.
                                nLicenceStatusID = 0;
                                sStatusColor = "red";
                                sLicenceMessage = "It has not been possible to identify the licence status of this installation";
                            }
                            break;
                        case "message":
                            // This depends on element order: the text goes to sErrorMessage only
                            // if status was already parsed as error (ID 7), and otherwise it
                            // replaces the status message. GetWebResponse throws on a non-empty
                            // message element unless its text contains the licence-compatibility
                            // phrase, so only such text reaches this point.
                            if (!string.IsNullOrEmpty(xmlNode.InnerText) && nLicenceStatusID != 7)
                                sLicenceMessage = xmlNode.InnerText;
                            else if (!string.IsNullOrEmpty(xmlNode.InnerText))
                                sErrorMessage = xmlNode.InnerText;
                            break;
                        // As with message, a non-empty error element reaches this point only when
                        // its text contains the licence-compatibility phrase.
                        case "error":
                            if (!string.IsNullOrEmpty(xmlNode.InnerText))
                                sErrorMessage = xmlNode.InnerText;
                            break;
                        case "email":
                            // A placeholder value of unlicenceduser, in any casing, is ignored, so
                            // sEmailAddress stays empty.
                            if (!string.IsNullOrEmpty(xmlNode.InnerText) && xmlNode.InnerText.ToLower() != "unlicenceduser")
                                sEmailAddress = xmlNode.InnerText;
                            break;
                        case "expiry":
                            if (!string.IsNullOrEmpty(xmlNode.InnerText))
                            {
                                try
                                {
                                    // Parsed with the current culture's date format. A failure is
                                    // logged and leaves ExpiryDate at DateTime.MinValue without
                                    // abandoning the rest of the parse.
                                    ExpiryDate = Convert.ToDateTime(xmlNode.InnerText);
                                }
                                catch (Exception e)
                                {
                                    Tracer.Error(e);
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed. Fields set from elements before the failure
                // keep their new values, and the rest keep their reset values.
                Tracer.Error(e);
            }
            finally
            {
                //Assume that the web data has been successfully retrieved.  If it has not the fields will not be set.
                LastChecked = System.DateTime.Now;
            }
            Tracer.Trace("LicenceStatusDescription = " + sLicenceStatusDescription + ", LicenceStatusID = " + nLicenceStatusID.ToString() + ", sLicenceMessage = " + sLicenceMessage + ", StatusColor = " + sStatusColor + ", Email = " + sEmailAddress + ", Expiry = " + ExpiryDate.ToShortDateString());
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Restores the same defaults that the field initialisers give for description and colour,
        /// plus empty strings for message, error and email and DateTime.MinValue for expiry.
        /// </summary>
        private void ResetMyProperties()
        {
            nLicenceStatusID = 0;
            sLicenceStatusDescription = "Undetermined";
            sStatusColor = "#FCA80E";
            sLicenceMessage = "";
            sErrorMessage = "";
            sEmailAddress = "";
            ExpiryDate = DateTime.MinValue;
        }

        /// <summary>
        /// Asks the service for a temporary password that SetCredentials uses. It returns the text
        /// of the first non-empty result element, or an empty string when there is none or any step
        /// fails.
        /// </summary>
        private string GetTemporaryPassword()
        {
            Tracer.Trace("()");
            string sResponse = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(GetWebResponse("http_func_get_temp_password_lic"));
                if (xmlDoc.ChildNodes != null && xmlDoc.ChildNodes.Count > 0)
                {
                    foreach (XmlNode xn in xmlDoc.DocumentElement)
                    {
                        if (xn.Name.ToLower() == "result" && !string.IsNullOrEmpty(xn.InnerText))
                        {
                            sResponse = xn.InnerText;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                sResponse = "";
            }
            // Only a mask showing whether a value came back is logged, never the value itself.
            Tracer.Trace("Returned = " + (string.IsNullOrEmpty(sResponse) ? "" : "********"));
            return sResponse;
        }

        /// <summary>
        /// Joins email and password with ::: and passes them, together with a freshly fetched
        /// temporary password, to FASecurityFunctions.encryptStringWithPassword, then posts the
        /// output to the set-credentials function. Every failure, including the
        /// LicenceCredentialsException raised for an error element, reaches the caller as a plain
        /// Exception carrying the same message and the original's inner exception. No status
        /// refresh follows.
        /// </summary>
        public void SetCredentials(string email, string password)
        {
            Tracer.Trace("Setting Credentials - Email = " + email);
            string sMessage = "";
            try
            {
                // The temporary password comes from a separate request before the upload. Counting
                // GetWebResponse's download before its upload, setting credentials makes three
                // HTTP requests.
                sMessage = FASecurityFunctions.encryptStringWithPassword(email + ":::" + password, GetTemporaryPassword());
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(GetWebResponse("http_func_set_credentials", true, sMessage));
                if (xmlDoc.ChildNodes != null && xmlDoc.ChildNodes.Count > 0)
                {
                    foreach (XmlNode xn in xmlDoc.DocumentElement)
                    {
                        if (xn.Name.ToLower() == "error" && !string.IsNullOrEmpty(xn.InnerText))
                        {
                            throw new LicenceCredentialsException(xn.InnerText);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Requests activation and treats a non-empty error element as failure. It then refreshes
        /// the cached fields through GetLicenceStatus. Failures are logged and rethrown as a plain
        /// Exception with the original message and inner exception, so callers receive Exception
        /// rather than LicenceException or WebResponseException.
        /// </summary>
        public void ActivateSilentPrint()
        {
            Tracer.Trace("()");
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(GetWebResponse("http_func_licence_activate"));
                if (xmlDoc.ChildNodes != null && xmlDoc.ChildNodes.Count > 0)
                {
                    foreach (XmlNode xn in xmlDoc.DocumentElement)
                    {
                        if (xn.Name.ToLower() == "error" && !string.IsNullOrEmpty(xn.InnerText))
                        {
                            throw new LicenceException(xn.InnerText);
                        }
                    }
                }
                else
                    throw new LicenceException("No response was received from the service");
                // This runs only when no error element was found. A failure during the refresh is
                // logged inside GetLicenceStatus and does not make activation throw.
                GetLicenceStatus();
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Mirrors ActivateSilentPrint for the deactivate function, including the status refresh
        /// and the rewrapping of every failure as a plain Exception.
        /// </summary>
        public void DeactivateSilentPrint()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(GetWebResponse("http_func_licence_deactivate"));
                if (xmlDoc.ChildNodes != null && xmlDoc.ChildNodes.Count > 0)
                {
                    foreach (XmlNode xn in xmlDoc.DocumentElement)
                    {
                        if (xn.Name.ToLower() == "error" && !string.IsNullOrEmpty(xn.InnerText))
                        {
                            throw new LicenceException(xn.InnerText);
                        }
                    }
                }
                else
                    throw new LicenceException("No response was received from the service");
                GetLicenceStatus();
            }
            catch (Exception e)
            {
                Tracer.Error(e);
                throw new Exception(e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Fetches the response for a service function and screens it for error or message
        /// elements. The URL is the SPServiceIP setting with strFunction appended directly. When
        /// bUpload is true, the downloaded bytes are discarded and the text returned by posting
        /// sPostData to the same URL is used instead. Network and other request failures return an
        /// empty string. An empty response, or one whose error or message element is non-empty and
        /// lacks the licence-compatibility phrase, raises WebResponseException.
        /// </summary>
        private string GetWebResponse (string strFunction, bool bUpload =false, string sPostData = null)
        {
            Tracer.Trace("GetWebReponse - Function=" + strFunction);
            WebClient wc = new WebClient();
            byte[] bPostingData;
            UTF8Encoding utf8 = new UTF8Encoding();
            string sURL = "";
            string strBuffer = "";
            try
            {
                //Get URL
                sURL = SPConfig["SPServiceIP"] + strFunction; 
                //Call the service
                bPostingData = wc.DownloadData(sURL);
                utf8 = new UTF8Encoding();
                // parse the response
                if(!bUpload)
                    strBuffer = utf8.GetString(bPostingData);
                else
                    strBuffer = wc.UploadString(sURL, sPostData);

                // An empty body counts as no response and is rethrown by the outer
                // WebResponseException handler rather than returned as an empty string.
                if (strBuffer.Length < 1)
                    throw new WebResponseException("No response received from the SilentPrint service");

                //Check for an error
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(strBuffer);
                    foreach (XmlNode xn in xmlDoc.DocumentElement.ChildNodes)
                    {
                        // Elements whose text contains this phrase skip both checks, so such a
                        // response is returned to the caller to read.
                        if (xn.InnerText.IndexOf("is not compatible with the licence on this machine") <= -1)
                        {
                            if (xn.Name.ToLower() == "error" && !string.IsNullOrEmpty(xn.InnerText))
                            {
                                throw new WebResponseException(xmlDoc.DocumentElement["error"].InnerText);
                            }
                            if (xn.Name.ToLower() == "message" && !string.IsNullOrEmpty(xn.InnerText))
                            {
                                throw new WebResponseException(xmlDoc.DocumentElement["message"].InnerText);
                            }
                        }
                    }
                }
                catch (WebResponseException we)
                {
                    Tracer.Error(we);
                    throw new WebResponseException(we.Message, we.InnerException);
                }
                catch
                {
                    //Parsing of the XML to get the error element failed 
                    //Silently ignore as this invalid XML is fairly common!
                }
            }
            catch (WebResponseException we)
            {
                Tracer.Error(we);
                throw new WebResponseException(we.Message, we.InnerException);
            }
            catch (Exception e)
            {
                // Other failures, such as those from the web requests, are logged and turned into
                // an empty return, which makes the callers' LoadXml throw.
                Tracer.Error(e);
                strBuffer = "";
            }
            finally
            {
                // Disposes the WebClient on every path, including those that throw.
                if (wc != null)
                    wc.Dispose();
                bPostingData = null;
                utf8 = null;
            }
            //Return the string
            return strBuffer;
        }

        #endregion
        
    }
}
