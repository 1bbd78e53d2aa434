/*
 * Records one board's detect reply, keyed by MAC address, with whether it responded and its IPv4
 * settings.
 */
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.IOBoardInterface
{
	public class DetectResponseRecord
	{
		public MACAddress MacAddress {get;set;}
		public bool Responded {get;set;}

		public DeviceV4IPInfo IpInfo {get;set;}
		public bool DhcpEnabled {get;set;}

		public DetectResponseRecord(MACAddress iobMac)
		{
			MacAddress = iobMac;
			// Starts as an empty instance so callers can fill its fields directly.
			IpInfo = new DeviceV4IPInfo();
		}
	}
}
