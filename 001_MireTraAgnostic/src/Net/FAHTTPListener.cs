/*
 * Runs a small HTTP server on a background thread and turns URL paths into function calls that
 * return XML documents. OnStart opens the static HttpListener on a chosen port, records the port
 * and starts the listener thread. That thread waits on BeginGetContext over and over while a
 * subclass's ListenerCallback handles each request. processCallBack routes a request by splitting
 * its path and calling the overridden parseFunction. The listener and ports are static, so all
 * instances share one server. OnStop aborts the listener and detaches the thread so it leaves its
 * loop, and restartListener runs OnStop and then OnStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

using MireTra.Agnostic.Lang;

using MireTra.Agnostic.Security;
using MireTra.Agnostic.Error;
using System.Threading;

namespace MireTra.Agnostic.Net
{
    public class FAHTTPListener
    {
        protected bool bListen = false;

        /// <summary>
        /// Because this is static, a second instance sees the same listener, and establishListener
        /// on it returns "" instead of opening another port.
        /// </summary>
        protected static HttpListener hListener = null;
        private IAsyncResult aCurrentResult = null;

        protected static string sPortNumber = "";
        protected static int iFamilyPort = 0;
        public static int getFamilyPort()
        {
            return iFamilyPort;
        }
        private bool bLocalAccessOnly = false;

        private List<IPAddress> lIPs = new List<IPAddress>();

        private bool bBusy = false;

        /// <summary>
        /// The far-future default keeps isKillTime false until setKillTime is called.
        /// </summary>
        private DateTime dKillTime = new DateTime(9999, 12, 30);

        private Thread tListener = null;

        public FAHTTPListener(int familyPort)
        {
            iFamilyPort = familyPort;
            populateLocalIPs();
        }

        public bool isParserBusy()
        {
            return bBusy;
        }

        public void freeUpParser()
        {
            bBusy = false;
        }

        public void makeParserBusy()
        {
            bBusy = true;
        }

        public bool isKillTime()
        {
            // True from five seconds before the kill time onward: a kill time of 12:00:00 makes it
            // true at 11:59:55.
            return !(DateTime.Now < dKillTime.Subtract(new TimeSpan(0, 0, 5)));
        }

        public DateTime getKillTime()
        {
            return dKillTime;
        }

        public void setKillTime(DateTime k)
        {
            dKillTime = k;
        }

        public string establishListener()
        {
            return establishListener(new string[] { getPortNumber() });
        }

        public string establishListener(string[] args)
        {
            if (hListener == null)
            {
                hListener = new HttpListener();
                int iPortNumber = 7183;
                int iFamilyPort = FAHTTPListener.iFamilyPort;
                try
                {
                    // The empty catch below swallows parse failures, leaving 7183 and the current
                    // family port. ushort.Parse limits values to 0–65535.
                    if (args.Length > 0)
                    {
                        if (sPortNumber != "" && sPortNumber == args[0])
                            iPortNumber = ushort.Parse(sPortNumber);
                        else
                            iPortNumber = ushort.Parse(args[0]);
                        if (args.Length > 1)
                            iFamilyPort = ushort.Parse(args[1]);
                    }
                }
                catch { }
                // Ports below 7183 are raised to 7183, so args {"80"} asks FAPortFunctions for
                // 7183, while {"8080","9000"} asks for 8080 with family port 9000.
                if (iPortNumber < 7183)
                    iPortNumber = 7183;
                FAHTTPListener.iFamilyPort = iFamilyPort;
                string sRetPortNumber = FAPortFunctions.getLocalOpenPortNumber(true, iPortNumber, FAHTTPListener.iFamilyPort).ToString();
                // The "*" prefix binds every host name, which on Windows usually needs
                // administrative rights or a URL reservation.
                hListener.Prefixes.Add("http://*:" + sRetPortNumber + "/");
                hListener.Start();

                return sRetPortNumber;
            }
            else
                return "";
        }

        public virtual string OnStart(string[] args)
        {
            // This local hides the static field. Since setPortNumber ignores "", a call made while
            // a listener already exists keeps the previous port.
            string sPortNumber = establishListener(args);
            setPortNumber(sPortNumber);
            beginListening();
            bListen = true;

            return sPortNumber;
        }

        public void setPortNumber(string p)
        {
            if (p != "")
                sPortNumber = p;
        }

        public string getPortNumber()
        {
            return sPortNumber;
        }

        public void setLocalAccessRestriction()
        {
            bLocalAccessOnly = true;
        }

        protected bool restrictLocalAccess()
        {
            return bLocalAccessOnly;
        }

        /// <summary>
        /// Only the address is compared with lIPs, so a client counts as local when it connects
        /// from one of this host's addresses or 127.0.0.1.
        /// </summary>
        protected bool isClientForeign(IPEndPoint i)
        {
            return !lIPs.Contains(i.Address);
        }

        protected XDocument noForeignAccess(bool bXHTML)
        {
            XDocument xReturn = new XDocument();
            // The root is "body" for XHTML output and the localised result noun otherwise.
            XElement xTop = new XElement(bXHTML ? "body" : Languages.getTextLower(LANG.http_noun_result));

            if (bXHTML)
                xTop.Add(new XElement("p", Languages.getTextFormatted(LANG.service_msg_local_access_only)));
            else
                xTop.Add(Languages.getTextFormatted(LANG.service_msg_local_access_only));

            xReturn.Add(xTop);
            return xReturn;
        }

        private void populateLocalIPs()
        {
            lIPs.Clear();
            // Filled once, from the constructor, so addresses the host gains later are not in the
            // list.
            IPHostEntry iHost = Dns.GetHostEntry(Dns.GetHostName());
            lIPs.AddRange(iHost.AddressList);
            lIPs.Add(new IPAddress(new byte[] { 127, 0, 0, 1 }));
        }

        public bool isCurrentResult(IAsyncResult a)
        {
            return a == aCurrentResult;
        }

        public void beginListening()
        {
            if (tListener == null)
            {
                // Only one listener thread exists at a time. OnStop nulls tListener, which lets
                // beginListening start a new one.
                tListener = new Thread(new ParameterizedThreadStart(startlistener));
                tListener.Name = Languages.getTextCapitalised(LANG.func_noun_service);
                tListener.Start();
            }
        }

        private void startlistener(object s)
        {
            HttpListener hOwn = hListener;
            // Ends when the kill time is near or when tListener no longer points at this thread.
            // The check runs between requests, so the loop ends only after the current wait
            // returns.
            while (!isKillTime() && tListener == Thread.CurrentThread)
            {
                try { ProcessRequest(); }
                catch (Exception) { if (tListener == Thread.CurrentThread) throw; }
            }
            // Stops only the listener this thread started, and only if no restart has replaced it.
            if (hOwn != null && hOwn == hListener && hOwn.IsListening)
                hOwn.Stop();
        }

        protected virtual void ProcessRequest()
        {
            IAsyncResult async = hListener.BeginGetContext(new AsyncCallback(ListenerCallback), hListener);
            // Blocks until a request has been accepted, so contexts are taken one at a time.
            async.AsyncWaitHandle.WaitOne();
        }

        protected virtual void restartListener(string sPort)
        {
            OnStop();
            // Clearing the stored port stops establishListener from preferring the old value, so
            // the new sPort is the one parsed.
            if (sPort != null && sPort != "")
                sPortNumber = "";
            OnStart(new string[] { sPort });
        }

        protected virtual XDocument processCallBack(HttpListenerContext hContext)
        {
            try
            {
                string[] sSegments = hContext.Request.Url.Segments;
                XDocument xReturn;
                try
                {
                    if (sSegments.Length > 1)
                        if (sSegments.Length > 2)
                        {
                            string[] sArgs = new string[sSegments.Length - 2];
                            for (int i = 2; i < sSegments.Length; i++)
                            {
                                sArgs[i - 2] = sSegments[i].EndsWith("/") ? sSegments[i].Substring(0, sSegments[i].Length - 1) : sSegments[i];
                                sArgs[i - 2] = sArgs[i - 2].Replace("%20", " ");
                            }
                            xReturn = parseFunction(sSegments[1].EndsWith("/") ? sSegments[1].Substring(0, sSegments[1].Length - 1) : sSegments[1], hContext.Request, sArgs);
                        }
                        else
                            xReturn = parseFunction(sSegments[1].EndsWith("/") ? sSegments[1].Substring(0, sSegments[1].Length - 1) : sSegments[1], hContext.Request);
                    else
                        xReturn = formatForXHTML(new XDocument(new XElement("body", new XAttribute("title", ""))));
                }
                catch (Exception e)
                {
                    // Any routing failure goes back to the client as a message document instead of
                    // propagating.
                    xReturn = returnMessage("Error: {0}, Stack: {1}", e.Message, hContext.Request.Url.ToString());
                }
                return xReturn;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected virtual void ListenerCallback(IAsyncResult result)
        {
            // Subclasses must override this because the base class has no request handling.
            throw new FAError_UnimplementedInheretedFunction();
        }

        public virtual void OnContinue()
        {
            bListen = true;
        }

        public virtual void OnPause()
        {
            bListen = false;
        }

        public virtual void OnStop()
        {
            bListen = false;
            // Nulling tListener tells the listener thread to leave its loop.
            tListener = null;

            if (hListener != null)
            {
                hListener.Abort();
                // Clearing the static lets the next establishListener build a fresh HttpListener.
                hListener = null;
            }
        }

        public virtual XDocument parseFunction(string sFuncName, HttpListenerRequest hLR, params string[] args)
        {
            throw new FAError_UnimplementedInheretedFunction();
        }

        protected virtual XDocument formatForXHTML(XDocument x)
        {
            // Expects a root "body" element whose first attribute holds the title. A body with no
            // attributes throws NullReferenceException.
            string sTitle = x.Element("body").FirstAttribute.Value;

            XDocument xXh = new XDocument();

            xXh.AddFirst(new XDocumentType("html", "-//W3C//DTD XHTML 1.0 Strict//EN", "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd", null));
            // x.FirstNode is the body element itself, placed inside html after head.
            xXh.Add(new XElement("html",
                      new XElement("head",
                        new XElement("title", sTitle)), x.FirstNode));
            return xXh;
        }

        protected virtual XElement createHyperLink(string url, string text)
        {
            XElement xReturn = new XElement("a", text);
            xReturn.Add(new XAttribute("href", url));
            return xReturn;
        }

        public virtual XDocument returnMessage(string sMessage, params string[] args)
        {
            XDocument xReturn = new XDocument();
            // sMessage is a String.Format pattern whose placeholders args fills.
            XElement xReturnItem = new XElement("return", new XElement("message", String.Format(sMessage, args)));
            xReturn.Add(xReturnItem);
            return xReturn;
        }
    }
}
