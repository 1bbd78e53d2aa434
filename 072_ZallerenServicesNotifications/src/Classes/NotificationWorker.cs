/*
 * Drains a notification queue one item at a time, sending each through an HTTP service and
 * reporting the outcome through the notification's own callbacks. When the retry check accepts a
 * response code, the notification goes back on the queue and the pause between sends grows by a
 * configured multiplier, up to a cap. Any settled response restores the default pause. The loop
 * ends when it finds the queue empty, and cancellation stops it by throwing. A lock-guarded
 * running flag lets callers ask whether the loop is active.
 */
using Microsoft.Extensions.Configuration;
using Zalleren.Services.Notifications.Config;
using Zalleren.Services.Notifications.Interfaces;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Services.Notifications.Classes
{
    public class NotificationWorker : INotificationWorker
    {
        //Should only ever be set/get via thread safe.
        private 
        bool _isWorkerRunning;

        private readonly INotificationQueue<INotification> _notificationQueue;
        /// <summary>
        /// Current pause between sends: it starts at the default, grows on each retry and is reset
        /// after a settled response.
        /// </summary>
        private int _workerSleepTimeMilliseconds;

        private readonly int _defaultWorkerSleepTimeMilliseconds;
        private readonly int _workerSleepTimerBackOffMultiplier;
        private readonly int _maxWorkerSleepTimeMilliseconds;
        private readonly INotificationHttpService _httpService;

        /// <summary>
        /// Reads and writes go through locker, so IsWorkerRunning called from another thread sees
        /// the value the loop last set.
        /// </summary>
        private bool IsRunning
        {
            get
            {
                lock (locker)
                {
                    return _isWorkerRunning;
                }
            }

            set
            {
                lock (locker)
                {
                    _isWorkerRunning = value;
                }
            }
        }

        private object locker = new object();

        public NotificationWorker(INotificationQueue<INotification> queue, IConfiguration configuration, INotificationHttpService httpService)
        {
            _notificationQueue = queue;
            
            // A missing or non-integer setting falls back to 500 ms, a multiplier of 10 and a cap
            // of 600000 ms.
            if (!int.TryParse(configuration[ConfigurationKeys.DefaultWorkerSleepMilliseconds], out _defaultWorkerSleepTimeMilliseconds))
            {
                _defaultWorkerSleepTimeMilliseconds = 500;
            }

            if (!int.TryParse(configuration[ConfigurationKeys.WorkerSleepTimerBackOffMultiplier], out _workerSleepTimerBackOffMultiplier))
            {
                _workerSleepTimerBackOffMultiplier = 10;
            }

            if (!int.TryParse(configuration[ConfigurationKeys.MaxWorkerSleepTimerMilliseconds], out _maxWorkerSleepTimeMilliseconds))
            {
                _maxWorkerSleepTimeMilliseconds = 600000;
            }

            _httpService = httpService;
            // Must come after the parsing above, since it copies the parsed default into the
            // current pause.
            ResetWorkerSleepTimeout();
        }

        public bool IsWorkerRunning()
        {
            return IsRunning;
        }

        public async Task StartNotificationWorker(CancellationToken cancellationToken)
        {
            IsRunning = true;

            while (true)
            {
                // An empty queue ends the worker instead of waiting, so it runs only until the
                // queue is drained; re-enqueued retries keep it going.
                if (!_notificationQueue.TryDequeue(out var notification) || !IsRunning)
                {
                    StopNotificationWorker();
                    return;
                }

                if(cancellationToken.IsCancellationRequested)
                {
                    StopNotificationWorker();
                    // The flag is cleared first so that IsWorkerRunning reports false once the
                    // exception propagates.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                await Task.Run(async () =>
                {
                    try
                    {
                        var response = await _httpService.SendNotification(notification);
                        if (ShouldWorkerRetry((int) response.httpResponseCode))
                        {
                            IncreaseWorkersSleepTimeout();
                            _notificationQueue.Enqueue(notification);
                        }
                        else
                        {
                            notification.Status = response.sent ? NotificationStatusEnum.SentToProvider : NotificationStatusEnum.Failed;
                            notification.ProcessedDateTime = DateTime.Now;

                            if (response.sent)
                            {
                                notification.SuccessCallback?.Invoke(notification, response.sent, response.message, response.httpResponseCode);
                            }
                            else
                            {
                                notification.FailureCallback?.Invoke(notification, response.sent, response.message, response.httpResponseCode);
                            }

                            // Only a pause that has grown is reset; the default one is left as is.
                            if (_workerSleepTimeMilliseconds > _defaultWorkerSleepTimeMilliseconds)
                            {
                                ResetWorkerSleepTimeout();
                            }
                        }

                        // The pause follows every send, retried or settled. Cancellation cuts it
                        // short with an OperationCanceledException, which the handler below turns
                        // into a stop and rethrows.
                        await Task.Delay(TimeSpan.FromMilliseconds(_workerSleepTimeMilliseconds), cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        StopNotificationWorker();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other error is reported as a failure, with the stack trace as the
                        // message and 500 as the code. The notification is not re-enqueued and its
                        // status is left unchanged. The delay is skipped, so the next item is sent
                        // at once.
                        notification.FailureCallback?.Invoke(notification, false, ex.StackTrace, HttpStatusCode.InternalServerError);
                    }
                }, cancellationToken);
            }
        }

        private void StopNotificationWorker()
        {
            IsRunning = false;
        }

        private void ResetWorkerSleepTimeout()
        {
            _workerSleepTimeMilliseconds = _defaultWorkerSleepTimeMilliseconds;
        }

        private void IncreaseWorkersSleepTimeout()
        {
            // With the defaults the pause goes 500, 5000, 50000, 500000, then 600000 after
            // capping. This early return keeps a capped pause from being multiplied again.
            if (_workerSleepTimeMilliseconds == _maxWorkerSleepTimeMilliseconds) return;

            _workerSleepTimeMilliseconds = _workerSleepTimeMilliseconds * _workerSleepTimerBackOffMultiplier;
            
            if (_workerSleepTimeMilliseconds > _maxWorkerSleepTimeMilliseconds)
            {
                _workerSleepTimeMilliseconds = _maxWorkerSleepTimeMilliseconds;
            }
        }
        
        /// <summary>
        /// Only these four codes count as transient. Any other code settles the notification as
        /// sent or failed according to response.sent.
        /// </summary>
        private bool ShouldWorkerRetry(int responseId)
        {
            return (responseId == 429 /* Too Many Requests: no name for it in .NET Framework 4.8 */ ||
                    responseId == (int) HttpStatusCode.BadGateway ||
                    responseId == (int) HttpStatusCode.GatewayTimeout ||
                    responseId == (int) HttpStatusCode.InternalServerError);
        }
    }
}
