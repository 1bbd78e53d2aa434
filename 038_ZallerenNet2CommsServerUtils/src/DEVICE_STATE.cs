/*
 * Flags for device events; DeviceGoneOnline (5) has the same bits as DataReceived |
 * DatalineGoneSilent, and DeviceGoneOffline (6) as DeviceChanged | DatalineGoneSilent.
 */
using System;
using System.IO.Ports;
using Zalleren.Net2.CommsServer;
using log4net;

namespace Zalleren.Net2.CommsServerUtils
{
	[Flags]
	public enum DEVICE_STATE
	{
		None				= 0x00000000,
		DataReceived		= 0x00000001,
		DeviceChanged		= 0x00000002,
		DatalineGoneSilent	= 0x00000004,
		DeviceGoneOnline	= 0x00000005,
		DeviceGoneOffline	= 0x00000006
	}
}
