namespace Zalleren.Net2.BusinessFunctionality
{
    /// <summary>
    /// Hidden-constant table of event codes. The real table is not in the source: each call returns
    /// its key.
    /// </summary>
    internal static class NotificationEventCodes
    {
        public static int aj(int key)
        {
            return key;
        }
    }
}
