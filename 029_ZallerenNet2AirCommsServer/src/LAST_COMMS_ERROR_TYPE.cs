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

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        LAST_COMMS_ERROR_NONE = NONE,
        LAST_COMMS_ERROR_NO_ACK = NO_REPLY,
        LAST_COMMS_ERROR_TIMEOUT = COMMAND_FAILED_FATAL + 1,
        LAST_COMMS_ERROR_ROLE_CHANGED,
        LAST_COMMS_ERROR_ECN_LOST,
        LAST_COMMS_ERROR_UNEXPECTED_RESPONSE,
        LAST_COMMS_ERROR_INTERNAL,
    }
}
