/*
 * Checks IP addresses against a fixed set of private, loopback and link-local ranges, and inspects
 * the host's active network interfaces. PrimaryAddress picks one local IPv4 address and prefers
 * one on an interface that has a gateway. AddressToInterfaceGUIDDictionary maps IPv4 addresses to
 * interface Id strings. InterfaceGUIDToInterfaceIndex turns such a GUID into a numeric index
 * through three chained IP Helper calls: GUID to LUID, LUID to name, and name to index.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Renvetec.BusinessLayer.StreamingServer
{
    public class IPAddresses
    {
        /// <summary>
        /// Sizes the buffer that receives the interface name: InterfaceGUIDToInterfaceIndex
        /// allocates max + 1 = 17 characters and passes that capacity to the native call.
        /// </summary>
        const int max = 16;

        /* Retrieves the local identifier of an interface from its globally unique identifier (GUID). */
        [DllImport("Iphlpapi.dll", EntryPoint = "ConvertInterfaceGuidToLuid")]
        public static extern void ConvertInterfaceGuidToLuid(byte[] guidBytes, out UInt64 ifLuid);

        /* Converts the locally unique identifier (LUID) for a network interface to the alias for the interface. */
        [DllImport("Iphlpapi.dll", EntryPoint = "ConvertInterfaceLuidToNameA", CharSet = CharSet.Ansi)]
        public static extern void ConvertInterfaceLuidToNameA(ref UInt64 ifLuid, StringBuilder name, int nameCapacity);

        /* Maps an interface name to the corresponding interface index. */
        [DllImport("Iphlpapi.dll", EntryPoint = "if_nametoindex", CharSet = CharSet.Ansi)]
        public static extern UInt32 if_nametoindex(string name);

        /// <summary>
        /// Returns true only when the string parses as an IP address and falls outside every range
        /// in IsPrivateSubnet. A null or malformed string makes IPAddress.Parse throw, and the
        /// catch turns that into false.
        /// </summary>
        public static bool IsValidExternalAddress(string address)
        {
            IPAddress ipAddress;
            try
            {
                ipAddress = IPAddress.Parse(address);
            }
            catch
            {
                return false;
            }

            return !IsPrivateSubnet(ipAddress);
        }

        /// <summary>
        /// Utility to check if an IPv4 address is local according to RFC 1918.
        /// </summary>
        /// <returns><c>true</c>, if private subnet was ised, <c>false</c> otherwise.</returns>
        /// <param name="address">Address.</param>
        public static bool IsPrivateSubnet(IPAddress address)
        {
            //https://www.arin.net/knowledge/address_filters.html

            Dictionary<uint, uint> checkList = new Dictionary<uint, uint>();

            //RFC 1918 for private LAN
            checkList.Add(BitConverter.ToUInt32(IPAddress.Parse("10.0.0.0").GetAddressBytes(), 0), BitConverter.ToUInt32(IPAddress.Parse("255.0.0.0").GetAddressBytes(), 0));  // 10.0.0.0/8, ie 10.x.x.x
            // Loopback and link-local ranges sit beside the RFC 1918 blocks here, so
            // IsValidExternalAddress rejects them too.
            checkList.Add(BitConverter.ToUInt32(IPAddress.Parse("127.0.0.1").GetAddressBytes(), 0), BitConverter.ToUInt32(IPAddress.Parse("255.0.0.0").GetAddressBytes(), 0));  // 127.0.0.0/8, ie 127.x.x.x
            checkList.Add(BitConverter.ToUInt32(IPAddress.Parse("169.254.0.0").GetAddressBytes(), 0), BitConverter.ToUInt32(IPAddress.Parse("255.255.0.0").GetAddressBytes(), 0));  // 169.254.0.0/16, ie 169.254.x.x
            checkList.Add(BitConverter.ToUInt32(IPAddress.Parse("172.16.0.0").GetAddressBytes(), 0), BitConverter.ToUInt32(IPAddress.Parse("255.240.0.0").GetAddressBytes(), 0)); // 172.16.0.0/12,  ie 172.16.x.x - 172.31.x.x
            checkList.Add(BitConverter.ToUInt32(IPAddress.Parse("192.168.0.0").GetAddressBytes(), 0), BitConverter.ToUInt32(IPAddress.Parse("255.255.0.0").GetAddressBytes(), 0)); //192.168.0.0/16,  ie 192.168.x.x

            // The address and every key and mask go through the same BitConverter byte order, so
            // the per-byte AND below gives the same answer on any endianness.
            uint ipAddress = BitConverter.ToUInt32(address.GetAddressBytes(), 0);

            foreach (KeyValuePair<uint, uint> keyValueItem in checkList)
            {
                if ((ipAddress & keyValueItem.Value) == (keyValueItem.Key & keyValueItem.Value))
                {
                    //found in list
                    return true; //<--- is a private Address 
                }
            }

            //was not in list
            return false; //<---- is not a private address
        }

        /// <summary>
        /// Scans up interfaces in the order GetAllNetworkInterfaces returns them. It returns the
        /// first IPv4 unicast address on an interface with a non-zero IPv4 gateway. If there is
        /// none, it returns the first IPv4 address seen, or IPAddress.Any when there is none of
        /// those either.
        /// </summary>
        public static IPAddress PrimaryAddress()
        {
            IPAddress fallbackAddress = IPAddress.Any;

            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation ipInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (ipInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // IPAddress does not overload ==, so this tests the reference against
                            // the static Any instance the variable started with. It is true only
                            // until the first address is stored.
                            if (fallbackAddress == IPAddress.Any)
                            {
                                fallbackAddress = ipInformation.Address;
                            }
                            foreach (GatewayIPAddressInformation gatewayInformation in networkInterface.GetIPProperties().GatewayAddresses)
                            {
                                if (gatewayInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    if (!gatewayInformation.Address.Equals(IPAddress.Any))
                                    {
                                        return ipInformation.Address;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return fallbackAddress;
        }

        /// <summary>
        /// Maps each IPv4 unicast address on an up interface to that interface's Id string; on
        /// Windows that Id is the interface GUID. Add throws ArgumentException if two up interfaces
        /// carry the same address.
        /// </summary>
        public static Dictionary<IPAddress, string> AddressToInterfaceGUIDDictionary()
        {
            Dictionary<IPAddress, string> interfaceIndicesByAddress = new Dictionary<IPAddress, string>();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation ipInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        IPAddress ipAddress = ipInformation.Address;
                        if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                        {
                            if (!ipAddress.Equals(IPAddress.Any))
                            {
                                interfaceIndicesByAddress.Add(ipAddress, networkInterface.Id);
                            }
                        }
                    }
                }
            }
            return interfaceIndicesByAddress;
        }

        /// <summary>
        /// Resolves a GUID string in three native steps: the GUID bytes give a LUID, the LUID gives
        /// an ANSI interface name, and if_nametoindex looks up that name. Any exception, such as a
        /// malformed GUID or the DLL being absent off Windows, returns 0. An unknown name also
        /// yields 0 from if_nametoindex.
        /// </summary>
        public static uint InterfaceGUIDToInterfaceIndex(string guidString)
        {
            try
            {
                UInt64 interfaceID;

                ConvertInterfaceGuidToLuid(new Guid(guidString).ToByteArray(), out interfaceID);

                StringBuilder name = new StringBuilder(max + 1);

                ConvertInterfaceLuidToNameA(ref interfaceID, name, name.Capacity);

                return if_nametoindex(name.ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
