/*
 * Looks up the machine's own addresses and checks whether a host is reachable. The address methods
 * resolve the local host name through DNS, keep entries of one address family and drop loopback
 * entries. Ping sends one ICMP echo using shared options and a shared payload, and
 * RequestMACAddress picks a network interface. The methods share only the three ping defaults and
 * need no call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;


namespace dalnetix.Net.Util
{
    /// <summary>
    /// 네트워크 인포메이션과 관련한 유틸클래스
    /// </summary>
    public static class NetUtils
    {
        /// <summary>
        /// Milliseconds to wait for an echo reply when the caller gives no timeout.
        /// </summary>
        private const int defaultPingTimeout = 250;
        /// <summary>
        /// Every echo is sent with a time-to-live of 128 hops and the don't-fragment flag set.
        /// </summary>
        private static PingOptions defaultPingOptions = new PingOptions(128, true);
        /// <summary>
        /// Fixed ASCII payload carried by every echo request.
        /// </summary>
        private static byte[] defaultPingData = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");


        public static IPAddress GetLocalIPv4Address()
        {
            return GetLocalIPAddress(AddressFamily.InterNetwork);
        }



        public static IPAddress GetLocalIPv6Address()
        {
            return GetLocalIPAddress(AddressFamily.InterNetworkV6);
        }



        /// <summary>
        /// Returns the first address of the requested family in the order DNS lists them for the
        /// local host, skipping loopback entries. When nothing matches it returns a loopback
        /// address instead of null: the IPv6 loopback for InterNetworkV6, and the IPv4 loopback for
        /// any other family.
        /// </summary>
        public static IPAddress GetLocalIPAddress(AddressFamily addressFamily)
        {
            //https://msdn.microsoft.com/ko-kr/library/system.net.dns.gethostname(v=vs.110).aspx
            String strHostName = Dns.GetHostName();


            // Dns.GetHostEntry throws a SocketException when resolution fails, and nothing here
            // catches it.
            IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);
            foreach (var addr in ipEntry.AddressList)
            {
                //https://msdn.microsoft.com/ko-kr/library/system.net.ipaddress.isloopback(v=vs.110).aspx
                if (addr.AddressFamily == addressFamily && !IPAddress.IsLoopback(addr))
                {
                    return addr;
                }
            }

            if (addressFamily == AddressFamily.InterNetworkV6)
            {
                return IPAddress.IPv6Loopback;
            }
            else
            {
                return IPAddress.Loopback;
            }
        }



        public static IPAddress[] GetLocalIPv4Addresses()
        {
            return GetLocalIPAddresses(AddressFamily.InterNetwork);
        }



        public static IPAddress[] GetLocalIPv6Addresses()
        {
            return GetLocalIPAddresses(AddressFamily.InterNetworkV6);
        }



        /// <summary>
        /// Collects every non-loopback address of the requested family, in DNS order. Unlike
        /// GetLocalIPAddress there is no loopback fallback, so with no match the result is an empty
        /// array.
        /// </summary>
        public static IPAddress[] GetLocalIPAddresses(AddressFamily addressFamily)
        {
            // The capacity is only an initial size, and the list grows past it as needed.
            List<IPAddress> addressList = new List<IPAddress>(2); //estimate number of address


            //https://msdn.microsoft.com/ko-kr/library/system.net.dns.gethostname(v=vs.110).aspx
            String strHostName = Dns.GetHostName();


            IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);
            foreach (var addr in ipEntry.AddressList)
            {
                //https://msdn.microsoft.com/ko-kr/library/system.net.ipaddress.isloopback(v=vs.110).aspx
                if (addr.AddressFamily == addressFamily && !IPAddress.IsLoopback(addr))
                {
                    addressList.Add(addr);
                }
            }

            return addressList.ToArray();
        }



        public static bool Ping(string ip)
        {
            return Ping(ip, NetUtils.defaultPingTimeout);
        }



        /// <summary>
        /// Sends one synchronous echo and returns true only for IPStatus.Success, so a timeout or
        /// an unreachable host gives false. Exceptions thrown by Ping.Send, for example for a host
        /// name that cannot be resolved, reach the caller.
        /// </summary>
        public static bool Ping(string ip, int timeout)
        {
            int waitTimeout;
            Ping ping;
            PingReply reply;
            bool result = false;

            ping = new Ping();
            waitTimeout = timeout;

            reply = ping.Send(ip, waitTimeout, NetUtils.defaultPingData, NetUtils.defaultPingOptions);
            result = (reply.Status == IPStatus.Success);

            return result;
        }



        /// <summary> MAC address of the first running network interface that is no loopback, "" without one. </summary>
        public static string RequestMACAddress()
        {
            // Takes the first interface that is up and is not a loopback, in the order the
            // platform reports them. PhysicalAddress.ToString formats the address as hex digits
            // without separators.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic != null ? nic.GetPhysicalAddress().ToString() : "";
        }
    }
}
