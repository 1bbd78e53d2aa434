/*
 * Reads the UDP multicast group address, server port, TTL and client timeout from appSettings on
 * every access, returning a fixed default whenever a key is missing or fails to parse.
 */
using System.Net;
using System.Configuration;

namespace Zalleren.Net2.CommsServerUtils
{
	internal sealed class UdpMulticastGroupSettings
	{
		private UdpMulticastGroupSettings()
		{
		}

		public static IPAddress GroupAddress
		{
			get
			{
				// A missing key makes Parse throw, so the catch returns the default instead.
				try
				{
					return(IPAddress.Parse(ConfigurationSettings.AppSettings["UdpMulticastGroup"]));
				}
				catch
				{
					return(IPAddress.Parse("239.255.0.0"));
				}
			}
		}

		public static int ServerPort
		{
			get
			{
				try
				{
					return(int.Parse(ConfigurationManager.AppSettings["UdpMulticastServerPort"]));
				}
				catch
				{
					return(5000);
				}
			}
		}

		public static int DefaultGroupTTL
		{
			get
			{
				try
				{
					return(int.Parse(ConfigurationManager.AppSettings["UdpMulticastTTL"]));
				}
				catch
				{
					return(1);
				}
			}
		}

		/// <summary>
		/// In milliseconds; LocateService clamps the value to between 10 and 60000.
		/// </summary>
		public static int DefaultClientTimeout
		{
			get
			{
				try
				{
					return(int.Parse(ConfigurationManager.AppSettings["UdpMulticastClientTimeout"]));
				}
				catch
				{
					return(100);
				}
			}
		}
	}
}
