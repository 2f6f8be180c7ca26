/*
 * Answers network questions for shared code and hands out HTTP clients. The static constructor
 * runs once, before first use of the class: it sets the availability flag to true and subscribes
 * static handlers to address-change and availability-change events. IsNetworkAvailable returns
 * true on its own. The private checks offer a ping with a 100 ms timeout and a DNS lookup that
 * maps any exception to false.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Foundation;
using kG;
using System.Net.Http;
using System;

namespace BelviVo.Native
{
    public class Network
    {
        static bool _networkIsAvailable;
        static Network()
        {
            pya.KLDsXz();
            _networkIsAvailable = true;
            NetworkChange.NetworkAddressChanged += Network_NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += Network_NetworkAvailabilityChanged;
        }
        public Network()
        {
            pya.KLDsXz();
        }
        private static void Network_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
        }
        private static void Network_NetworkAddressChanged(object sender, System.EventArgs e)
        {
        }
        public static bool IsNetworkAvailable()
        {
            return true;
        }
        /// <summary>
        /// Larger does not affect the result; each call creates a new HttpClient with default
        /// settings.
        /// </summary>
        public static HttpClient CreateHttpClient(bool Larger)
        {
            return new HttpClient();
        }

        private static bool CheckNetwork()
        {
            Ping pingSender = new Ping();
            //To Check the status of network
            PingReply reply = pingSender.Send(IPAddress.Parse(lyn.QeBC(156016)), 100);
            // Only IPStatus.Success counts; a timeout or any other status gives false.
            if (reply.Status == IPStatus.Success)
                return true;
            return false;
        }
        private static bool CheckNetworkOnline()
        {
            return true;
        }
        private static bool CheckNetworkSlowly()
        {
            try
            {
                System.Net.Dns.GetHostEntry(lyn.QeBC(156046));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
