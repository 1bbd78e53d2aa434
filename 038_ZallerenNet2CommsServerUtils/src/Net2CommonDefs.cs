namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Values of the controller event encoding that Net2Event decodes.
    /// </summary>
    public static class Net2CommonDefs
    {
        /// <summary>
        /// Every byte of a controller message lies in 0x00-0x63, one base-100 digit each.
        /// </summary>
        public const int ZALLEREN_RADIX = 100;

        /// <summary>
        /// An event type's high digit is sent offset by this value (the offset the server uses,
        /// Net2Event.EVENTTYPE_MSG_OFFSET); lower values are not controller events.
        /// </summary>
        public const int ACU_MSG_HDR = (int)Net2Event.EVENTTYPE_MSG_OFFSET;
    }
}
