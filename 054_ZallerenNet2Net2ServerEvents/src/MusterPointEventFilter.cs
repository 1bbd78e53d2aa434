/*
 * Tracks how many clients have subscribed to each roll-call report and keeps that report's muster
 * points in memory. It then turns event-log notifications from a muster-point reader into Mustered
 * roll-call notifications. Register attaches two handlers. Control messages from the notification
 * service change the subscriber count and the cache. Comms server notifications are matched
 * against the cached muster points. Both handlers share two concurrent dictionaries keyed by
 * roll-call report id, and UnRegister detaches the same two handlers.
 */
using Zalleren.APIData.Net2;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Notifications;
using log4net;
using Zalleren.APIData.Net2.Services;
using System.Reflection;

namespace Zalleren.Net2.Net2Server.Events
{
    public class MusterPointEventFilter : IEventsFilter
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ICommsServer _commsServer;
        private readonly INotificationService _notifyService;
        private readonly IRollCallReportsService _rollCallReportsService;
        /// <summary>
        /// Muster points cached per roll-call report id; the notification handler scans only
        /// reports present here, so a report produces events only once its points have loaded.
        /// </summary>
        private readonly ConcurrentDictionary<int, IList<MusterPoint>> _reportsMusterPoints;
        /// <summary>
        /// Number of subscribed clients per roll-call report id, used to decide when a report's
        /// cached muster points can be dropped.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> _clientRollCallSubscribers;
        private readonly IEventsRepository _eventsRepository;
        public MusterPointEventFilter(
            ICommsServer commsServer,
            INotificationService notifyService,
            IRollCallReportsService rollCallReportsService,
            IEventsRepository eventsRepository
            )
        {
            _commsServer = commsServer;
            _notifyService = notifyService;
            _eventsRepository = eventsRepository;
            _clientRollCallSubscribers = new ConcurrentDictionary<int, int>();
            _rollCallReportsService = rollCallReportsService;
            _reportsMusterPoints = new ConcurrentDictionary<int, IList<MusterPoint>>();
        }

        private void OnControlEventRecieved(object sender, ControlMessageEventArgs args)
        {
            try
            {
                // The report id comes from the RollCallReportId message property; a missing key or
                // non-numeric value throws, and the catch below logs it.
                if (args.ControlMessage.EventTopic == Zalleren.APIData.Net2.Notifications.EventTopics.RollCallEvents
                    && args.ControlMessage.ControlMessageType == Zalleren.APIData.Net2.Notifications.ControlMessageTypes.Subscribe)
                {
                    IncreaseClientRollCallRegistrations(Convert.ToInt32(args.ControlMessage.MessageProperties["RollCallReportId"]));
                }

                if (args.ControlMessage.EventTopic == Zalleren.APIData.Net2.Notifications.EventTopics.RollCallEvents
                    && args.ControlMessage.ControlMessageType == Zalleren.APIData.Net2.Notifications.ControlMessageTypes.Unsubscribe)
                {
                    DecreaseClientRollCallRegistrations(Convert.ToInt32(args.ControlMessage.MessageProperties["RollCallReportId"]));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unhandled exception in OnControlEventRecieved", ex);
            }

        }

        /// <summary>
        /// The count is raised before the fetch. Every subscribe reloads the muster points and
        /// replaces the cached list, so the latest fetch wins. Because the method is async void,
        /// exceptions after the await do not reach the caller's catch, hence its own try.
        /// </summary>
        private async void IncreaseClientRollCallRegistrations(int rollCallReportId)
        {
            _clientRollCallSubscribers.AddOrUpdate(rollCallReportId, 1, (key, count) => count+1);

            try
            {
                var musterPointList = (await _rollCallReportsService.GetRollCallReportMusterPoints(rollCallReportId)).ToList();
                _reportsMusterPoints.AddOrUpdate(rollCallReportId, musterPointList.ToList(), (key, oldValue) => musterPointList.ToList());
            }
            catch (Exception ex)
            {
                _logger.Error("Unhandled exception in IncreaseClientRollCallRegistrations", ex);
            }
        }

        private void DecreaseClientRollCallRegistrations(int rollCallReportId)
        {
            // A missing entry is inserted as 1, and existing counts drop by one without going
            // below zero. For example, 2 becomes 1 and the cache stays, while 1 becomes 0 and the
            // report's muster points are removed.
            if (_clientRollCallSubscribers.AddOrUpdate(rollCallReportId, 1, (key, count) => count>=1 ? count-1 : 0) == 0)
            {
                _reportsMusterPoints.TryRemove(rollCallReportId, out var val);
            }
        }

        private async Task OnNextEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            try
            {
                // Only event-log notifications with a non-zero device address can match a muster
                // point.
                if (net2NotificationEventArgs.Notification.Addrs > 0 && net2NotificationEventArgs.Notification.NotificationType == CApCore.NotificationTypes.NotifyEventLog)
                {
                    // Each cached report is checked separately, so a reader listed in two reports
                    // yields two notifications.
                    foreach (var rollCallReportId in _reportsMusterPoints)
                    {
                        // A muster point matches when its device id equals the notification's
                        // address and its reader id equals the sub-address.
                        var rollCallReportMusterPoint = rollCallReportId.Value.FirstOrDefault(
                            musterPoint => musterPoint.DeviceId == (int)net2NotificationEventArgs.Notification.Addrs &&
                                           musterPoint.ReaderId == net2NotificationEventArgs.Notification.SubAddrs);

                        if (rollCallReportMusterPoint == null)
                            continue;




                        // The user is resolved from device, reader, event type and card number,
                        // and that UserId is reported as mustered.
                        var eventUser = _eventsRepository.GetEventUser(
                            (int)net2NotificationEventArgs.Notification.Addrs,
                            net2NotificationEventArgs.Notification.SubAddrs, 
                            net2NotificationEventArgs.Notification.EventType, 
                            (int)net2NotificationEventArgs.Notification.CardNumber);

                        // Notifications are awaited one report at a time, and an exception stops
                        // the remaining reports for this event.
                        await _notifyService.NotifyEventAsync(new RollCallNotificationEvent()
                        {
                            RollCallReportId = rollCallReportId.Key,
                            RollCallEventType = RollCallEventType.Mustered,
                            MusteredEventData = new MusteredEventData()
                            {
                                MusteredAt = rollCallReportMusterPoint.ReaderName,
                                UserId = eventUser.UserId,
                            }
                        });

                    }
                }


            }
            catch (Exception ex)
            {
                _logger.Error("Unhandled exception in OnNextEvent", ex);
            }
        }

        /// <summary>
        /// Adapts OnNextEvent to the event handler signature; OnNextEvent logs its own exceptions.
        /// </summary>
        private async void OnNet2NotificationEvent(object sender, Net2NotificationEventArgs net2NotificationEventArgs)
        {
            await OnNextEvent(sender, net2NotificationEventArgs).ConfigureAwait(false);
        }

        public void Register()
        {
            // Attaches both handlers; no events are processed until this runs.
            _commsServer.Net2NotificationEvent += OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived += OnControlEventRecieved;
        }

        public void UnRegister()
        {
            // Both the comms server notification handler and the control-event handler are detached.
            _commsServer.Net2NotificationEvent -= OnNet2NotificationEvent;
            _notifyService.OnControlEventReceived -= OnControlEventRecieved;
        }
    }
}
