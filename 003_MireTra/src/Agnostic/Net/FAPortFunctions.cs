using System;
using System.Net;
using System.Net.Sockets;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// Finds a TCP port on this machine that nothing listens on.
    /// </summary>
    public static class FAPortFunctions
    {
        public static bool isLocalPortOpen(int iPort)
        {
            TcpListener tl = new TcpListener(IPAddress.Any, iPort);
            try { tl.Start(); return true; }
            catch (SocketException) { return false; }
            finally { tl.Stop(); }
        }

        /// <summary>
        /// The first open port from iPort upwards, passing over the family's own port; without the walker, iPort itself.
        /// </summary>
        public static int getLocalOpenPortNumber(bool bWalk, int iPort, int iFamilyPort)
        {
            if (!bWalk) return iPort;
            for (int i = iPort; i <= IPEndPoint.MaxPort; i++)
            {
                if (i != iFamilyPort && isLocalPortOpen(i)) return i;
            }
            return iPort;
        }
    }
}
