// Constant and query classes the comms server names but that are not in the source. Called members
// only. Where the value is product text that the source does not give (log texts, SQL, registry value
// names, table and column names, manifest descriptors) the member holds its own name as text; SQL
// named this way runs as the stored procedure of that name. Numbers are worked out from their callers
// where they can be; the others say that their value is not in the source.
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    internal static class Net2ServerConstants
    {
        /// <summary>Function codes of the ACUNonVolatileWrite table.</summary>
        internal enum ACUNonVolatileWriteFunctions
        {
            cmd_APB_ARRAY
        }

        public const string ChannelNotFoundLogError = "ChannelNotFoundLogError";
        public const string GeneratingOpenListMessages = "GeneratingOpenListMessages";
        public const string GeneratingMessageStatusLock = "GeneratingMessageStatusLock";
        public const string OCA_01_FORMATTING = "OCA_01_FORMATTING";
        public const string EntryGrationSetStatus = "EntryGrationSetStatus";
        public const string EntryGrationNonVolatileSetStatus = "EntryGrationNonVolatileSetStatus";
        public const string ExitGrantClearStatus = "ExitGrantClearStatus";
        public const string ExitGrantNonVolatileClearStatus = "ExitGrantNonVolatileClearStatus";
        public const string NoDirectionStatus = "NoDirectionStatus";
        public const string NoDirectionStatusNonVolatileFixed = "NoDirectionStatusNonVolatileFixed";
        public const string ReverseConvertCardToACUTableIndexes = "ReverseConvertCardToACUTableIndexes";
        public const string ReverseConvertCardToACUTableIndexesNonVolatile = "ReverseConvertCardToACUTableIndexesNonVolatile";
    }

    internal static class DbTablesAndColumns
    {
        public const string TableAreasToIo = "TableAreasToIo";
        public const string ColumnSubAddress = "ColumnSubAddress";
        public const string ColumnIsEntryNotExit = "ColumnIsEntryNotExit";
        public const string ColumnAreaID = "ColumnAreaID";
        public const string ColumnAntiPassbackType = "ColumnAntiPassbackType";
        public const string ColumnAntiPassbackLockout = "ColumnAntiPassbackLockout";
    }

    /// <summary>Registry value names of the time and attendance reports.</summary>
    internal static class ReportRegistry
    {
        public const string ShowLastPosition = "ShowLastPosition";
        public const string WarningDuration = "WarningDuration";
        public const string OutWorking = "OutWorking";
        public const string ShowPrintButton = "ShowPrintButton";
        public const string ReportPath = "ReportPath";
        public const string UserWeekStart = "UserWeekStart";
        public const string ZallerenSite = "ZallerenSite";
        public const string RecurringInterval = "RecurringInterval";
    }

    /// <summary>Framing of controller messages read from a TCP stream (TcpComms).</summary>
    internal static class Net2Comms
    {
        /// <summary>End of a controller frame.</summary>
        public const byte CHAR_ETX = (byte)Net2ControlCharacters.ETX;
        /// <summary>Size of the read buffer; reads start at offset 0 of it.</summary>
        public const int kMAXMESSAGEBUFFERSIZE = CommsChannelBufferSizes.InBufferSize;
        public const int kINITIALYOFFSET = 0;
        /// <summary>Step of the backwards scan for the frame end, one byte at a time.</summary>
        public const int kFINALBYTEOFFSET = 1;
    }

    /// <summary>USB (FTDI) read buffer.</summary>
    internal static class N2Comms
    {
        public const int BUFFER_SIZE = CommsChannelBufferSizes.InBufferSize;
    }

    internal static class CommsChannelBufferSizes
    {
        /// <summary>The channel receive buffer, as CommsChannel.IN_BUFFER_SIZE.</summary>
        public const int InBufferSize = 4096;
    }

    internal static class Constants
    {
        public const string GroupIdColumn = "GroupIdColumn";
        public const string AccessAllowedColumn = "AccessAllowedColumn";
        public const string EventEnvelopePattern = "EventEnvelopePattern";
        public const string EventsPattern = "EventsPattern";
        public const int InBufferSize = CommsChannelBufferSizes.InBufferSize;
    }

    internal static class SQLQueries
    {
        public const string DelTADataFromTempTable_Default = "DelTADataFromTempTable_Default";
        public const string UpdateZeroSeconds = "UpdateZeroSeconds";
        public const string LoggedIn = "LoggedIn";
    }

    internal static class QuickQueries
    {
        public const string WhosIn = "WhosIn";
    }

    internal static class QueryConstants
    {
        public const string KEY_PARAM = "KEY_PARAM";
    }

    /// <summary>Bootloader generations reported by a Net2 Plus controller (values not in the source).</summary>
    internal enum AcuBootloaderTypes
    {
        MK1 = 1,
        MK2 = 2
    }

    internal static class CardNumberConstants
    {
        public const string SIX_DIGIT_FORMAT_SPECIFIER = "D6";
        public const string EIGHT_DIGIT_FORMAT_SPECIFIER = "D8";
    }

    internal enum ACUTypes
    {
        AD200
    }

    /// <summary>Record sets a client refreshes after a notification (Net2Notification.RefreshRecordsets; value not in the source).</summary>
    internal static class DC_Notifications
    {
        public const int DC_ASSOC_READERS = 1;
    }

    /// <summary>Device descriptors of the firmware manifest.</summary>
    internal static class FirmwareManifest
    {
        public const string MinusDeviceDescriptor = "MinusDeviceDescriptor";
        public const string GatewayDeviceDescriptor = "GatewayDeviceDescriptor";
        public const string RosslareDeviceDescriptor = "RosslareDeviceDescriptor";
    }

    /// <summary>OutputTakeover values of an anti-passback output (values not in the source).</summary>
    internal enum AntiPassbackTakeOver
    {
        takeover = 1,
        applyLockdown = 2
    }

    /// <summary>Retry counts of firmware messages.</summary>
    internal static class N2FWDefaults
    {
        internal static class EntryPointRetry
        {
            /// <summary>Retries over two seconds (value not in the source).</summary>
            public const int Retry_2S = 2;
        }
    }

    internal enum Net2ReaderMode
    {
        ReaderCitizenIdMode
    }

    internal enum DeviceLockActionCode
    {
        DeviceLockNonVolatileCancelLockdown
    }
}
