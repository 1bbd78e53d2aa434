/*
 * Holds a device's current IPv4 address, subnet and gateway alongside separate static values, plus
 * a DHCP flag.
 */
using System.Net;


namespace Zalleren.Net2.IOBoardInterface
{
	public class DeviceV4IPInfo
	{
		public IPAddress IpAddress{get;set;}
		public IPAddress Subnet{get;set;}
		public IPAddress Gateway{get;set;}
		public IPAddress StaticIpAddress{get;set;}
		public IPAddress StaticSubnet{get;set;}
		public IPAddress StaticGateway{get;set;}
		public bool DHCPEnabled {get;set;}
	}
}
