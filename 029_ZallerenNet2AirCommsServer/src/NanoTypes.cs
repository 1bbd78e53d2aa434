using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Older names of lock types that callers compare with INano.Type, as DeviceType values.
    /// </summary>
    internal static class SCD_TYPE
    {
        public const DeviceType SCD_2_PK_READER = DeviceType.EasyproxReader;
    }

    internal static class ConnectedReaderTypes
    {
        public const DeviceType net1 = DeviceType.Classic;
    }

    internal static class DAL
    {
        internal static class ACU_TYPE
        {
            public const DeviceType NANO2 = DeviceType.Nano;
        }
    }

    /// <summary>Online countdown (seconds) a newly bound lock starts with.</summary>
    internal enum OnlineStatusCountdown
    {
        INITIAL_COUNTDOWN = 60
    }

    /// <summary>Length of the name columns of a new lock's row.</summary>
    internal enum AddNano
    {
        NAME = 50
    }

    internal static class Translations
    {
        public const string SPACE_HYPHEN_SPACE = " - ";
        public const string CLOSE_BRACKET = ")";
    }

    internal static class ASCIIParameters
    {
        public const string SERIAL_NUMBER = "@nanoserialnumber";
    }

    /// <summary>
    /// How far ahead of the server's clock a lock's event time may be before the lock's clock
    /// counts as wrong (seconds; the value is not in the source).
    /// </summary>
    internal static class SantizeClockForComms
    {
        public const int GetMaxControllerClockWindowForComms = 300;
    }
}
