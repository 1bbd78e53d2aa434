/*
 * Starts a notification service on a long-running task and keeps a list of event filters, each
 * registered as it is added. When the token given to RunAsync is cancelled, the service is stopped
 * and every listed filter is unregistered and dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Net2.Net2Server.Events
{
    public class EventsProxyServer
    {
        /// <summary>
        /// Control message property that asks for the status of all devices.
        /// </summary>
        public const string RSubscribeAllDevices = "SubscribeAllDevices";

        private readonly INotificationService _notificationService;
        private readonly List<IEventsFilter> _eventFilters = new List<IEventsFilter>();

        public EventsProxyServer(INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // Unwrap makes the await wait for the inner async lambda to finish (Start plus
            // callback setup), not just for it to be launched.
            await Task.Factory.StartNew(async () =>
            {
                await _notificationService.Start();

                // If the token is already cancelled, Register runs this callback at once.
                cancellationToken.Register(() =>
                {
                    _notificationService.Stop();
                    UnRegisterFilters();
                });

            }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default).Unwrap()
                .ConfigureAwait(false);
        }

        public void RegisterFilter(IEventsFilter eventsfilter)
        {
            eventsfilter.Register();
            // The filter is registered before it is listed, so if Register throws, the filter is
            // not kept.
            _eventFilters.Add(eventsfilter);
        }

        private void UnRegisterFilters()
        {
            _eventFilters.ForEach(f => f.UnRegister());
            _eventFilters.Clear();
        }
    }
}
