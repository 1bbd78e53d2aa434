using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// The notification types RemotingLayer queues for monitored ACUs: events of a controller
    /// slot and of a PC-side source. The source does not give their NOTIFICATION_TYPE values;
    /// they are taken as the two Net2 event notifications.
    /// </summary>
    internal static class EventType
    {
        public const NOTIFICATION_TYPE SlotEvent = NOTIFICATION_TYPE.Net2Event;
        public const NOTIFICATION_TYPE PcsEvent = NOTIFICATION_TYPE.Net2EventEx;
    }

    /// <summary>
    /// Alarm kinds AcknowledgeAlarms tells apart. The stored code of a fire alarm is not in the
    /// source; it follows the alarm codes 0 to 3 of 027's LocalAlarmType.
    /// </summary>
    internal enum AlarmType
    {
        Fire = 4
    }
}
