namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// The stored procedures and queries of the lock data. The procedures are not in the source;
    /// the queries take their values as parameters.
    /// </summary>
    internal static class NanoQuery
    {
        public const string DownloadUsersForNano = "pDownloadUsersForNano";
        public const string DownloadAllUsersForNano = "pDownloadAllUsersForNano";
        public const string DetermineSiteFromNano = "SELECT ISNULL((SELECT TOP 1 SiteBitmap FROM NanoUserSites WHERE SerialNumber = @SerialNumber AND UserId = @UserId), -1)";
    }

    internal static class Queries
    {
        public const string UPDATE_DEVICE_NEXT_FIRMWARE = "UPDATE [System data] SET next_firmware_file = @FirmwareFile WHERE combined_serial_number = @SerialNumber";
    }

    internal static class NanoConstants
    {
        /// <summary>
        /// Highest access level number stored as an access-level allocation; above it a user has
        /// individual permissions, and the highest card number (a missing card reads as uint.MaxValue); the value is not in the source.
        /// </summary>
        public const uint UserSetReceivedFlag = 0xFFFFFFFE;

        /// <summary>Milliseconds to wait for a worker thread to end.</summary>
        public const int ShortDelay = 1000;
    }

    /// <summary>Data access settings of the air server.</summary>
    internal sealed class AppDaoFactory
    {
        public static AppDaoFactory Instance { get; } = new AppDaoFactory();

        /// <summary>
        /// First card number of the 32-bit card format (the value is not in the source).
        /// </summary>
        public int VmMifareCardBaseNumber { get; } = 0x40000000;
    }
}
