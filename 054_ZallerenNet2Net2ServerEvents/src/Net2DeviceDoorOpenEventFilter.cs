/*
 * Turns door status notifications from the comms server into door events for the notification
 * service, filtered by how many subscribers want lock status. Register hooks both event sources
 * and UnRegister unhooks them. Door control messages adjust a shared listener counter, and each
 * status notification is checked against that counter before any door event is sent.
 */
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using System;
using System.Threading.Tasks;

namespace Zalleren.Net2.Net2Server.Events
{
    public class Net2DeviceDoorOpenEventFilter : IEventsFilter
    {
        private static readonly log4net.ILog _logger =
              log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()
                 .DeclaringType);

        private readonly ICommsServer _commsServer;
        private readonly INotificationService _notifyService;
        /// <summary>
        /// A value of -1 means no lock-status tracking is active, so events pass through. A value
        /// of 0 means tracking is on but nobody is subscribed, so events are suppressed. A value
        /// above 0 counts the current subscribers.
        /// </summary>
        private int _clientListeners;

        [Flags]
        public enum DoorStatusFlags
        {
            NoFlagSet = 0x00,
            IntruderAlarm = 0x01,
            PSUIsOK = 0x02,
            TamperStatusGood = 0x04,
            DoorContactClosed = 0x08,
            AlarmTripped = 0x10,
            DoorOpen = 0x20
        }

        public Net2DeviceDoorOpenEventFilter(
           ICommsServer commsServer, INotificationService notifyService)
        {
            _commsServer = commsServer;
            _notifyService = notifyService;
            // Starting at -1 lets door events flow until a control message turns tracking on.
            _clientListeners = -1;
        }

        public void Register()
        {
            _commsServer.Net2NotificationEvent += OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived += OnControlEventRecieved;
        }

        public void UnRegister()
        {
            _commsServer.Net2NotificationEvent -= OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived -= OnControlEventRecieved;
        }

        /// <summary>
        /// Exceptions from OnNextEvent are caught and logged inside it, so this async void handler
        /// does not throw them into the event raiser.
        /// </summary>
        private async void OnNet2NotificationEvent(object s, Net2NotificationEventArgs e) => await OnNextEvent(s, e).ConfigureAwait(false);

        private void OnControlEventRecieved(object sender, ControlMessageEventArgs args)
        {
            try
            {
                if (args.ControlMessage.EventTopic == EventTopics.Doors)
                {
                    // A missing or unconvertible ReportLockStatus property throws here; the catch
                    // below logs it and leaves the counter unchanged.
                    if (Convert.ToBoolean(args.ControlMessage.MessageProperties["ReportLockStatus"]))
                    {
                        // The first lock-status message moves the counter from -1 to 0, so Init
                        // and Exit start counting from zero.
                        if (_clientListeners == -1)
                        {
                            _clientListeners = 0;
                        }

                        if (args.ControlMessage.ControlMessageType == ControlMessageTypes.SubscriberInit)
                        {
                            _clientListeners += 1;
                        }
                        else if (args.ControlMessage.ControlMessageType ==
                            ControlMessageTypes.SubscriberExit && _clientListeners > 0)
                        {
                            // The check above keeps the count from going below zero on an extra
                            // Exit.
                            _clientListeners -= 1;
                        }
                    }
                    else
                    {
                        // When lock status is no longer requested, the counter goes back to -1 and
                        // filtering stops.
                        if (_clientListeners >= 0)
                        {
                            _clientListeners = -1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error occured while event capabilities in door open filter", e);
            }
        }

        private async Task OnNextEvent(Object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            try
            {
                // Only the state with tracking on and no subscribers blocks events here.
                if (_clientListeners != 0)
                {
                    var trueNotification = net2NotificationEventArgs.Notification;

                    // With AcuStatus 0x22, neither bit 0x08 nor bit 0x01 is set, so nothing is
                    // sent. With 0x09 or 0x01, a door event follows.
                    if (trueNotification.NotificationType == NOTIFICATION_TYPE.ACUStatus &&
                        (((DoorStatusFlags)trueNotification.AcuStatus & DoorStatusFlags.DoorContactClosed) != 0 || 
                         ((DoorStatusFlags)trueNotification.AcuStatus & DoorStatusFlags.IntruderAlarm) != 0
                        ))
                    {
                        // Locked is true only when the DoorContactClosed bit is clear. For
                        // example, 0x01 gives true and 0x09 gives false.
                        await _notifyService.NotifyEventAsync(new DoorEventNotificationEvent
                        {
                            DoorId = (int)trueNotification.Addrs,
                            Locked = ((DoorStatusFlags) trueNotification.AcuStatus & DoorStatusFlags.DoorContactClosed) == 0,
                            NotificationType = NotificationTypes.DoorEvent
                        });
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error occured while processing event in door event filter", e);
            }
        }
    }
}
