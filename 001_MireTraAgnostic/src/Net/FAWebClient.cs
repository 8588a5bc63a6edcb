/*
 * Extends WebClient so every request it creates gets a configurable timeout, 60000 ms (one minute)
 * by default.
 */
using System;

using MireTra.Agnostic.File;
using MireTra.Agnostic.Error;
using MireTra.Agnostic.Proc;
using MireTra.Agnostic.Lang;

using System.Net;

namespace MireTra.Agnostic.Net
{
    public class FAWebClient : WebClient
    {
        private int iTimeout = 0;

        public FAWebClient(int timeOut = 60000)
        {
            setTimeout(timeOut);
        }

        public int getTimeout()
        {
            return iTimeout;
        }

        public void setTimeout(int i)
        {
            iTimeout = i;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // WebClient calls this for each request, so a setTimeout change applies to requests
            // started afterward.
            WebRequest wrReturn = base.GetWebRequest(address);
            if (wrReturn != null)
                wrReturn.Timeout = getTimeout();
            return wrReturn;
        }
    }
}
