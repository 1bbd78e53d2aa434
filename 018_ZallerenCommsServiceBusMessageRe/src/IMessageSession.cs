using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    /// <summary>
    /// Models the Azure Service Bus MessageSession class to provide indirect access to mocking in testing environments.
    /// </summary> 
    public interface IMessageSession
    {
        /// <summary>
        /// Gets the session ID for the accepted session.
        /// </summary>
        string SessionId { get; }
        /// <summary>
        /// Receives a brokered message for the accepted session, using the
        /// specified server wait time.
        /// </summary>
        /// <param name="serverWaitTime">The time the server waits for receiving a message before it times out.</param>
        /// <returns>The asynchronous operation that returns the received <see cref="T:Microsoft.ServiceBus.Messaging.BrokeredMessage" />.</returns>
        Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime);
        /// <summary>
        /// Receives a batch of brokered-messages of a specified size for the accepted session, using the specified server wait time.
        /// </summary>
        /// <param name="messageCount">The maximum number of messages that will be returned.</param>
        /// <param name="serverWaitTime">The time the server waits for receiving messages before it times out.</param>
        /// <returns>The asynchronous operation that returns a batch of received <see cref="T:Microsoft.ServiceBus.Messaging.BrokeredMessage" />.</returns>
        Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount, TimeSpan serverWaitTime);
        /// <summary>
        /// Closes the session. This closes and aborts all message receivers created for this session.
        /// </summary>
        void Close();
    }
}
