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
        Ack,
        // The messages the event filters (054) and the local event hub (053) act on.
        Subscribe,
        Unsubscribe,
        ClientConnected,
        ClientDisconnected,
        SubscriberInit,
        SubscriberExit
    }

    public enum NotificationTypes
    {
        DoorStatus,
        EventsReportEvent,
        UpdateLockdownEvent,
        DoorEvent,
        // The system status streams the local event hub (053) groups by.
        SystemStatusEventsRaw,
        SystemStatusPreProcessed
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
        LockdownEvents,
        // The topics the event filters (054) listen on; Rollcall is the local event hub's (053)
        // name for RollCallEvents.
        Client,
        Doors,
        Net2DeviceStatus,
        Rollcall = RollCallEvents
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
