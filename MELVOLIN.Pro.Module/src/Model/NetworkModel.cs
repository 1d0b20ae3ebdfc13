/*
 * Checks for network access by resolving a fixed host name through DNS, and can tell whether an
 * interface has exchanged traffic.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;


namespace MELVOLIN.Pro.Module.Model
{
    class NetworkModel
    {
        /// <summary>
        /// Any exception from the lookup returns false, and the call blocks until the DNS lookup
        /// answers or fails.
        /// </summary>
        internal bool IsConnected
        {
            get
            {
                try
                {
                    Dns.GetHostAddresses("www.arcgis.com");
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        static private bool HasCommunicated(NetworkInterface networkInterface)
        {
            // Statistics are from the time of last start up, may be multiple interfaces active.
            var stats = networkInterface.GetIPStatistics();
            // Both counters must be above zero; an interface that only sent or only received
            // counts as not having communicated.
            return (0 < stats.BytesSent && 0 < stats.BytesReceived);
        }
    }
}
