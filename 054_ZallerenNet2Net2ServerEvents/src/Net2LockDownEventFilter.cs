/*
 * Relays door events from the comms server to the notification service, gated by a listener count.
 * Control messages on the lockdown topic drive that count, and door notifications are dropped
 * while it is zero. Register must run before any handling happens, because it wires both handlers
 * to the two event sources, and UnRegister detaches them. The count is the only state the two
 * handlers share: the control handler writes it and the notification handler reads it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Zalleren.APIData.Net2.Notifications;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.Net2Server.Events
{
    /// <summary>
    /// Relays comms server events to notification clients while lockdown listeners are active.
    /// </summary>
    public class Net2LockdownEventFilter : IEventsFilter
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Enums
        /// <summary>
        /// Each member is a distinct power of two, so values can be combined. For example,
        /// DoorContactClosed | DoorOpen is 8 + 32 = 40.
        /// </summary>
        [Flags()]
        public enum DoorStatusFlags
        {
            NoFlagSet = 0,          
            IntruderAlarm = 1,      
            PSUIsOK = 2,            
            TamperStatusGood = 4,   
            DoorContactClosed = 8,  
            AlarmTripped = 16,      
            DoorOpen = 32    
        }

        #endregion Enums

        #region Private Members

        private readonly ICommsServer _commsServer;
        private readonly INotificationService _notifyService;
        /// <summary>
        /// Holds -1 when no lockdown is active, or the number of started listeners (0 or more) once
        /// a lockdown is active.
        /// </summary>
        private int _clientListeners;

        #endregion Private Members

        #region Constructors
        
        public Net2LockdownEventFilter(ICommsServer commsServer, INotificationService notifyService)
        {
            _commsServer = commsServer;
            _notifyService = notifyService;
            // Starting at -1 rather than 0 means notifications are not suppressed before any
            // lockdown control message arrives.
            _clientListeners = -1;
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// OnNextEvent catches all exceptions, so none escape this async void handler.
        /// </summary>
        private async void OnCommsServerNotificationEvent(object s, Net2NotificationEventArgs e)
        {
            await OnNextEvent(s, e).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieve events from comms server and relay them on to signalR comms if lockdown is active.
        /// </summary>
        /// <param name="net2NotificationEventArgs">The event args containing the event notification.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        private async Task OnNextEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            try
            {
                // Returns only on exactly zero. At -1 (no lockdown active) or at any positive
                // count, door events are still forwarded.
                if (_clientListeners == 0)
                    return;

                // Every other notification type is ignored. Door events are mapped field by field
                // into an EventsReportNotificationEvent, with several fields cast to int.
                if (net2NotificationEventArgs.Notification.NotificationType == NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT)
                {
                    //Create object to send up signalR connection
                    var msg = new EventsReportNotificationEvent
                    {
                        NotificationType = NotificationTypes.EventsReportEvent,
                        EventTime = net2NotificationEventArgs.Notification.EventDateTime,
                        EventType = net2NotificationEventArgs.Notification.EventType,
                        EventSubType = (int)net2NotificationEventArgs.Notification.EventSubType,
                        TokenNumber = (int)net2NotificationEventArgs.Notification.CardNumber,
                        DeviceId = (int)net2NotificationEventArgs.Notification.Addrs
                    };

                    await _notifyService.NotifyEventAsync(msg);
                }
            }
            catch(Exception ex)
            {
                // Failures while building or sending the message are logged and swallowed, so a
                // single bad event does not stop later ones.
                _logger.Error("Failed to create event notificiation packet.", ex);
            }
        }

        private void OnControlEventRecieved(object sender, ControlMessageEventArgs args)
        {
            try
            {
                // Ignores control messages for every other topic, leaving the count unchanged.
                if (args.ControlMessage.EventTopic != Zalleren.APIData.Net2.Notifications.EventTopics.LockdownEvents)
                    return;

                //if lockdown activated, store active listeners
                if (Convert.ToBoolean(args.ControlMessage.MessageProperties["lockdownActivated"]))
                {
                    //ensure not -1, i.e. that query made at least once
                    if (_clientListeners == -1)
                        _clientListeners = 0;

                    // Trace: starting at -1, an activated Start raises the count to 0 and then 1.
                    // An activated Stop then brings it back to 0, which suppresses relaying.
                    if (args.ControlMessage.ControlMessageType == Zalleren.APIData.Net2.Notifications.ControlMessageTypes.Start)
                        _clientListeners++;
                    else if (args.ControlMessage.ControlMessageType == Zalleren.APIData.Net2.Notifications.ControlMessageTypes.Stop)
                    {
                        // Clamps the count at zero, so an unmatched Stop cannot drive it negative.
                        if (_clientListeners > 0)
                            _clientListeners--;
                    }
                }
                else
                {
                    if (_clientListeners >= 0)
                    {
                        // A deactivating message resets any count to -1, discarding the listeners
                        // that were tracked.
                        _clientListeners = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // A missing "lockdownActivated" property or an unconvertible value lands here and
                // is logged; the count is left unchanged.
                _logger.Error("Failed handle control message.", ex);
            }
        }
        #endregion Event Handlers

        #region Methods, IEventsFilter
        public void Register()
        {
            // Calling Register twice attaches each handler twice, so every event would be
            // processed twice.
            _commsServer.Net2NotificationEvent += OnCommsServerNotificationEvent;
            _notifyService.OnControlEventReceived += OnControlEventRecieved;
        }

        /// <summary>
        /// Detaches the control handler and the comms server event subscription made in
        /// Register.
        /// </summary>
        public void UnRegister()
        {
            _commsServer.Net2NotificationEvent -= OnCommsServerNotificationEvent;
            _notifyService.OnControlEventReceived -= OnControlEventRecieved;
        }
        #endregion Methods, IEventsFilter
    }
}
