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
		BRIDGE_DISCONNECTED,

		// The names the air server (029) uses.
		CONNECTING = DETECTING_BRIDGE,
		CONNECTED = BRIDGE_CONNECTED,
		DISCONNECTED = BRIDGE_DISCONNECTED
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
		MainReader,

		// The names the air server (029) uses: the same value where a member above means the
		// same lock or reader, new members otherwise (their codes are not in the source).
		eDT_NoDevice = Unknown,
		Reader = Nano,
		EasyproxReader = EasyProxNano,
		MifareEasyproxReader = EasyProxNanoMifare,
		EP2Reader = Easyprox2,
		EasyProxII = Easyprox2,
		PaxLocReader = PaxLoc,
		PaxLockDev = PaxLoc,
		PaxLocMfReader = PaxLocMifare,
		PaxLockMifareDev = PaxLocMifare,
		PaxLocUsReader = PaxLocUs,
		PaxLockUsDev = PaxLocUs,
		PaxLocMk2DevReader = PaxLocMk2Dev,
		PaxLockMk2Dev = PaxLocMk2Dev,
		PaxLocMk2EuReader = PaxLocMk2Eu,
		PaxLockMk2EuDev = PaxLocMk2Eu,
		PaxLocMk2UsReader = PaxLocMk2Us,
		PaxLockMk2UsDev = PaxLocMk2Us,
		PaxLocMk2EuReaderX = PaxLocMk2EuX,
		PaxLockMk2EuXDev = PaxLocMk2EuX,
		PaxLocMk2UsReaderT = PaxLocMk2UsT,
		PaxLockMk2UsTDev = PaxLocMk2UsT,
		UnifiedGen2 = UnifiedPaxlockGen2,
		PaxLockMk2DevIndoor = MainReader + 1,
		EnforcerEu,
		EnforcerUs,
		EnforcerCombinedChannelDev,
		Peripheral,
		PdcNano,
		Easyprox,
		Easylock,
		AirElite_Wifi,
		AirElite_Wireless,
		LightningMK3,
		Site,
		SiteWireless,
		SiteWIFI,
		SiteWIFIPOE,
		EasyProx,
		EasyProxWIFI,
		EasyEntranceKit,
		NT1,
		NT2,
		NT3,
		NT4,
		NTk,
		TablePro,
		NX4,
		NX4S,
		NX8W8R,
		Uno2,
		Uno2S,
		Artemis,
		Artemis2,
		Ares,
		Ares2,

		// The names the comms server (036) and the core managers (039) use; their codes are not
		// in the source. They stay below 256, as the device type goes in a byte.
		ACU,
		BASE_LINE_IO_BOARD,
		EXTERNAL_IO_BOARD,
		INTEGRATED_READER_1,
		INTEGRATED_READER_2,
		INTEGRATED_READER_5,
		INTEGRATED_READER_7,
		INTEGRATED_READER_8,
		Minus,
		MultiFunction,
		N2Panel,
		OmnicrediACU,
		ServerInterface,
		TelbenorPanel,
		TriSec1,
		ZallerenIOBoard,
		Acu100,
		Acu500,
		AC5000,
		NC3200,
		IO2,
		Nano8,
		Nano20,
		CommsACU,
		NANO = Nano,

		// The device kinds the triggers and actions (027) pick doors and wireless locks by;
		// their codes are not in the source.
		VariableReaderInfo = CommsACU + 1,
		NonBioMetricInfo,
		Lock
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
		UnifiedPaxlockGen2		= 21,

		// The names the air server (029) uses (EasyLatchPro's code is not in the source).
		ExCT_NoDevice = Unknown,
		PaxlocMk2Development = PaxLocMk2Dev,
		PaxlocMk2EU = PaxLocMk2Eu,
		PaxlocMk2US = PaxLocMk2Us,
		PaxlocMk2EuX = PaxLocMk2EuX,
		PaxlocMk2UsT = PaxLocMk2UsT,
		PaxlocUnified = UnifiedPaxlockV1,
		PaxlocUnifiedGen2 = UnifiedPaxlockGen2,
		EasyLatchPro
	}
}
