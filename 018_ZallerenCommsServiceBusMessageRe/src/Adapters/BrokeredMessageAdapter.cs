/*
 * Wraps a Service Bus BrokeredMessage behind the IBrokeredMessage interface, so callers can read
 * and set its ids and time-to-live, complete it, and read its body or properties without using the
 * library type. Every member forwards to the wrapped message, so a change made through the adapter
 * lands on that same instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    internal sealed class BrokeredMessageAdapter : IBrokeredMessage
    {
        private readonly BrokeredMessage _brokeredMessage;

        /// <summary>
        /// The AsAdapter extension only builds this adapter for a non-null message and passes null
        /// through instead.
        /// </summary>
        public BrokeredMessageAdapter(BrokeredMessage brokeredMessage)
        {
            _brokeredMessage = brokeredMessage;
        }

        public string MessageId
        {
            get { return _brokeredMessage.MessageId; }
            set { _brokeredMessage.MessageId = value; }
        }

        public string SessionId
        {
            get { return _brokeredMessage.SessionId; }
            set { _brokeredMessage.SessionId = value; }
        }

        public TimeSpan TimeToLive
        {
            get { return _brokeredMessage.TimeToLive; }
            set { _brokeredMessage.TimeToLive = value; }
        }

        public string ReplyToSessionId
        {
            get { return _brokeredMessage.ReplyToSessionId; }
            set { _brokeredMessage.ReplyToSessionId = value; }
        }

        public void Complete()
        {
            _brokeredMessage.Complete();
        }

        public T GetBody<T>()
        {
            return _brokeredMessage.GetBody<T>();
        }

        public IDictionary<string, object> Properties => _brokeredMessage.Properties;

        /// <summary>
        /// Gives code in this assembly the wrapped library message itself, for calls that need the
        /// concrete type rather than the interface.
        /// </summary>
        internal BrokeredMessage Object => _brokeredMessage;
    }
}
