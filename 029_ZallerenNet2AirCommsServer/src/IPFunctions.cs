/*
 * Lists the IPv4 unicast addresses of each network interface that reports IPv4 support and is up,
 * pairing each address with its subnet mask in a NetworkAdaptor. An interface with several IPv4
 * addresses yields one entry per address, and an empty list is returned when none qualify, so
 * callers must handle a machine with no usable adaptor.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer
{
    public static class IPFunctions
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<NetworkAdaptor> GetListOfBindableIpv4NetworkAdaptors()
        {
            List<NetworkAdaptor> list;
            _logger.Info("GetListOfBindableIpv4NetworkAdaptors");

            var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            var i = 0;

            list = new List<NetworkAdaptor>();

            while (i < allNetworkInterfaces.Length)
            {
                NetworkInterface networkInterface = allNetworkInterfaces[i];

                if ((networkInterface.Supports(NetworkInterfaceComponent.IPv4))&&
                    (networkInterface.OperationalStatus == OperationalStatus.Up))
                {
                    foreach (UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        // IPv6 addresses are left out, as is any address whose text equals
                        // 255.255.255.255.
                        if ((unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork) && (!IPAddress.Broadcast.ToString().Equals(unicastIPAddressInformation.Address.ToString())))
                        {
                            _logger.InfoFormat("List for blindable connections found: {0}.", unicastIPAddressInformation.Address);

                            var networkAdaptor = new NetworkAdaptor(unicastIPAddressInformation.Address, unicastIPAddressInformation.IPv4Mask);
                            list.Add(networkAdaptor);
                        }
                    }
                }
                i++;
            }
            return list;
        }
    }
}
