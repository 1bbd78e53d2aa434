namespace Zalleren.Net2.Hardware
{
    /// <summary>
    /// Network constants of the IP IO boards.
    /// </summary>
    public static class HardwareConstants
    {
        /// <summary>Port the server listens on for board heartbeats (IPDeviceMonitor).</summary>
        public const uint NET2_SERVER_HEARTBEAT_PORT = 44332;
        /// <summary>Milliseconds between heartbeats; IPDeviceMonitor marks a board offline after 16 missed ticks of 410 ms.</summary>
        public const uint HEARTBEAT_RATE = 2000;
        /// <summary>Time a board is given to apply new IP settings and restart its network.</summary>
        public const int WAIT_TIME_IOBOARD_REPLY_MILLISECONDS = 5000;

        /// <summary>Third byte of the link-local (APIPA) range 169.254.1.0 - 169.254.254.255.</summary>
        public enum DEVICE_APIPA_RANGE_RAW_X
        {
            FIRST_BYTE = 1,
            LAST_BYTE = 254
        }
    }
}

namespace Zalleren.Net2.Hardware
{
    /// <summary>
    /// Address texts of the IP IO boards.
    /// </summary>
    public static class IP
    {
        /// <summary>An unset address (IPAddress.Any), as Detect fills missing static settings.</summary>
        public const string PLAIN_IP = "0.0.0.0";
    }
}
