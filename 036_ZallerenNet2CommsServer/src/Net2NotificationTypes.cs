using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// The notification kinds the server events filters (054) forward, as the kinds this server
    /// raises. NotificationPipe raises every door event, accepted or rejected, as
    /// NOTIFICATION_TYPE_DOOR_EVENT with the event's data, so a token refused during or after
    /// validation arrives under that kind too.
    /// </summary>
    public static class Net2NotificationTypes
    {
        public const NOTIFICATION_TYPE EventData = NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT;
        public const NOTIFICATION_TYPE TokenValidationFailedDuring = NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT;
        public const NOTIFICATION_TYPE TokenValidationFailedPost = NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT;
    }

    /// <summary>
    /// The event-log notification the muster point filter (054) matches readers against: a door
    /// event, which carries the device address and reader sub-address.
    /// </summary>
    public static class CApCore
    {
        public static class NotificationTypes
        {
            public const NOTIFICATION_TYPE NotifyEventLog = NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT;
        }
    }
}
