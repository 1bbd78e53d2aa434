/*
 * Forwards device notifications from the comms server to the notification service as events-report
 * notifications, with each one given a user and an area name from the events repository. Register
 * attaches two handlers: one for incoming notifications and one for control messages about client
 * connections. UnRegister detaches both. The two handlers share _clientListeners: the control
 * handler updates it and the notification handler reads it to decide whether to forward.
 */
using System.Runtime.CompilerServices;

namespace Zalleren.Net2.Net2Server.Events
{
    using Zalleren.APIData.Net2.Notifications;
    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.CommsServerUtils;
    using log4net;
    using System;
    using System.Reflection;
    using System.Threading.Tasks;

    public class Net2DeviceEventFilter : IEventsFilter
    {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ICommsServer _commsServer;           
        private readonly INotificationService _notifyService;
        private readonly IEventsRepository _eventsRepository;
		/// <summary>
		/// At -1 no count is kept and events are forwarded. From 0 upward it counts connected
		/// clients. Only a value of exactly 0 stops forwarding.
		/// </summary>
		private int _clientListeners = -1;
        public Net2DeviceEventFilter(ICommsServer commsServer, INotificationService notifyService, IEventsRepository eventsRepository)
        {
            _commsServer = commsServer;                        
            _notifyService = notifyService;
            _eventsRepository = eventsRepository;
        }

        /// <summary>
        /// Exceptions from the repository lookups or the notify call are logged here and not
        /// rethrown, so one bad event does not stop later ones.
        /// </summary>
        async Task OnNextEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            try
            {
                if (_clientListeners != 0)
                {

                    // Only notifications with a positive device address and one of the three
                    // listed types are forwarded. For example, an EventData notification with
                    // Addrs 0 is dropped.
                    if (net2NotificationEventArgs.Notification.Addrs > 0 && (net2NotificationEventArgs.Notification.NotificationType == Zalleren.Net2.CommsServer.Net2NotificationTypes.EventData || net2NotificationEventArgs.Notification.NotificationType == Zalleren.Net2.CommsServer.Net2NotificationTypes.TokenValidationFailedDuring ||           net2NotificationEventArgs.Notification.NotificationType == Zalleren.Net2.CommsServer.Net2NotificationTypes.TokenValidationFailedPost))
                    {

                        // Net2 events only provide the user id for events that have a source of USER
                        // In the cases where there is no direct association with a user, we map the event to a generic user.
                        var user = _eventsRepository.GetEventUser((int)net2NotificationEventArgs.Notification.Addrs, net2NotificationEventArgs.Notification.SubAddrs, net2NotificationEventArgs.Notification.EventType,
                                          (int)net2NotificationEventArgs.Notification.CardNumber);

                        // Uses the same address and sub-address as the user lookup, so user and
                        // area refer to the same device.
                        var AreaName = _eventsRepository.GetAreaName((int)net2NotificationEventArgs.Notification.Addrs, net2NotificationEventArgs.Notification.SubAddrs);
                        await _notifyService.NotifyEventAsync(new EventsReportNotificationEvent
                        {
                            NotificationType = NotificationTypes.EventsReportEvent,
                            UserId = user.UserId,
                            UserName = user.UserName,
                            EventTime = net2NotificationEventArgs.Notification.EventDateTime,
                            EventType = net2NotificationEventArgs.Notification.EventType,
                            EventSubType = (int)net2NotificationEventArgs.Notification.EventSubType,
                            TokenNumber = (int)net2NotificationEventArgs.Notification.CardNumber,
                            DeviceId = (int)net2NotificationEventArgs.Notification.Addrs,
                            AreaName = AreaName
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Error receiving event from Net2Server", ex);
            }
        }

        /// <summary>
        /// This handler is async void to match the event's signature. The awaited method catches
        /// its own exceptions, so none escape into the event raiser.
        /// </summary>
        async void OnNet2NotificationEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            await OnNextEvent(sender, net2NotificationEventArgs).ConfigureAwait(false);
        }


		void OnControlEventRecieved(object sender, ControlMessageEventArgs args)
        {
			try
			{
				// Control messages with any other topic leave the listener count untouched.
				if (args.ControlMessage.EventTopic != EventTopics.Client)
				{
					return;
				}

				// A false "client" property resets the count to -1, which turns the filter off so
				// matching events are forwarded again.
				if (!Convert.ToBoolean(args.ControlMessage.MessageProperties["client"]))
				{
					if (_clientListeners >= 0)
					{
						_clientListeners = -1;
					}
				}
				else
				{
					// The first message with "client" true starts counting from 0. Example: from
					// -1, a ClientConnected message gives 1, and a later ClientDisconnected
					// message gives 0, which stops forwarding.
					if (_clientListeners == -1)
					{
						_clientListeners = 0;
					}

					// Any other message type only starts the count. A disconnect never takes the
					// count below 0.
					if (args.ControlMessage.ControlMessageType == ControlMessageTypes.ClientConnected)
						_clientListeners++;
					else if (args.ControlMessage.ControlMessageType == ControlMessageTypes.ClientDisconnected && _clientListeners > 0)
						_clientListeners--;
				}
			}
			catch (Exception ex)
			{
				_logger.Error("Error receiving event from Net2Server", ex);
			}
		}

        /// <summary>
        /// Calling this twice without UnRegister adds each handler twice, so each event would then
        /// be handled twice.
        /// </summary>
        public void Register()
        {
            _commsServer.Net2NotificationEvent += OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived += OnControlEventRecieved;
        }


        /// <summary>
        /// Detaches both handlers added in Register.
        /// </summary>
        public void UnRegister()
        {
            _commsServer.Net2NotificationEvent -= OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived -= OnControlEventRecieved;
        }
    }
}
