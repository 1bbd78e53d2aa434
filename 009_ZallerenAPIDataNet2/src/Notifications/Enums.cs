namespace Zalleren.APIData.Net2.Notifications
{
    public enum ControlMessageTypes
    {
        /// <summary>
        /// No explicit values, so each member's number is its position; reordering or inserting
        /// changes the number sent when the enum is serialized as an integer.
        /// </summary>
        Start,
        Stop,
        Ack
    }

    public enum NotificationTypes
    {
        DoorStatus,
        EventsReportEvent,
        UpdateLockdownEvent
    }

    public enum EventTopics
    {
        /// <summary>
        /// Position-based numbering here too; append new topics at the end.
        /// </summary>
        AllTopics,
        LiveEvents,
        DeviceEvents,
        RollCallEvents,
        LockdownEvents
    }

    public enum TokenCategory
    {
        Token,
        PIN,
        VehicleReg,
        Code
    }

    public enum RollCallEventType
    {
        Mustered,
        MarkedSafeRecordAdded,
        MarkedSafeRecordRemoved
    }
}
