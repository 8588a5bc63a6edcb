using System;
using System.Linq;
using MireTra.Agnostic.File;
using System.Threading;
using MireTra.Agnostic.Security;
using MireTra.Agnostic.Net;
using System.Xml.Linq;
using System.Security;

namespace MireTra.Agnostic.Licensing
{
    /// <summary>
    /// Represents an instance of a licence that is checked from a client.
    /// The client computer communicates with the licencing server over http to verify
    /// </summary>
    public class FAClientSideLicence : FALicence
    {
        /// <summary>
        /// Selects which worker method comms starts for a request.
        /// </summary>
        private enum FALicActivity
        {
            NOTHING,
            ACTIVATING,
            DEACTIVATING,
            FULL,
            HASH
        }

        /// <summary>
        /// The worker thread that will handle the communcation with the licencing servers
        /// </summary>
        private Thread tWorker = null;

        /// <summary>
        /// Message passed back from the server response
        /// </summary>
        private string sServMessage = "";

        /// <summary>
        /// Whether the last server response was received encrypted and decrypted successfully
        /// </summary>
        private bool bLastResponseDecrypted = false;

        public FAClientSideLicence(SecureString sProduct, SecureString sSharedSalt) : base(sProduct, sSharedSalt)
        {

        }

        public FAClientSideLicence(SecureString sProduct, SecureString sSharedSalt, bool bLoadPrint) : base(sProduct, sSharedSalt, bLoadPrint)
        {

        }

        public FAClientSideLicence(SecureString sProduct, char[] cSalt) : base(sProduct, cSalt)
        {

        }

        private void setServerMessage(string s)
        {
            sServMessage = s;
        }

        public string getServerMessage()
        {
            return sServMessage;
        }

        /// <summary>
        /// Check the validity of a licence
        /// If the expiry date has passed or it's time for a full check a full check is called,
        /// If it's time for a hash check it performs a hash check
        /// else the relevant licence status is set
        /// </summary>
        public void check()
        {
            // Whole days since DateTime.MinValue in UTC. It is compared with the expiry day and is
            // the dividend of both schedule checks below.
            int _dayOfLicence = daysFromTicks(DateTime.UtcNow.Ticks);

            // A full renew takes priority over a hash check. RECHECK is what a failed hash check
            // leaves behind, so the next call after one always does a full renew. A passed expiry
            // day also forces one. The modulo schedules a full check on every day number divisible
            // by getDayOfNextFullCheck: with 7, day 2816 * 7 = 19712 qualifies and 19713 does not.
            // A divisor of 0 throws DivideByZeroException.
            if (getLicenceStatus() == FALicenceStatus.RECHECK || getDayOfExpiry() < _dayOfLicence ||
                (_dayOfLicence % getDayOfNextFullCheck() == 0))
            {
                comms(FALicActivity.FULL);
            }
            else if (_dayOfLicence % getDayOfNextCheck() == 0)
            {
                // Reached only on days that are not full-check days, so a day divisible by both
                // intervals gets the full check.
                comms(FALicActivity.HASH);
            }
            else
            {
                // No server contact today. The stored authentication alone decides the status.
                if (getAuthentication() != "")
                    setLicenced();
                else
                    setUnlicenced();
            }
        }

        /// <summary>
        /// If the licence is unlicenced or has had an error, then a method is called which will communicate with server and try to activate
        /// </summary>
        public void activateLic()
        {
            // Only an UNLICENCED or ERROR licence can start activation. Calls in any other status
            // do nothing and return no indication.
            if (getLicenceStatus() == FALicenceStatus.UNLICENCED || getLicenceStatus() == FALicenceStatus.ERROR)
                comms(FALicActivity.ACTIVATING);

        }

        /// <summary>
        /// If the licence is licenced then a method is called which will communicate with server and try to deactivate
        /// </summary>
        public void deactivateLic()
        {
            // Only a LICENCED licence starts deactivation. Otherwise the call is ignored.
            if (getLicenceStatus() == FALicenceStatus.LICENCED)
                comms(FALicActivity.DEACTIVATING);

        }

        /// <summary>
        /// Communicate with the server via a POST using the provided XML Document
        /// Returns an XML Document that contains the response
        /// </summary>
        /// <param name="xTrans"></param>
        /// <returns></returns>
        private XDocument post(XDocument xTrans)
        {
            XDocument xReturn = null;

            // Reset before every request so hash() only trusts a reply that was decrypted during
            // this call.
            bLastResponseDecrypted = false;

            try
            {
                //Post to the server
                string sResponse = FAHttpWebRequest.post("http://127.0.0.1:7212/lic/", xTrans.ToString());

                try
                {
                    //Try and parse the response into XML, it will attempt to decrypt it first
                    xReturn = XDocument.Parse(FASecurityFunctions.decryptStringWithPassword(sResponse, getPC()));

                    bLastResponseDecrypted = true;
                }
                catch (Exception ex)
                {

                    //If the response contains the word message, then the response was sent un-encrypted and therefore there
                    //was an error somewhere

                    if (sResponse.Contains("<message>"))
                    {
                        //Parse it
                        XDocument xt = XDocument.Parse(sResponse);

                        //And throw an exception with the message
                        throw new Exception(xt.Root.Element("message").Value);
                    }
                    else
                    {
                        //else it's something different - rethrow it
                        throw ex;
                    }
                }

            }
            catch (Exception e)
            {
                // Every failure becomes a document shaped
                // <return><message>text</message></return>. Callers therefore never get null or an
                // exception, and they tell success from failure by which child elements are
                // present.
                xReturn = new XDocument();

                XElement xe = new XElement("return");

                xe.Add(new XElement("message", e.Message));

                xReturn.Add(xe);
            }

            return xReturn;

        }

        /// <summary>
        /// Creates an XML document to send to the server
        /// </summary>
        /// <param name="xData">The data needed, i.e. the details of the licence</param>
        /// <param name="sCommand">The command that the server will understand</param>
        /// <returns>XDocument</returns>
        private XDocument comDocument(XElement xData, string sCommand)
        {

            XElement xPost = new XElement("post");


            //Build the returnable data with details for the server
            XElement xUser = new XElement("user", getEmail());
            // The product salt travels readable next to the encrypted data, so the server can pick
            // the product before decrypting.
            XElement xProduct = new XElement("product", FASecurityFunctions.SecureStringToString(getSalt()));

            // The caller's element is replaced by its encrypted string. Only command, product and
            // user are readable on the wire.
            xData = new XElement("data", FASecurityFunctions.encryptStringWithPassword(xData.ToString(), getPass()));

            string tD = FASecurityFunctions.decryptStringWithPassword(xData.Value, getPass());

            xPost.Add(new XElement("command", sCommand), xProduct, xUser, xData);

            return new XDocument(xPost);

        }

        /// <summary>
        /// When an action just needs a command with no other data, assemble it here
        /// </summary>
        /// <param name="sCommand">The command that the server will understand</param>
        /// <returns>XElement</returns>
        private XElement comElement(string sCommand)
        {
            XElement xReturn = new XElement("lic");

            XElement xCommand = new XElement("command", sCommand);


            xReturn.Add(xCommand);

            return xReturn;
        }

        /// <summary>
        /// In Separate Thread
        /// Tell the server about our licence, and update ours with the result
        /// </summary>
        /// <param name="s">Parameter passed by worker thread (unused)</param>
        private void full(object s)
        {
            try
            {
                //data
                XElement xData = new XElement("command");

                xData.Add(new XElement("data", exportLicenceDetails(getPass())));
                xData.Add(new XElement("product", FASecurityFunctions.SecureStringToString(getSalt())));

                XDocument xReturn = post(comDocument(xData, "renew"));

                // A "data" element means success. Its content is encrypted with getPass() and
                // replaces the local licence details before the status changes.
                if (xReturn.Root.Element("data") != null)
                {
                    importDetails(FASecurityFunctions.decryptStringWithPassword(xReturn.Root.Element("data").Value, getPass()),
                        FASecurityFunctions.SecureStringToString(getPass()));

                    setLicenced();
                }
                else
                {
                    setServerMessage(xReturn.Root.Element("message").Value);

                    setErrored();
                }
            }
            finally
            {
                // Cleared in finally so that comms can start another worker even when this one
                // threw.
                tWorker = null;
            }
        }

        /// <summary>
        /// In Seperate Thread
        /// Ask the server to check our licence using the hash method
        /// </summary>
        /// <param name="s">Parameter passed by worker thread (unused)</param>
        private void hash(object s)
        {

            try
            {
                //data
                XElement xData = new XElement("command");

                //hash
                xData.Add(new XElement("user", getEmail()));

                // The hash check sends only a SHA-256 of the exported details, never the details
                // themselves.
                xData.Add(new XElement("hash", FASecurityFunctions.stringToSHA256String_Unicode(exportLicenceDetails(getPass()))));
                xData.Add(new XElement("auth", getAuthentication()));

                XDocument xRet = post(comDocument(xData, "check"));

                if (xRet.Root.Element("message") != null)
                {
                    // "ok" is accepted case-insensitively, but only from a decrypted reply. An
                    // unencrypted "ok", or any other message, sets RECHECK, which forces a full
                    // renew on the next check().
                    if (bLastResponseDecrypted && xRet.Root.Element("message").Value.ToLower() == "ok")
                        setLicenced();
                    else
                    {
                        setServerMessage(xRet.Root.Element("message").Value);

                        setRecheck();
                    }
                }
                else
                    setErrored();
            }
            finally
            {
                tWorker = null;
            }
        }

        /// <summary>
        /// In Seperate Thread
        /// Process an activation by sending this computers details to the server,
        /// If it accepts the activation and returns OK then we can move to licenced
        /// </summary>
        /// <param name="s">Parameter passed by worker thread (unused)</param>
        private void act(object s)
        {
            try
            {
                //data
                XElement xData = new XElement("command");

                //Data is the details of the Remote computer (this) - in the first activation
                //it will be freshly created
                xData.Add(new XElement("data", exportLicenceDetails(getPass())));
                xData.Add(new XElement("product", FASecurityFunctions.SecureStringToString(getSalt())));
                xData.Add(new XElement("user", getEmail()));
                
                XDocument xReturn = post(comDocument(xData, "activate"));

                if (xReturn.Root.Element("data") != null)
                {
                    importDetails(FASecurityFunctions.decryptStringWithPassword(xReturn.Root.Element("data").Value, getPass()),
                        FASecurityFunctions.SecureStringToString(getPass()));

                    setLicenced();
                }
                else
                {
                    setServerMessage(xReturn.Root.Element("message").Value);

                    setErrored();
                }

            }
            finally
            {
                tWorker = null;
            }
        }

        /// <summary>
        /// In Separate Thread
        /// </summary>
        /// <param name="s">Parameter passed by worker thread (unused)</param>
        private void deact(object s)
        {
            try
            {
                //data
                XElement xData = new XElement("command");

                xData.Add(new XElement("data", exportLicenceDetails(getPass())));
                xData.Add(new XElement("product", FASecurityFunctions.SecureStringToString(getSalt())));

                XDocument xReturn = post(comDocument(xData, "deactivate"));

                if (xReturn.Root.Element("data") != null)
                {
                    importDetails(FASecurityFunctions.decryptStringWithPassword(xReturn.Root.Element("data").Value, getPass()),
                        FASecurityFunctions.SecureStringToString(getPass()));

                    // A successful deactivation still imports the server's details, then leaves
                    // the status UNLICENCED.
                    setUnlicenced();
                }
                else
                {
                    setServerMessage(xReturn.Root.Element("message").Value);

                    setErrored();
                }
            }
            finally
            {
                tWorker = null;
            }
        }

        /// <summary>
        /// Generate a command to the server, start a thread to talk and get a respond
        /// </summary>
        /// <param name="eCommand"></param>
        private void comms(FALicActivity eCommand)
        {

            // Only one worker runs at a time. A request made while one is running is dropped, not
            // queued. The status moves to CHECKING before the thread starts so callers see it
            // straight away.
            if (tWorker == null)
            {
                //Flag that a background check has started
                setChecking();

                switch (eCommand)
                {
                    case FALicActivity.FULL:
                        tWorker = new Thread(new ParameterizedThreadStart(full));
                        break;
                    case FALicActivity.HASH:
                        tWorker = new Thread(new ParameterizedThreadStart(hash));
                        break;
                    case FALicActivity.ACTIVATING:
                        tWorker = new Thread(new ParameterizedThreadStart(act));
                        break;
                    case FALicActivity.DEACTIVATING:
                        tWorker = new Thread(new ParameterizedThreadStart(deact));
                        break;
                }
                tWorker.Name = "T: Checking";

                // Returns at once. The outcome only shows later, through the status the worker
                // sets.
                tWorker.Start();

            }
        }
    }
}
