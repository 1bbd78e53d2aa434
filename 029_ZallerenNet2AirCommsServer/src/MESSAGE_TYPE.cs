namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Numbers are fixed by the lock side; gaps such as 30, 31 and 33 are unused here.
    /// </summary>
    public enum MESSAGE_TYPE
    {
        // NOTE: KEEP in match with AirComms::MESSAGE_TYPE

        BROADCAST_SIGNAL_STRENGTH = 14,
        ORPHAN = 15,

        REPLY = 16,
        NAK = 17,
        BUSY = 18,
        UNKNOWN_COMMAND = 19,
        COMMAND_FAILED = 20,
        NO_REPLY = 21,
        /// <summary>
        /// COMMAND_FAILED1 to COMMAND_FAILED8 are the consecutive values 22 to 29.
        /// </summary>
        COMMAND_FAILED1 = 22,
        COMMAND_FAILED2 = 23,
        COMMAND_FAILED3 = 24,
        COMMAND_FAILED4 = 25,
        COMMAND_FAILED5 = 26,
        COMMAND_FAILED6 = 27,
        COMMAND_FAILED7 = 28,
        COMMAND_FAILED8 = 29,

        DEVICE_FOUND = 32,
        EVENT = 34,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        SEND_EVENT = EVENT,
        REQUEST,
        EBC,
        TBC,
        TOT,
        REI,
        OOR,
        BEC,
    };
}
