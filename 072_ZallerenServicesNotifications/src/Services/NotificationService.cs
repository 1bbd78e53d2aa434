/*
 * Queues notifications for a background worker and starts that worker when it is not running. A
 * notification equal to one queued within the debounce window is rejected. The service also hands
 * out email and SMS builders that are bound to it and to its configuration.
 */
using Zalleren.Services.Notifications.Builders;
using Zalleren.Services.Notifications.Interfaces;

namespace Zalleren.Services.Notifications.Services;

using System;
using System.Threading.Tasks;
using Exceptions;
using System.Linq;
using System.Net.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Threading;

public class NotificationService : INotificationService
{
    private readonly IConfiguration _configuration;
    private readonly INotificationQueue<INotification> _notificationQueue;
    private readonly int _debounceTimeThresholdMilliseconds;
    private readonly INotificationWorker _notificationWorker;
    private CancellationToken _cancellationToken;
        
    public NotificationService(IConfiguration configuration, INotificationQueue<INotification> notificationQueue,  INotificationWorker notificationWorker, CancellationToken cancellationToken)
    {
        _configuration = configuration;
        _notificationQueue = notificationQueue;
        // A missing or non-numeric setting falls back to 5000 ms.
        if (!int.TryParse(configuration["ProcessingSettings:DebounceTimeThreshold"], out _debounceTimeThresholdMilliseconds))
            _debounceTimeThresholdMilliseconds = 5000;
        _notificationWorker = notificationWorker;
        _cancellationToken = cancellationToken;
    }

    public IEmailBuilder EmailNotification => new EmailBuilder(this, _configuration);
    public ISmsBuilder SMSNotification => new SmsBuilder(this, _configuration);

    public async Task<bool> AddToQueueAsync(INotification notification)
    {
        try
        {
                
            // The cutoff is now minus the window: with 5000 ms at time t, an equal entry queued
            // after t−5s blocks this one, and an older entry does not.
            var debounceTimeThreshold = DateTime.Now.AddMilliseconds(_debounceTimeThresholdMilliseconds*-1);
                
            // Matching uses the notifications' own Equals together with their queued times.
            if (_notificationQueue.Any(a => a.Equals(notification) && a.QueuedDateTime > debounceTimeThreshold))
                throw new InvalidOperationException("Notification already added.");

            // The timestamp is set after the duplicate check, so later calls compare against when
            // this entry was queued.
            notification.QueuedDateTime = DateTime.Now;
                
            _notificationQueue.Enqueue(notification);
        
            // Start the worker if it's not already running
            if (!_notificationWorker.IsWorkerRunning())
            {
                // The task is not awaited: the worker runs in the background with the service's
                // token, and true returns before any delivery happens.
                Task.Factory.StartNew(() => _notificationWorker.StartNotificationWorker(_cancellationToken), _cancellationToken);
            }
        }
        catch (QueueCapacityReachedException qcre)
        {
            // Other exceptions, such as the duplicate InvalidOperationException, propagate
            // unchanged.
            throw new QueueCapacityReachedException("Max queue size reached.");
        }

        return true;
    }
}
