namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Constants of the air server. The flash command codes are not in the source: the values
    /// here are chosen in the style of Commands, so a real lock will not understand them until
    /// the codes are supplied.
    /// </summary>
    internal static class Constants
    {
        public const int ParallelActionsSleepSecsDelta = 5;
        public const int ParallelActionsSleepSecsMaxValue = 30;
        public const int ParallelActionsSleepSecsMinValue = 0;

        public const string XML_QUEUE_SELECT_LATEST = "SELECT CASE WHEN EXISTS (SELECT 1 FROM UpdateXmlQueue WHERE SerialNumber = @SerialNumber) THEN 1 ELSE 0 END";

        public const LAST_COMMS_ERROR_TYPE RESPONSE_TIMEOUT = LAST_COMMS_ERROR_TYPE.LAST_COMMS_ERROR_TIMEOUT;

        public const uint FLASH_ERASE = 0x30000014;
        public const uint FLASH_CMD_BANK_SWAP = 0x30000015;
        public const uint FLASH_CMD_BANK_START_WRITE = 0x30000016;
        public const uint FLASH_CMD_BANK_END_WRITE = 0x30000018;
        public const uint FLASH_CMD_BANK_QUERY = 0x70000014;
    }
}
