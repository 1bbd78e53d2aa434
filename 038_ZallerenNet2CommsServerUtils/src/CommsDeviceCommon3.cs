using System.IO.Ports;
using Zalleren.Net2.CommsServer;
using log4net;

namespace Zalleren.Net2.CommsServerUtils
{
	public enum BRIDGE_CONNECTION_STATE
	{
		INVALID,
		DETECTING_BRIDGE,
		BRIDGE_CONNECTED,
		BRIDGE_DISCONNECTED
	}

	public enum DeviceType
	{
		Unknown					= 0,
		Classic					= 1,
		Nano					= 2,
		Plus					= 3,
		EasyProxNano			= 4,
		EasyProxNanoMifare		= 5,
		Easyprox2				= 6,
		PaxLoc					= 7,
		PaxLocMifare			= 8,
		PaxLocUs				= 9,
		PaxLocMk2Dev			= 10,
		PaxLocMk2Eu				= 11,
		PaxLocMk2Us				= 12,
		PaxLocMk2EuX			= 13,
		PaxLocMk2UsT			= 14,
		UnifiedPaxlockV1		= 20,
		UnifiedPaxlockGen2		= 21,
		// The devices OccurrenceDeviceInformation describes.
		OC300,
		Admittor,
		X921N,
		X921CM,
		Delegate,
		MainReader
	}

	public enum ExDeviceType
	{
		Unknown					= 0,
		PaxLocMk2Dev			= 10,
		PaxLocMk2Eu				= 11,
		PaxLocMk2Us				= 12,
		PaxLocMk2EuX			= 13,
		PaxLocMk2UsT			= 14,
		UnifiedPaxlockV1		= 20,
		UnifiedPaxlockGen2		= 21
	}
}
