namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Values must line up one for one with the lock-side list of the same name, so add members
    /// only at the end.
    /// </summary>
    public enum LAST_COMMS_ERROR_TYPE
    {
        // NOTE: KEEP in match with AirComms::LAST_COMMS_ERROR_TYPE

        NONE = 0,
        NAK,
        BUSY,
        UNKNOWN_COMMAND,
        MAC_INVALID,
        COMMAND_FAILED,
        CRC_INVALID,
        MISSING_DATA,
        COMPACT_REQUIRED,
        NO_REPLY,
        COMMAND_FAILED_FATAL,
    }
}
