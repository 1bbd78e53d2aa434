/*
 * Holds one network interface's identity, capabilities and IPv4 and IPv6 addresses, filled in
 * through the Add methods. Adding IPv6 addresses also records the first link-local one. The
 * primary-address properties choose from each list when read, so their results depend on the order
 * in which addresses were added.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.Net2SvrComms
{
    public class NetworkAdaptor
    {
        public string Id { get; set; }
        public int IPv4Index { get; set; }
        public int IPv6Index { get; set; }
        public string PhysicalAddress { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool SupportsIPv4 { get; set; }
        public bool SupportsIPv6 { get; set; }
        public bool IsLoopback { get; set; }
        public bool SupportsMulticast { get; set; }
        public NetworkInterfaceType NetworkInterfaceType { get; set; }

        public IPv6Address LinkLocalAddress { get; set; }

        private readonly List<IPAddress> _ipv4Addresses = new List<IPAddress>();
        private readonly List<IPv6Address> _ipv6Addresses = new List<IPv6Address>();

        public NetworkAdaptor()
        {
            LinkLocalAddress = null;
        }

        public List<IPAddress> IPv4Addresses => _ipv4Addresses;

        public void AddIPv4Address(IPAddress address)
        {
            _ipv4Addresses.Add(address);
        }

        public List<IPv6Address> IPv6Addresses => _ipv6Addresses;

        /// <summary>
        /// Only the first link-local address added becomes LinkLocalAddress; later ones stay only
        /// in the list. Adding straight to the IPv6Addresses list skips this check.
        /// </summary>
        public void AddIPv6Address(IPv6Address address)
        {
            _ipv6Addresses.Add(address);
            if (address.IsIPv6LinkLocal && LinkLocalAddress == null)
            {
                LinkLocalAddress = address;
            }
        }

        public IPAddress PrimaryIPv4Address
        {
            get
            {
                bool loopbackAvailable = false;
                if (_ipv4Addresses.Count == 1)
                {
                    return _ipv4Addresses[0];
                }

                foreach (var address in IPv4Addresses)
                {
                    if (IPAddress.IsLoopback(address))
                    {
                        loopbackAvailable = true;
                        continue;
                    }
                    return address;
                }

                return loopbackAvailable ? IPAddress.Loopback : null;
            }
        }

        /// <summary>
        /// Returns the first address added, whether or not it is link-local, or null when the list
        /// is empty.
        /// </summary>
        public IPv6Address PrimaryIPv6Address
        {
            get
            {
                if (_ipv6Addresses.Count == 0) return null;
                return _ipv6Addresses[0];
            }
        }

        public override string ToString()
        {
            return Description;
        }

        #region Logging

        /// <summary>
        /// Used for logging things.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
