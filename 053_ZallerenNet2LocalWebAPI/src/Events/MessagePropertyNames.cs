namespace Zalleren.Net2.LocalWebApi.Events
{
    /// <summary>
    /// Names of the properties of an event message the hub groups and filters by; they are the
    /// property names of 009's NotificationEvent as the message is serialized.
    /// </summary>
    public static class MessagePropertyNames
    {
        public const string Occurred = "Occurred";
        public const string TriggerTime = "TriggerTime";
        public const string Tenant = "Tenant";
        public const string NotificationTypes = nameof(NotificationType);
    }

    /// <summary>
    /// The message property that carries a notification's type (NotificationEvent.NotificationType);
    /// only its name is used.
    /// </summary>
    public static class NotificationType
    {
    }

    /// <summary>
    /// Scopes the hub's group names start with.
    /// </summary>
    public static class EventScopes
    {
        public const string Control = "control";
        public const string Live = "live";
        public const string Lockdown = "lockdown";
    }
}
