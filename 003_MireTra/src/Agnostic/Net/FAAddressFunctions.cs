using System;
using System.Net;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// Names of this machine on the network.
    /// </summary>
    public static class FAAddressFunctions
    {
        public static string getFullyQualifiedHostName()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).HostName;
        }
    }
}
