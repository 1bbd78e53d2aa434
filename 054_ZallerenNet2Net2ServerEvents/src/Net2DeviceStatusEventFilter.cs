/*
 * Turns ACU status notifications from the comms server into door status notification events,
 * publishing them only while the listener count allows. Register attaches two handlers. One takes
 * comms-server notifications and decodes the status bits with a flags enum. The other takes
 * control messages from the notification service and keeps a listener count, which the
 * notification path checks before it publishes. UnRegister detaches both handlers.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.Net2Server.Events
{
    public class Net2DeviceStatusEventFilter : IEventsFilter
    {
        /// <summary>
        /// Each member is one bit of AcuStatus. For example, AcuStatus 40 (8 + 32) sets
        /// DoorContactClosed and DoorOpen, and every other decoded property is false.
        /// </summary>
        [Flags]
        public enum DoorStatusFlags
        {
            NoFlagSet = 0,
            IntruderAlarm = 1 << 0,
            PSUIsOK = 1 << 1,
            TamperStatusGood = 1 << 2,
            DoorContactClosed = 1 << 3,
            AlarmTripped = 1 << 4,
            DoorOpen = 1 << 5
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private readonly ICommsServer _commsServer;
        private readonly INotificationService _notifyService;
        /// <summary>
        /// -1 means listeners are not being counted, so notifications pass. 0 means counting is on
        /// but nobody is subscribed, so notifications are dropped. A positive value is the number
        /// of subscribers.
        /// </summary>
        private int _clientListeners = -1;

        public Net2DeviceStatusEventFilter(ICommsServer commsServer, INotificationService notifyService)
        {
            _commsServer = commsServer;
            _notifyService = notifyService;
        }

        /// <summary>
        /// async void fits the event handler signature. Failures inside OnNextEvent are caught and
        /// logged there, so they do not escape this handler.
        /// </summary>
        private async void OnNetNotificationEvent(object s, Net2NotificationEventArgs e)
        {
            await this.OnNextEvent(s, e).ConfigureAwait(false);
        }

        async Task OnNextEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            // Only exactly zero suppresses. The untracked value -1 lets notifications through, so
            // publishing happens before any subscribe-all control message arrives.
            if (_clientListeners == 0) return;

            try
            {
                // Other notification types are ignored. The notification address is cast to int
                // and used as DoorId.
                if (net2NotificationEventArgs.Notification.NotificationType == NOTIFICATION_TYPE.ACUStatus)
                    await _notifyService.NotifyEventAsync(new DoorStatusNotificationEvent
                    {
                        DoorId = (int) net2NotificationEventArgs.Notification.Addrs,
                        Status = new Zalleren.APIData.Net2.DoorStatus()
                        {
                            IntruderAlarmArmed = (net2NotificationEventArgs.Notification.AcuStatus &
                                                  (uint) DoorStatusFlags.IntruderAlarm) > 0,
                            PSUContactClosed =
                                (net2NotificationEventArgs.Notification.AcuStatus & (uint) DoorStatusFlags.PSUIsOK) >
                                0,
                            TamperContactClosed = (net2NotificationEventArgs.Notification.AcuStatus &
                                                   (uint) DoorStatusFlags.TamperStatusGood) > 0,
                            DoorContactClosed = (net2NotificationEventArgs.Notification.AcuStatus &
                                                 (uint) DoorStatusFlags.DoorContactClosed) > 0,
                            AlarmTripped = (net2NotificationEventArgs.Notification.AcuStatus &
                                            (uint) DoorStatusFlags.AlarmTripped) > 0,
                            DoorRelayOpen = (net2NotificationEventArgs.Notification.AcuStatus &
                                             (uint) DoorStatusFlags.DoorOpen) > 0
                        },
                        NotificationType = NotificationTypes.DoorStatus
                    });
            }
            catch (Exception e)
            {
                _logger.Error("Failed to process Device Status Net2 Notification Event", e);
            }
        }

        void OnControlEventRecieved(object sender, ControlMessageEventArgs args)
        {
            try
            {
                if (args.ControlMessage.EventTopic == EventTopics.Net2DeviceStatus)
                {
                    // A missing key or a value that cannot be converted throws, and the catch
                    // below logs it.
                    if (Convert.ToBoolean(args.ControlMessage.MessageProperties[EventsProxyServer.RSubscribeAllDevices]))
                    {
                        // The first subscribe-all message switches from untracked to counting from
                        // zero.
                        if (_clientListeners == -1)
                        {
                            _clientListeners = 0;
                        }

                        // Trace: starting at -1, a Subscribe gives 1 and an Unsubscribe gives 0,
                        // after which notifications stop.
                        _clientListeners += (args.ControlMessage.ControlMessageType == ControlMessageTypes.Subscribe) ? 1 : 0;

                        // An Unsubscribe never lowers the count below zero, even when no
                        // subscribers are left.
                        if ((args.ControlMessage.ControlMessageType == ControlMessageTypes.Unsubscribe) && (_clientListeners > 0)) _clientListeners--;
                    }
                    else if (_clientListeners >= 0)
                    {
                        // A device-status message without subscribe-all returns the filter to
                        // untracked, so notifications resume.
                        _clientListeners = -1;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to process Control Message Event", e);
            }
        }

        public void Register()
        {
            _commsServer.Net2NotificationEvent += this.OnNetNotificationEvent;
            _notifyService.OnControlEventReceived += OnControlEventRecieved;
        }

        public void UnRegister()
        {
            // Removes the same handler instances that Register added, so no further events reach
            // this filter.
            _commsServer.Net2NotificationEvent -= this.OnNetNotificationEvent;
            _notifyService.OnControlEventReceived -= OnControlEventRecieved;
        }
    }
}
