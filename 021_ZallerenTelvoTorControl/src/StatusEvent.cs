namespace Zalleren.DVR.TelvoTor
{
    /// <summary>
    /// Status reasons the netvuhd library passes to the status callback. The numbers are those of
    /// the library's DM3_STATUS codes (see DM3_STATUS_CODE in Zalleren.DVRDetailDiscovery); the two
    /// display-form reasons have no code there and follow on after the last one.
    /// </summary>
    public static class StatusEvent
    {
        public const int COMPLETE = 0;                          // DM3_STATUS_CONNECTED
        public const int FAILED = 1;                            // DM3_STATUS_CONNECT_ERROR
        public const int IMAGE_AUTHENTICATION_SUCCEEDED = 7;    // DM3_STATUS_LOGON
        public const int IMAGE_AUTHENTICATION_FAILED = 8;       // DM3_STATUS_LOGON_FAIL
        public const int MOUSE_CLICK = 19;                      // DM3_STATUS_CLICK
        public const int NO_CONNECTION_STATUS_MESSAGE = 37;     // DM3_STATUS_NOT_CONNECTED
        public const int FORM_CLOSED = 38;
        public const int FORM_DESTROYED = 39;
    }

    /// <summary>
    /// Display modes of the netvuhd library: one camera, four tiles, nine tiles. Discovery
    /// connects in mode 1 and the viewer addresses a single camera in mode 0.
    /// </summary>
    public static class DMApiEnum
    {
        public const int DMAPIMode_Single = 0;
        public const int DMAPIMode_1x2 = 1;
        public const int DMAPIMode_2x2 = 2;
    }
}
