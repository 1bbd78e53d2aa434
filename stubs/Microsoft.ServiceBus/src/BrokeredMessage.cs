// Stands in for Microsoft.ServiceBus.Messaging.BrokeredMessage of Microsoft.ServiceBus.dll (not served here):
// a message held by the in-process queue of QueueClient.
using System;
using System.Collections.Generic;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class BrokeredMessage
    {
        private readonly object _body;

        public BrokeredMessage() { }

        public BrokeredMessage(object serializableObject)
        {
            _body = serializableObject;
        }

        public string MessageId { get; set; } = Guid.NewGuid().ToString("N");
        public string SessionId { get; set; }
        public string ReplyToSessionId { get; set; }
        public TimeSpan TimeToLive { get; set; } = TimeSpan.MaxValue;
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public DateTime EnqueuedTimeUtc { get; internal set; }
        public int DeliveryCount { get; internal set; }

        internal QueueEntity Entity { get; set; }
        internal DateTime LockedUntilUtc { get; set; }

        internal bool IsExpired(DateTime nowUtc) => nowUtc - EnqueuedTimeUtc > TimeToLive;

        /// <summary>The body as it was given: a stream body is returned as that stream.</summary>
        public T GetBody<T>()
        {
            return (T)_body;
        }

        /// <summary>Removes a peek-locked message from its queue.</summary>
        public void Complete()
        {
            if (Entity == null)
                throw new InvalidOperationException("The message was not received in PeekLock mode.");
            Entity.Remove(this);
        }
    }
}
