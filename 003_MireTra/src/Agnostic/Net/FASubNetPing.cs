using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net;

namespace MireTra.Agnostic.Net
{
    /// <summary>
    /// Pings the addresses of a local IPv4 subnet asynchronously
    /// and collects those that answer
    /// </summary>
    public class FASubNetPing
    {
        private int iPortsSearched = 0;
        private int iPortsReturned = 0;
        /// <summary>
        /// True while the sweep is still issuing pings, so completion isn't reported while
        /// iPortsSearched is still 0.
        /// </summary>
        private Boolean bBuildingPortRange = false;
        List<IPAddress> iActive = new List<IPAddress>();
        private int iTimeout = 100;

        public FASubNetPing(int timeout = 100)
        {
            this.iTimeout = timeout;
        }

        public bool isPingAllLocalActiveIPsInSubNeIPv4AsyncCompleted()
        {
            if (this.bBuildingPortRange)
            {
                return false;
            }
            // The sweep is complete when every ping sent has called back; failed and timed-out
            // pings count too.
            return this.iPortsSearched == this.iPortsReturned;
        }

        public IPAddress[] getAllActiveIPs()
        {
            lock (this.iActive)
            {
                return this.iActive.ToArray();
            }
        }

        private void pingAddress(IPAddress ip)
        {
            Ping p = new Ping();
            p.PingCompleted += new PingCompletedEventHandler(this.pingBack);
            p.SendAsync(ip, this.iTimeout, ip);
        }

        private void pingBack(object sender, PingCompletedEventArgs arg)
        {
            // Callbacks come on several threads at once
            lock (this.iActive)
            {
                if (arg.Reply != null && arg.Reply.Status == IPStatus.Success)
                {
                    this.iActive.Add(arg.Reply.Address);
                }
                
                // Counted whatever the outcome, so completion doesn't wait forever on silent hosts.
                this.iPortsReturned++;
            }
        }

        public void asycPingAllLocalActiveIPv4InSubNet(IPAddress iNeighbourhood, IPAddress iSubNet)
        {
            this.bBuildingPortRange = true;
            // A new sweep starts from no answers
            lock (this.iActive)
            {
                this.iActive.Clear();
                this.iPortsReturned = 0;
            }

            // Both addresses must be IPv4; only the first four bytes are read. A 255 byte in
            // iSubNet marks a position to sweep; any other value copies that byte from
            // iNeighbourhood.
            byte[] bSubNet = iSubNet.GetAddressBytes();
            byte[] bNghd = iNeighbourhood.GetAddressBytes();

            // 0.0.0.0 to 255.255.255.255
            byte[] bIP = new byte[4];
            byte[] breakCondition = new byte[4];
            breakCondition = new byte[4]; 

            int iLoopBreaker = 0;

            // With one wildcard byte in the last position, the sweep pings n.n.n.0 through
            // n.n.n.254, which is 255 addresses. The .255 address is never sent.
            while(breakCondition[0]<255 ||
                  breakCondition[1]<255 ||
                  breakCondition[2]<255 ||
                  breakCondition[3] < 255)
            {
                for (int i = 0; i < 4; i++)
                {
                    // if the subnet byte is a wildcard
                    if (bSubNet[i] == 255)
                    {
                        //...then take that value from this
                        bIP[i] = breakCondition[i];

                        // ... and move on to the next value until 255 is reached, once every
                        // wildcard byte after it has had all its values, like an odometer
                        bool bStep = true;
                        for (int j = i + 1; j < 4; j++)
                        {
                            if (bSubNet[j] == 255 && breakCondition[j] < 254)
                            {
                                bStep = false;
                            }
                        }
                        if (bStep && breakCondition[i] + 1 <= 255)
                        {
                            breakCondition[i]++;
                            // ... and start it again while a wildcard byte before it has values left
                            for (int j = 0; j < i; j++)
                            {
                                if (bSubNet[j] == 255 && breakCondition[j] < 255 && breakCondition[i] == 255)
                                {
                                    breakCondition[i] = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        //otherwise take the value from this neighbourhood
                        bIP[i] = bNghd[i];

                        // then make sure that the hardcoded neighbourhood
                        // is the LAST one given
                        breakCondition[i] = 255;
                    }
                }
                try
                {
                    // Counted only when SendAsync didn't throw, so iPortsSearched equals the
                    // number of callbacks to expect.
                    this.pingAddress(new IPAddress(bIP));
                    // count how many times we actually called ping
                    iLoopBreaker++;
                }
                catch
                {
                    // ignore errors
                }
            }
            this.bBuildingPortRange = false;
            // Set only after the loop. Together with bBuildingPortRange, this keeps the completion
            // check from matching partial counts.
            this.iPortsSearched = iLoopBreaker;
        }
    }
}
