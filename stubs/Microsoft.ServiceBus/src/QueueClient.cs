// Stands in for Microsoft.ServiceBus.Messaging.QueueClient of Microsoft.ServiceBus.dll (not served here):
// sends to and receives from the in-process QueueEntity named by the connection string.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class QueueClient
    {
        private static readonly TimeSpan DefaultServerWaitTime = TimeSpan.FromSeconds(60);

        private readonly QueueEntity _entity;
        private readonly CancellationTokenSource _closed = new CancellationTokenSource();

        private QueueClient(QueueEntity entity, ReceiveMode mode)
        {
            _entity = entity;
            Mode = mode;
        }

        public static QueueClient CreateFromConnectionString(string connectionString)
        {
            return CreateFromConnectionString(connectionString, ReceiveMode.PeekLock);
        }

        /// <summary>The connection string names the queue by Endpoint and EntityPath.</summary>
        public static QueueClient CreateFromConnectionString(string connectionString, ReceiveMode mode)
        {
            var parts = (connectionString ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim(), StringComparer.OrdinalIgnoreCase);
            if (!parts.TryGetValue("EntityPath", out var path) || path.Length == 0)
                throw new ArgumentException("The connection string has no EntityPath.", nameof(connectionString));
            // A missing Endpoint is taken as empty, while the library refuses such a connection
            // string with an ArgumentException.
            parts.TryGetValue("Endpoint", out var endpoint);
            return new QueueClient(QueueEntity.Get(endpoint ?? "", path), mode);
        }

        public string Path => _entity.Path;
        public ReceiveMode Mode { get; }
        /// <summary>
        /// Only stored: the stub never prefetches, while the library fetches up to this many
        /// messages ahead of receive calls.
        /// </summary>
        public int PrefetchCount { get; set; }
        public bool IsClosed => _closed.IsCancellationRequested;

        public Task SendAsync(BrokeredMessage message)
        {
            ThrowIfClosed();
            _entity.Send(message);
            return Task.FromResult(0);
        }

        public Task<BrokeredMessage> ReceiveAsync()
        {
            return ReceiveAsync(DefaultServerWaitTime);
        }

        /// <summary>Null when no message arrives within the wait time.</summary>
        public async Task<BrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime)
        {
            ThrowIfClosed();
            var messages = await _entity.ReceiveAsync(null, 1, serverWaitTime, Mode, _closed.Token).ConfigureAwait(false);
            return messages.FirstOrDefault();
        }

        public async Task<IEnumerable<BrokeredMessage>> ReceiveBatchAsync(int messageCount)
        {
            ThrowIfClosed();
            return await _entity.ReceiveAsync(null, messageCount, DefaultServerWaitTime, Mode, _closed.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// A named session is accepted at once; with a null id the first session holding a message
        /// is taken, and TimeoutException is thrown when none comes within the wait time.
        /// </summary>
        public async Task<MessageSession> AcceptMessageSessionAsync(string sessionId, TimeSpan serverWaitTime)
        {
            ThrowIfClosed();
            if (sessionId == null)
                sessionId = await _entity.FirstSessionAsync(serverWaitTime, _closed.Token).ConfigureAwait(false)
                            ?? throw new TimeoutException("No session was available within the wait time.");
            // The session is not locked to this receiver, so others still get its messages; the
            // library gives a session to one receiver at a time.
            return new MessageSession(_entity, sessionId, Mode, _closed.Token);
        }

        public void Close()
        {
            _closed.Cancel();
        }

        public override string ToString()
        {
            return Path;
        }

        private void ThrowIfClosed()
        {
            if (IsClosed)
                throw new OperationCanceledException("This messaging entity has already been closed.");
        }
    }
}
