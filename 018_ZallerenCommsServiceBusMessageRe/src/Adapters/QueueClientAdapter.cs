/*
 * Wraps a Service Bus QueueClient behind the IQueueClient interface, so callers work with
 * IMessageSession and IBrokeredMessage instead of the library types. Every call forwards to the
 * held client. Sessions and messages it receives are wrapped through AsAdapter before they are
 * returned, and messages to send are unwrapped back to the library object.
 */
using Microsoft.ServiceBus.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    public sealed class QueueClientAdapter : IQueueClient
    {
        /// <summary>
        /// This is the adapter's only state and every member forwards to it, so Close and
        /// PrefetchCount changes act on the underlying client itself.
        /// </summary>
        private readonly QueueClient _queueClient;

        public QueueClientAdapter(QueueClient queueClient)
        {
            _queueClient = queueClient;
        }

        public async Task<IMessageSession> AcceptMessageSessionAsync(string sessionId, TimeSpan serverWaitTime)
        {
            var session = await _queueClient.AcceptMessageSessionAsync(sessionId, serverWaitTime);
            return session.AsAdapter();
        }

        public void Close()
        {
            _queueClient.Close();
        }

        public int PrefetchCount
        {
            get { return _queueClient.PrefetchCount; }
            set { _queueClient.PrefetchCount = value; }
        }

        public async Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount)
        {
            var queueClientMessages = await _queueClient.ReceiveBatchAsync(messageCount);

            // Select runs lazily: messages are wrapped only when the result is enumerated, and are
            // wrapped again on each enumeration.
            return queueClientMessages.Select(bm => bm.AsAdapter());
        }

        public async Task<IBrokeredMessage> ReceiveAsync()
        {
            var message = await _queueClient.ReceiveAsync();

            return message.AsAdapter();
        }

        public async Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime)
        {
            var message = await _queueClient.ReceiveAsync(serverWaitTime);

            return message.AsAdapter();
        }

        public Task SendAsync(IBrokeredMessage message)
        {
            // The cast requires a BrokeredMessageAdapter; any other IBrokeredMessage
            // implementation throws InvalidCastException here.
            return _queueClient.SendAsync(((BrokeredMessageAdapter)message).Object);
        }

        public ReceiveMode Mode
        {
            get { return _queueClient.Mode; }
        }

        public override string ToString()
        {
            return _queueClient.ToString();
        }
    }
}
