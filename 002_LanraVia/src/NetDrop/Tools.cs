/*
 * Finds this host's name, IPv4 address and broadcast address for the network drop. GetOwnIp is the
 * base: OwnBroadcastIp combines its address and mask, IpValid compares against that broadcast, and
 * GetOwnIpAndName joins name and address for display.
 */
#region Using directives

using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LanraVia.Diagnose;

#endregion

namespace LanraVia.NetDrop
{
    public class Tools
    {
        #region Statics
        public static string GeOwnName()
        {
            var name = Dns.GetHostName().Replace(".fritz.box", "");
            if (name.EqualCaseInvariant("localhost"))
            {
                // A host named localhost, in any letter case, is reported with the app's short
                // name as a prefix instead of a bare localhost.
                return PlatformDependant.AppNameShort + "-localhost";
            }
            return name;

        }

        public static IPAddress GetOwnIp(out IPAddress mask)
        {
            try
            {
                if (PlatformDependant.IsIOS)
                {
                    // First throws when no interface is named en0, and the catch then yields the
                    // fallback below. The same fallback is used when en0 has no IPv4 address.
                    var ni =

                        System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                            .Where(n => n.Name.Equals("en0")).First();
                    var add = ni.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();
                    if (add != null)
                    {
                        mask = add.IPv4Mask;
                        return add.Address;
                    }
            }
                else
                {
                    mask = new IPAddress(new byte[] { 255, 255, 255, 0 });
                    using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                    {
                        // Connecting a datagram socket sends no packet. It only makes the OS pick
                        // the local address for that route, which LocalEndPoint then reports.
                        socket.Connect("8.8.8.8", 65530);
                        var endPoint = socket.LocalEndPoint as System.Net.IPEndPoint;
                        return endPoint.Address;
                    }
                }
            }
            catch (Exception)
            {
            }
            mask = IPAddress.Broadcast;
            return IPAddress.None;

        }

        public static IPAddress OwnBroadcastIp
        {
            get {
                var ip = GetOwnIp(out var subnetmask);
                var ipBytes = ip.GetAddressBytes();
                var snBytes = subnetmask.GetAddressBytes();
                return
                  new IPAddress(new byte[]{
                        (byte)(ipBytes[0] | ~snBytes[0]),
                        (byte)(ipBytes[1] | ~snBytes[1]),
                        (byte)(ipBytes[2] | ~snBytes[2]),
                        (byte)(ipBytes[3] | ~snBytes[3]),
                      });
            }
        }

        public static bool IpValid(IPAddress ip)
        {
            // OwnBroadcastIp is recomputed on each call, so the local address lookup runs again
            // every time this check reaches it.
            if (ip.Equals(IPAddress.None) || ip.Equals(IPAddress.Any) ||
                ip.Equals(IPAddress.Loopback) || ip.Equals(IPAddress.Broadcast) || ip.Equals(OwnBroadcastIp)) return false;
            if (ip.ToString() == "127.0.0.1") return false;
            return true;
        }


        public static string GetOwnIpAndName()
        {
            return GeOwnName() + " " + GetOwnIp(out var mask);
        }
        #endregion
    }
}
