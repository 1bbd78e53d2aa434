namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Category ids LoginConfig shows by default. The OEM library that defines them is not in the
    /// source; these are plain ids from the start of the category list.
    /// </summary>
    internal static class OEMLibrary
    {
        public const int CID_ALARM = 0;
        public const int CID_EVENT_LOGGING = 1;
        public const int CID_DOOR = 2;
        public const int CID_MISC_EVENTS = 3;
    }
}
