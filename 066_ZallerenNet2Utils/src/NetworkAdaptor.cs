using System.Net;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Composite Object to capture the state of a Network adaptor.
    /// </summary>
    public class NetworkAdaptor
    {
        /// <summary>
        /// The IP address of this network adaptor.
        /// </summary>
        public IPAddress IPAddress;

        /// <summary>
        /// The subnet address of this network adaptor.
        /// </summary>
        public IPAddress Subnet;

        /// <summary>
        /// Construct from an IP address and a subnet.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="subnet"></param>
        public NetworkAdaptor(IPAddress ipAddress, IPAddress subnet)
        {
            // Both addresses are stored as given; null is not rejected here.
            IPAddress = ipAddress;
            Subnet = subnet;
        }
    }
}
