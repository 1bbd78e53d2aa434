/*
 * Exercises the event filters that sit between the comms server and the notification service. Once
 * registered, a filter hears Net2NotificationEvent from FakeCommsServer and control messages from
 * FakeNotificationService. It forwards matching notifications as typed events to NotifyEventAsync,
 * which collects them in Sent. Tests raise notifications built by Note, check which are forwarded
 * and with which fields, and send control messages that pause, resume, subscribe or unsubscribe.
 * xUnit creates a new class instance per test, so each test starts with fresh fakes.
 */
using System;
using System.Linq;
using Xunit;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Net2Server.Events;

namespace Zalleren.Net2.Net2Server.Events.Tests
{
    public class EventFilterTests
    {
        private readonly FakeCommsServer _comms = new FakeCommsServer();
        private readonly FakeNotificationService _notify = new FakeNotificationService();

        /// <summary>
        /// Every notification has SubAddrs 1, card 1234, event type 20 and a fixed date. Only the
        /// type, address and status vary.
        /// </summary>
        private static Net2Notification Note(NOTIFICATION_TYPE type, uint addrs, uint status = 0) =>
            new Net2Notification(type) { Addrs = addrs, SubAddrs = 1, AcuStatus = status, EventType = 20, CardNumber = 1234, EventDateTime = new DateTime(2024, 1, 2) };

        [Fact]
        public void DeviceEventFilter_ForwardsDeviceEventsWithUserAndArea_AndIgnoresOthers()
        {
            // The notification with Addrs 0 is dropped, and so is the ACUStatus one.
            new Net2DeviceEventFilter(_comms, _notify, new FakeEventsRepository()).Register();
            _comms.Raise(Note(Net2NotificationTypes.EventData, 5));
            _comms.Raise(Note(Net2NotificationTypes.EventData, 0));
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 5));

            var sent = Assert.IsType<EventsReportNotificationEvent>(Assert.Single(_notify.Sent));
            // FakeEventsRepository makes user id 1235 from card 1234 plus 1, and area "area 5/1"
            // from address 5 and sub-address 1.
            Assert.Equal((5, 1235, "area 5/1", 1234, 20), (sent.DeviceId, sent.UserId, sent.AreaName, sent.TokenNumber, sent.EventType));
        }

        [Fact]
        public void DeviceEventFilter_PausesWhenTheLastClientDisconnects()
        {
            new Net2DeviceEventFilter(_comms, _notify, new FakeEventsRepository()).Register();
            // A ClientDisconnected message carrying true stops forwarding, and one carrying false
            // turns it back on.
            _notify.Control(EventTopics.Client, ControlMessageTypes.ClientConnected, "client", true);
            _notify.Control(EventTopics.Client, ControlMessageTypes.ClientDisconnected, "client", true);
            _comms.Raise(Note(Net2NotificationTypes.EventData, 5));
            Assert.Empty(_notify.Sent);

            _notify.Control(EventTopics.Client, ControlMessageTypes.ClientDisconnected, "client", false);
            _comms.Raise(Note(Net2NotificationTypes.EventData, 5));
            Assert.Single(_notify.Sent);
        }

        [Theory]
        [InlineData(0x08u, false)]
        [InlineData(0x01u, true)]
        public void DoorOpenFilter_ForwardsDoorStatusWithLockState(uint status, bool locked)
        {
            // The theory data expect status 0x08 to give Locked false and 0x01 to give Locked
            // true.
            new Net2DeviceDoorOpenEventFilter(_comms, _notify).Register();
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 7, status));

            var sent = Assert.IsType<DoorEventNotificationEvent>(Assert.Single(_notify.Sent));
            Assert.Equal((7, locked), (sent.DoorId, sent.Locked));
        }

        [Fact]
        public void DoorOpenFilter_IgnoresOpenOnlyStatusAndOtherNotifications()
        {
            new Net2DeviceDoorOpenEventFilter(_comms, _notify).Register();
            // Status 0x20 alone gives no door event. EventData is ignored even with status 0x08,
            // which does produce an event as ACUStatus.
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 7, 0x20));
            _comms.Raise(Note(Net2NotificationTypes.EventData, 7, 0x08));
            Assert.Empty(_notify.Sent);
        }

        [Fact]
        public void DeviceStatusFilter_ForwardsStatusBits_AndIgnoresOthers()
        {
            new Net2DeviceStatusEventFilter(_comms, _notify).Register();
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 3, 0x0A));
            _comms.Raise(Note(Net2NotificationTypes.EventData, 3, 0x0A));

            var sent = Assert.IsType<DoorStatusNotificationEvent>(Assert.Single(_notify.Sent));
            var s = sent.Status;
            // Status 0x0A sets exactly PSUContactClosed and DoorContactClosed; the other four
            // flags stay false.
            Assert.Equal((3, true, true, false, false, false, false),
                (sent.DoorId, s.PSUContactClosed, s.DoorContactClosed, s.IntruderAlarmArmed, s.TamperContactClosed, s.AlarmTripped, s.DoorRelayOpen));
        }

        [Fact]
        public void DeviceStatusFilter_StopsWhenAllDeviceSubscribersLeave()
        {
            new Net2DeviceStatusEventFilter(_comms, _notify).Register();
            // Subscribing and then unsubscribing the all-devices key leaves no subscriber, so the
            // filter stops forwarding.
            _notify.Control(EventTopics.Net2DeviceStatus, ControlMessageTypes.Subscribe, EventsProxyServer.RSubscribeAllDevices, true);
            _notify.Control(EventTopics.Net2DeviceStatus, ControlMessageTypes.Unsubscribe, EventsProxyServer.RSubscribeAllDevices, true);
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 3, 0x0A));
            Assert.Empty(_notify.Sent);
        }

        [Fact]
        public void LockdownFilter_ForwardsEvents_AndIgnoresOthers()
        {
            new Net2LockdownEventFilter(_comms, _notify).Register();
            // The lockdown filter forwards before any control message arrives, and it ignores the
            // ACUStatus notification.
            _comms.Raise(Note(Net2NotificationTypes.EventData, 9));
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 9));

            var sent = Assert.IsType<EventsReportNotificationEvent>(Assert.Single(_notify.Sent));
            Assert.Equal((9, 1234, new DateTime(2024, 1, 2)), (sent.DeviceId, sent.TokenNumber, sent.EventTime));
        }

        [Fact]
        public void LockdownFilter_SuppressesAfterLastListenerEnds_AndResumesWhenLockdownLifted()
        {
            new Net2LockdownEventFilter(_comms, _notify).Register();
            // A Stop carrying true suppresses events, and a later Stop carrying false resumes
            // them.
            _notify.Control(EventTopics.LockdownEvents, ControlMessageTypes.Start, "lockdownActivated", true);
            _notify.Control(EventTopics.LockdownEvents, ControlMessageTypes.Stop, "lockdownActivated", true);
            _comms.Raise(Note(Net2NotificationTypes.EventData, 9));
            Assert.Empty(_notify.Sent);

            _notify.Control(EventTopics.LockdownEvents, ControlMessageTypes.Stop, "lockdownActivated", false);
            _comms.Raise(Note(Net2NotificationTypes.EventData, 9));
            Assert.Single(_notify.Sent);
        }

        [Fact]
        public void MusterPointFilter_ForwardsReadsAtASubscribedReportsMusterPoint_AndIgnoresOtherReaders()
        {
            var reports = new FakeRollCallReportsService();
            new MusterPointEventFilter(_comms, _notify, reports, new FakeEventsRepository()).Register();
            // Before any report is subscribed, the filter has no muster points and forwards
            // nothing.
            _comms.Raise(Note(CApCore.NotificationTypes.NotifyEventLog, 5));
            Assert.Empty(_notify.Sent);

            // Subscribing report 12 loads its muster points from FakeRollCallReportsService:
            // device 5, reader 1, "Front door". Address 5 matches; address 6 and the ACUStatus
            // notification do not.
            _notify.Control(EventTopics.RollCallEvents, ControlMessageTypes.Subscribe, "RollCallReportId", 12);
            _comms.Raise(Note(CApCore.NotificationTypes.NotifyEventLog, 5));
            _comms.Raise(Note(CApCore.NotificationTypes.NotifyEventLog, 6));
            _comms.Raise(Note(NOTIFICATION_TYPE.ACUStatus, 5));

            var sent = Assert.IsType<RollCallNotificationEvent>(Assert.Single(_notify.Sent));
            Assert.Equal((12, RollCallEventType.Mustered, "Front door", 1235),
                (sent.RollCallReportId, sent.RollCallEventType, sent.MusteredEventData.MusteredAt, sent.MusteredEventData.UserId));

            // After unsubscribing, the same read is no longer forwarded, so Sent still holds one
            // event.
            _notify.Control(EventTopics.RollCallEvents, ControlMessageTypes.Unsubscribe, "RollCallReportId", 12);
            _comms.Raise(Note(CApCore.NotificationTypes.NotifyEventLog, 5));
            Assert.Single(_notify.Sent);
        }
    }
}
