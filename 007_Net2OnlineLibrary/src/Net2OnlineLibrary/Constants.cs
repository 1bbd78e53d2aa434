namespace Net2OnlineLibrary
{
    /// <summary>
    /// The notification queue's setting name, the SyncComplete values and the log texts.
    /// </summary>
    public static class Constants
    {
        public const string Net2OnlineQueueKey = "NotificationQueueConnectionString";
        public const string Email = "email";
        public const string Completed = "completed";
        public const string QueueConnectionStringMissing = "Net2Online notification queue connection string is missing.";
        public const string ServiceException = "Failed to create the Net2Online notification queue processor.";
    }
}
