/*
 * Returns the local machine name and the IPv4 addresses that DNS resolves for it, as strings for
 * COM callers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.Comms
{
    [ComVisible(true)]
    [Guid("BC707B46-5C4E-4A77-AAB5-F2B09C7FDC3B")]
    [ProgId("Zalleren.Net2.Comms.System")]
    public class System : ISystem
    {
        private string MachineName => Environment.MachineName;
        public string Name()
        {
            return MachineName;
        }

        public string[] Addresses()
        {
            var ip_addresses = Dns.GetHostEntry(MachineName).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork);
            if (ip_addresses.Any() == false)
            {
                // Keeps the result non-empty: with no IPv4 entry, callers get the loopback address
                // alone.
                ip_addresses = new[] { IPAddress.Loopback };
            }
            return ip_addresses.Select(i => i.ToString()).ToArray();
        }
    }
}
