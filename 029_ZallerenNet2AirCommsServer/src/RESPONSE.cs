namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Reply codes a bridge gives for a sent message (AirChannel.SendMessage). The codes are not in
    /// the source: they are taken from MESSAGE_TYPE, the one after RETRY_ECN_LOST being BEC as
    /// SendMessage logs it.
    /// </summary>
    internal static class RESPONSE
    {
        public const byte READ_ADDR_HEADER = (byte)MESSAGE_TYPE.REPLY;
        public const byte RETRY_TIMEOUT = (byte)MESSAGE_TYPE.TOT;
        public const byte RETRY_DUTY_CHANGE = (byte)MESSAGE_TYPE.TBC;
        public const byte RETRY_ECN_LOST = (byte)MESSAGE_TYPE.OOR;
    }

    /// <summary>
    /// The range of reply codes by which a lock refuses a command: COMMAND_FAILED1 to
    /// COMMAND_FAILED8 (code - GENERAL_CMD_START + 1 numbers them).
    /// </summary>
    internal static class NanoBoardToNw
    {
        public const byte GENERAL_CMD_START = (byte)MESSAGE_TYPE.COMMAND_FAILED1;
        public const byte EAB_CMD_END = (byte)MESSAGE_TYPE.COMMAND_FAILED8;
    }
}
