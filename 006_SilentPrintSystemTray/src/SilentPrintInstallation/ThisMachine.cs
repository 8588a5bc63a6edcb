/*
 * Resolves the local host name through DNS and returns its first IPv4 address as a string, tracing
 * it; failures are logged and rethrown with the original message.
 */
using System;
using System.Net;
using System.Net.Sockets;
using SilentPrintConfiguration;
using SilentPrintLicence;
using SilentPrintTracer;

namespace SilentPrintInstallation
{
    class ThisMachine
    {

        /// <summary>
        /// Determines this machines IP address
        /// </summary>
        public string GetThisMachineIPAddress()
        {
            string tmp = "";
            try
            {
                IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
                IPAddress ipAddress = null;
                foreach (IPAddress address in ipHostInfo.AddressList)
                {
                    // InterNetwork means IPv4, so IPv6 entries earlier in the list are skipped.
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddress = address;
                        break;
                    }
                }
                // If no IPv4 address exists, ipAddress is still null here, so this throws into the
                // catch below.
                tmp = ipAddress.ToString();

                Tracer.Trace("This machines ip address = " + tmp);
                
            }
            catch (Exception ex)
            {
                Tracer.Error(ex);
                throw new Exception(ex.Message, ex.InnerException);
            }
            return tmp;
        }
    }
}
