namespace Net2OnlineLibrary
{
    /// <summary>
    /// Code of a notification read from the Net2 Online queue; it travels as its name.
    /// </summary>
    public enum NotificationCode
    {
        SyncComplete
    }
}
