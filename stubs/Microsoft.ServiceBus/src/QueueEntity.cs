// Part of the stand-in for Microsoft.ServiceBus.dll (not served here): the queue itself, held in this
// process and named by the connection string's Endpoint and EntityPath (the cloud bus is a host).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.ServiceBus.Messaging
{
    internal sealed class QueueEntity
    {
        private static readonly ConcurrentDictionary<string, QueueEntity> Entities =
            new ConcurrentDictionary<string, QueueEntity>(StringComparer.OrdinalIgnoreCase);

        private static readonly TimeSpan LockDuration = TimeSpan.FromSeconds(60);

        private readonly object _sync = new object();
        private readonly List<BrokeredMessage> _messages = new List<BrokeredMessage>();
        private TaskCompletionSource<bool> _changed = new TaskCompletionSource<bool>();

        private QueueEntity(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static QueueEntity Get(string endpoint, string path)
        {
            // Any endpoint and path gives a queue, made on first use; the library throws
            // MessagingEntityNotFoundException for a queue that does not exist.
            return Entities.GetOrAdd(endpoint + "/" + path, _ => new QueueEntity(path));
        }

        /// <summary>
        /// No size check is made, while the library refuses an oversized message with
        /// MessageSizeExceededException.
        /// </summary>
        public void Send(BrokeredMessage message)
        {
            lock (_sync)
            {
                message.EnqueuedTimeUtc = DateTime.UtcNow;
                _messages.Add(message);
                var changed = _changed;
                _changed = new TaskCompletionSource<bool>();
                changed.TrySetResult(true);
            }
        }

        public void Remove(BrokeredMessage message)
        {
            lock (_sync)
                _messages.Remove(message);
        }

        /// <summary>
        /// Waits up to serverWaitTime for messages of the given session (null: messages with no
        /// session) and takes up to maxCount of them; an empty list when the wait ends first.
        /// </summary>
        public async Task<IList<BrokeredMessage>> ReceiveAsync(string sessionId, int maxCount, TimeSpan serverWaitTime,
            ReceiveMode mode, CancellationToken closed)
        {
            var deadline = DateTime.UtcNow + serverWaitTime;
            while (true)
            {
                closed.ThrowIfCancellationRequested();
                Task changed;
                lock (_sync)
                {
                    var taken = Take(m => m.SessionId == sessionId, maxCount, mode);
                    if (taken.Count > 0) return taken;
                    changed = _changed.Task;
                }

                if (!await WaitAsync(changed, deadline, closed)) return new List<BrokeredMessage>();
            }
        }

        /// <summary>The first session holding a message, waiting up to serverWaitTime; null if none.</summary>
        public async Task<string> FirstSessionAsync(TimeSpan serverWaitTime, CancellationToken closed)
        {
            var deadline = DateTime.UtcNow + serverWaitTime;
            while (true)
            {
                closed.ThrowIfCancellationRequested();
                Task changed;
                lock (_sync)
                {
                    var now = DateTime.UtcNow;
                    var first = _messages.FirstOrDefault(m => m.SessionId != null && IsAvailable(m, now));
                    if (first != null) return first.SessionId;
                    changed = _changed.Task;
                }

                if (!await WaitAsync(changed, deadline, closed)) return null;
            }
        }

        private static async Task<bool> WaitAsync(Task changed, DateTime deadline, CancellationToken closed)
        {
            var remaining = deadline - DateTime.UtcNow;
            if (remaining <= TimeSpan.Zero) return false;
            // Wakes at least once a second so that expired locks are seen.
            if (remaining > TimeSpan.FromSeconds(1)) remaining = TimeSpan.FromSeconds(1);
            var closedTask = Task.Delay(Timeout.Infinite, closed);
            await Task.WhenAny(changed, Task.Delay(remaining), closedTask).ConfigureAwait(false);
            closed.ThrowIfCancellationRequested();
            return true;
        }

        private List<BrokeredMessage> Take(Func<BrokeredMessage, bool> match, int maxCount, ReceiveMode mode)
        {
            var now = DateTime.UtcNow;
            _messages.RemoveAll(m => m.IsExpired(now));
            var taken = _messages.Where(m => match(m) && IsAvailable(m, now)).Take(maxCount).ToList();
            foreach (var message in taken)
            {
                // DeliveryCount grows without bound; the library dead-letters a message once it
                // passes the queue's MaxDeliveryCount.
                message.DeliveryCount++;
                if (mode == ReceiveMode.ReceiveAndDelete)
                {
                    _messages.Remove(message);
                }
                else
                {
                    message.Entity = this;
                    message.LockedUntilUtc = now + LockDuration;
                }
            }

            return taken;
        }

        private static bool IsAvailable(BrokeredMessage message, DateTime now) => message.LockedUntilUtc <= now;
    }
}
