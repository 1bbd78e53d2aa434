// Stands in for Microsoft.ServiceBus.Messaging.MessageSession of Microsoft.ServiceBus.dll (not served here):
// receives the messages of one session from the in-process QueueEntity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class MessageSession
    {
        private readonly QueueEntity _entity;
        private readonly ReceiveMode _mode;
        private readonly CancellationTokenSource _closed;

        internal MessageSession(QueueEntity entity, string sessionId, ReceiveMode mode, CancellationToken clientClosed)
        {
            _entity = entity;
            _mode = mode;
            SessionId = sessionId;
            _closed = CancellationTokenSource.CreateLinkedTokenSource(clientClosed);
        }

        public string SessionId { get; }

        /// <summary>Null when no message of this session arrives within the wait time.</summary>
        public async Task<BrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime)
        {
            var messages = await _entity.ReceiveAsync(SessionId, 1, serverWaitTime, _mode, _closed.Token).ConfigureAwait(false);
            return messages.FirstOrDefault();
        }

        /// <summary>Empty when no message of this session arrives within the wait time.</summary>
        public async Task<IEnumerable<BrokeredMessage>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime)
        {
            return await _entity.ReceiveAsync(SessionId, messageCount, serverWaitTime, _mode, _closed.Token).ConfigureAwait(false);
        }

        public void Close()
        {
            _closed.Cancel();
        }
    }
}
