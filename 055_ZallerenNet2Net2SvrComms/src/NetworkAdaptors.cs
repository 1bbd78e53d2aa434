using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using log4net;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Process-wide cache of adaptors, filled once when the type is first used. Later network
    /// changes are only seen after Refresh or a forced Get call.
    /// </summary>
    public static class NetworkAdaptors
    {
        #region Logging

        /// <summary>
        /// Used for logging things.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// The list of network adaptors
        /// </summary>
        private static Dictionary<string, NetworkAdaptor> _networkAdaptors;
        /// <summary>
        /// The list of network adaptors that have IPv4 support enabled
        /// </summary>
        private static Dictionary<string, NetworkAdaptor> _listOfLinkLocalIPv4NetworkAdaptors;

        /// <summary>
        /// The list of non-loopback network adaptors that have IPv6 support enabled and a link-local address
        /// </summary>
        private static Dictionary<string, NetworkAdaptor> _listOfLinkLocalIPv6NetworkAdaptors;

        /// <summary>
        /// Initialise the adapters
        /// </summary>
        static NetworkAdaptors()
        {
            // Any exception thrown here surfaces as TypeInitializationException, and the type
            // cannot be used afterwards.
            Refresh();
        }

        /// <summary>
        /// Refresh the network adaptors available on the machine
        /// </summary>
        public static void Refresh()
        {
            logger.Debug("Updating IP addresses...");
            // Do it this way rather than using Dns.Resolve() to avoid a DNS lookup
            _networkAdaptors = null;
            

            // Clearing empties any dictionary a caller got from an earlier Get call before the
            // reference is dropped. Callers should not keep those results across a refresh.
            if (_listOfLinkLocalIPv4NetworkAdaptors != null)
            {
                _listOfLinkLocalIPv4NetworkAdaptors.Clear();
            }
            _listOfLinkLocalIPv4NetworkAdaptors = null;
            if (_listOfLinkLocalIPv6NetworkAdaptors != null)
            {
                _listOfLinkLocalIPv6NetworkAdaptors.Clear();
            }
            
            _listOfLinkLocalIPv6NetworkAdaptors = null;

            // A new dictionary replaces the old one. NetworkAdaptor objects already handed out
            // keep their old values.
            _networkAdaptors = new Dictionary<string, NetworkAdaptor>();

            // Get all the network adaptors
            var adaptors = NetworkInterface.GetAllNetworkInterfaces();
            logger.Debug("I got the adaptors.");
            for (var i = 0; i < adaptors.Length; i++)
            {
                var adaptor = adaptors[i];
                // Interfaces that are down or PPP are left out entirely, so GetNetworkAdaptorById
                // will not find them.
                if (adaptor.OperationalStatus == OperationalStatus.Up &&
                    adaptor.NetworkInterfaceType != NetworkInterfaceType.Ppp)
                {
                    logger.Debug("Found adaptor");
                    IPInterfaceProperties properties = adaptor.GetIPProperties();
                    if (properties == null)
                    {
                        logger.Debug("No properies for this adaptor, skipping...");
                        continue;
                    }
                    // Create the adaptor
                    NetworkAdaptor networkAdaptor = new NetworkAdaptor()
                    {
                        Id = adaptor.Id,
                        PhysicalAddress = adaptor.GetPhysicalAddress().ToString(),
                        Name = adaptor.Name,
                        Description = adaptor.Description,
                        IsLoopback = adaptor.NetworkInterfaceType == NetworkInterfaceType.Loopback,
                        SupportsIPv4 =
                            adaptor.Supports(NetworkInterfaceComponent.IPv4),
                        SupportsIPv6 =
                            adaptor.Supports(NetworkInterfaceComponent.IPv6),
                        SupportsMulticast = adaptor.SupportsMulticast,
                        NetworkInterfaceType = adaptor.NetworkInterfaceType
                    };
                    // IPv4Index stays 0 when IPv4 is unsupported or its properties are null. The
                    // same holds for IPv6Index below.
                    if (networkAdaptor.SupportsIPv4)
                    {
                        // Get the index out of the adaptor for this IP type (which we need for changing source address)
                        logger.Debug("This adaptor says it supports IPv4...");
                        var ipv4Properties = properties.GetIPv4Properties();
                        if (ipv4Properties != null)
                        {
                            logger.DebugFormat("Found IPv4 index {0}", ipv4Properties.Index);
                            networkAdaptor.IPv4Index = ipv4Properties.Index;
                        }
                    }

                    if (networkAdaptor.SupportsIPv6)
                    {
                        // Get the index out of the adaptor for this IP type (which we need for changing source address)
                        logger.Debug("This adaptor says it supports IPv6...");
                        var ipv6Properties = properties.GetIPv6Properties();
                        if (ipv6Properties != null)
                        {
                            logger.DebugFormat("Found IPv6 index {0}", ipv6Properties.Index);
                            networkAdaptor.IPv6Index = ipv6Properties.Index;
                        }
                    }

                    logger.Debug("Recording all the unicast addresses...");
                    // Only IPv4 and IPv6 unicast addresses are recorded. Other families are
                    // ignored.
                    foreach (var address in properties.UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            networkAdaptor.AddIPv4Address(address.Address);
                        }

                        if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            // The byte-array constructor leaves the scope id at zero, so it is
                            // copied across separately.
                            var newAddress = new IPv6Address(address.Address.GetAddressBytes());
                            newAddress.ScopeId = address.Address.ScopeId;
                            networkAdaptor.AddIPv6Address(newAddress);
                        }
                    }

                    // If we aren't already in the list then add it to the listing
                    if (!_networkAdaptors.ContainsKey(networkAdaptor.Id))
                    {
                        _networkAdaptors.Add(networkAdaptor.Id, networkAdaptor);
                    }
                }
            }
            logger.Debug("And thats it really....");
        }

        /// <summary>
        /// Get the list of IPv4 enabled adaptors
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, NetworkAdaptor> GetListOfIPv4EnabledNetworkAdaptors()
        {
            return GetListOfIPv4EnabledNetworkAdaptors(false);
        }

        /// <summary>
        /// Get the list of IPv4 enabled adaptors
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public static Dictionary<string, NetworkAdaptor> GetListOfIPv4EnabledNetworkAdaptors(bool force)
        {
            if (force)
            {
                Refresh();
                // Just in case it wasn't set before, remove the cached object.
                if (_listOfLinkLocalIPv4NetworkAdaptors != null)
                {
                    _listOfLinkLocalIPv4NetworkAdaptors = null;
                }
            }

            // Built lazily from the current adaptor dictionary. The cached instance itself is
            // returned, so changes made by a caller are seen by later callers until the next
            // Refresh.
            if (_listOfLinkLocalIPv4NetworkAdaptors == null)
            {
                logger.Debug("Reloading list of IPv4 adaptors...");
                _listOfLinkLocalIPv4NetworkAdaptors = new Dictionary<string, NetworkAdaptor>();

                // We need to make a copy since those cross-references tend to screw-up when the original changes
                List<NetworkAdaptor> list = _networkAdaptors.Values.ToList();
                foreach (var networkAdaptor in list)
                {
                    // Filtered on SupportsIPv4 alone, so loopback adaptors and adaptors with no
                    // IPv4 address are included.
                    if (networkAdaptor.SupportsIPv4)
                    {
                        _listOfLinkLocalIPv4NetworkAdaptors.Add(networkAdaptor.Id, networkAdaptor);
                    }
                }
            }

            return _listOfLinkLocalIPv4NetworkAdaptors;
        }


        /// <summary>
        /// Get the list of IPv6 enabled adaptors
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, NetworkAdaptor> GetListOfIPv6EnabledNetworkAdaptors()
        {
            return GetListOfIPv6EnabledNetworkAdaptors(false);
        }

        /// <summary>
        /// Get the list of IPv6 enabled adaptors
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public static Dictionary<string, NetworkAdaptor> GetListOfIPv6EnabledNetworkAdaptors(bool force)
        {
            if (force)
            {
                Refresh();
                // Just in case it wasn't set before, remove the cached object.
                if (_listOfLinkLocalIPv6NetworkAdaptors != null)
                {
                    _listOfLinkLocalIPv6NetworkAdaptors = null;
                }
            }

            if (_listOfLinkLocalIPv6NetworkAdaptors == null)
            {
                logger.Debug("Reloading list of IPv6 adaptors...");
                _listOfLinkLocalIPv6NetworkAdaptors = new Dictionary<string, NetworkAdaptor>();

                // We need to make a copy since those cross-references tend to screw-up when the original changes
                List<NetworkAdaptor> list = _networkAdaptors.Values.ToList();
                foreach (var networkAdaptor in list)
                {
                    // Keeps only adaptors that support IPv6, are not loopback and have a
                    // link-local address.
                    if (networkAdaptor.SupportsIPv6)
                    {
                        if (!networkAdaptor.IsLoopback)
                        {
                            if (networkAdaptor.LinkLocalAddress != null)
                            {
                                _listOfLinkLocalIPv6NetworkAdaptors.Add(networkAdaptor.Id, networkAdaptor);
                            }
                        }
                    }
                }
            }

            return _listOfLinkLocalIPv6NetworkAdaptors;
        }

        public static NetworkAdaptor GetNetworkAdaptorById(string id)
        {
            // Throws KeyNotFoundException for an unknown id and ArgumentNullException for null.
            return _networkAdaptors[id];
        }
    }
}
