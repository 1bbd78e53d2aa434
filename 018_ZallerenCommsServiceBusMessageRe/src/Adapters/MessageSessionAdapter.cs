/*
 * Wraps a Service Bus MessageSession behind IMessageSession, so that receiving from a session
 * yields adapted messages. Both the single receive and the batch receive await the library call,
 * then wrap the result, and a null result comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    internal sealed class MessageSessionAdapter : IMessageSession
    {
        private readonly MessageSession _messageSession;

        public MessageSessionAdapter(MessageSession messageSession)
        {
            _messageSession = messageSession;
        }

        public async Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime)
        {
            var brokeredMessage = await _messageSession.ReceiveAsync(serverWaitTime);
            return brokeredMessage != null ? brokeredMessage.AsAdapter() : null;
        }

        public async Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime)
        {
            var brokeredMessages = await _messageSession.ReceiveBatchAsync(messageCount, serverWaitTime);
            // Select is lazy, so each message is wrapped only when the sequence is enumerated, and
            // each enumeration creates new adapter instances.
            return brokeredMessages != null ? brokeredMessages.Select(bm => bm.AsAdapter()) : null;
        }

        public void Close()
        {
            _messageSession.Close();
        }

        public string SessionId => _messageSession.SessionId;
    }
}
