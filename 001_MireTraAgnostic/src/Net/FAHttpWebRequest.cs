/*
 * Sends a string as an HTTP POST body and returns the response text, and separately probes an HTTP
 * endpoint on a background thread. FAFriendlyPortScanner requests host:port/function over http
 * inside OnDoWork and keeps the response only if it parses as XML with content.
 * FAFriendlyPortFinder lets that request run first, then checks the response's name elements
 * against a list of accepted types. Start either one with RunWorkerAsync, and read getResult or
 * isMatch once isFinished is true.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.ComponentModel;
using Microsoft.VisualBasic;
using System.Xml.Linq;
using MireTra.Agnostic.Lang;
using MireTra.Agnostic.File;
using MireTra.Agnostic.Logging;
using MireTra.Agnostic.Proc;

namespace MireTra.Agnostic.Net
{
    public class FAHttpWebRequest
    {
        /// <summary>
        /// Encodes the body as ASCII, so any non-ASCII character becomes "?", and sets
        /// ContentLength to the byte count before the request stream is opened. The response body
        /// is decoded with Encoding.Default, and errors from the request or response propagate to
        /// the caller.
        /// </summary>
        public static string post(string url, string xmlPost, WebProxy wProxy = null)
        {
            string post = xmlPost;
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.Method = "POST";
            if (wProxy != null) req.Proxy = wProxy;

            byte[] postBytes = System.Text.Encoding.ASCII.GetBytes(post);
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = postBytes.Length;
            Stream requestStream = req.GetRequestStream();
            requestStream.Write(postBytes, 0, postBytes.Length);
            requestStream.Close();

            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            Stream responseStream = response.GetResponseStream();
            StreamReader sr = new StreamReader(responseStream, System.Text.Encoding.Default);
            var responseX = sr.ReadToEnd();

            sr.Close();
            responseStream.Close();
            response.Close();
            return responseX;
        }
    }

    /// <summary>
    /// The defaults probe localhost on port 7183 with a 100 ms timeout.
    /// </summary>
    public class FAFriendlyPortScanner : BackgroundWorker
    {
        private string sHost = "";
        private string sFunc = "";
        private int iPort = 7183;
        private int iTimeout = 100; // in ms
        private XDocument xResult = null;
        private bool bComplete = false;

        public void setHost(string f) { sHost = f; }
        public string getHost() { return sHost; }
        public void setFunction(string f) { sFunc = f; }
        public string getFunction() { return sFunc; }
        public void setResult(XDocument f) { xResult = f; }
        public XDocument getResult() { return xResult; }
        public bool isFinished() { return bComplete; }
        public void setPort(int f) { iPort = f; }
        public int getPort() { return iPort; }
        public void setTimeout(int f) { iTimeout = f; }
        public int getTimeout() { return iTimeout; }

        public FAFriendlyPortScanner(
            string host = "localhost",
            string handshakeFunctionName = "http_func_handshake",
            int port = 7183,
            int timeout = 100) 
        {
            setHost(host); 
            setFunction(handshakeFunctionName); 
            setPort(port);
            setTimeout(timeout);
        }
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            
            using (FAWebClient aClient = new FAWebClient(60000))
            {
                aClient.setTimeout(getTimeout());
                string s = "";
                if (!getHost().StartsWith("http://")) s += "http://"; // just in case user entered a bad address for host
                s += getHost() + @":" + getPort() + @"/" + getFunction();

                XDocument xResp = null;
                try
                {
                    // Download and parse failures are swallowed, leaving the result as it was.
                    string sSource = aClient.DownloadString(s);
                    xResp = XDocument.Parse(sSource);
                }
                catch { }

                if (xResp != null && xResp.FirstNode != null) setResult(xResp);
            }
        }
        /// <summary>
        /// bComplete is set after the completion handlers have run, so those handlers still see
        /// isFinished as false.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
            bComplete = true;
        }

    }

    public class FAFriendlyPortFinder : FAFriendlyPortScanner
    {
        private string[] sFriendly;
        private bool bMatch = false;
        public void setFriendlyTypes(string[] f) { sFriendly = f; }
        public string[] getFriendlyTypes() { return sFriendly; }
        public bool isMatch() { return bMatch;  }

        public FAFriendlyPortFinder(
            string[] friendlyType,
            string host = "localhost",
            string handshakeFunctionName = "http_func_handshake",
            int port = 7183,
            int timeout = 100) : base(host, handshakeFunctionName, port, timeout) 
        {
            setFriendlyTypes(friendlyType);
        }
        /// <summary>
        /// Name elements directly under the root are compared with each accepted type, trimmed and
        /// case-insensitively, so " Agent" matches "agent". The break leaves only the inner loop,
        /// and bMatch is never reset to false.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
            XDocument d = getResult();
            if (d != null)
            {
                foreach (XElement x in d.Root.Elements(Languages.getTextLower(LANG.func_noun_name)))
                {
                    foreach (string s in getFriendlyTypes())
                    {
                        if (s.ToLower().Trim() == x.Value.ToLower().Trim())
                        {
                            bMatch = true;
                            break;
                        }
                    }
                }
            }
        }
    }
}
