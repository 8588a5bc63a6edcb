/*
 * A WebClient that applies a stored timeout, in milliseconds, to each request it creates. The
 * default is 60000.
 */
using System;
using System.Net;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// WebClient whose requests use a configurable timeout
    /// </summary>
    public class FAWebClient : WebClient
    {
        int iTimeout;
        public FAWebClient(int timeOut = 60000)
        {
            setTimeout(timeOut);
        }
        public int getTimeout() { return iTimeout; }
        public void setTimeout(int i) { iTimeout = i; }
        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            if (wr != null)
            {
                // Read at request creation, so setTimeout affects only later requests.
                wr.Timeout = getTimeout();
            }
            return wr;
        }

    }
}
