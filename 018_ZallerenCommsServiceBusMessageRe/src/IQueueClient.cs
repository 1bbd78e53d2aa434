using Microsoft.ServiceBus.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    /// <summary>
    /// Models the Azure Service Bus QueueClient class to provide indirect access to mocking in testing environments.
    /// </summary>
    public interface IQueueClient
    {
        /// <summary>
        /// Gets the mode in which messages for this client will be received.
        /// </summary>
        ReceiveMode Mode { get; }
        /// <summary>
        /// Sends the specified message to the destination queue.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <returns>The asynchronous operation.</returns>
        Task SendAsync(IBrokeredMessage message);

        /// <summary>
        /// Accepts a message session from the service bus.
        /// </summary>
        /// <param name="sessionId">The session identifier to accept. Set to null to accept the first available session.</param>
        /// <param name="serverWaitTime">The time the server waits for a session before it times out.</param>
        /// <returns>The <see cref="T:Zalleren.Comms.ServiceBusMessageResponse.IMessageSession" /> for the accepted session.</returns>
        Task<IMessageSession> AcceptMessageSessionAsync(string sessionId, TimeSpan serverWaitTime);
        /// <summary>
        /// Receives a batch of brokered-messages of a specified size from the bus.
        /// </summary>
        /// <param name="messageCount">The maximum number of messages that will be returned.</param>
        /// <returns>The <see cref="T:System.Threading.Tasks.Task`1" /> object representing the asynchronous operation that will return a batch of received <see cref="T:Microsoft.ServiceBus.Messaging.BrokeredMessage" />.</returns>
        Task<IEnumerable<IBrokeredMessage>> ReceiveBatchAsync(int messageCount);
        /// <summary>
        /// Receives a brokered message from the bus using the default timeout specified when the QueueClient was created.
        /// </summary>
        /// <returns>The <see cref="T:System.Threading.Tasks.Task`1" /> object representing the asynchronous operation that will return a received <see cref="T:Microsoft.ServiceBus.Messaging.BrokeredMessage" />.</returns>
        Task<IBrokeredMessage> ReceiveAsync();

        /// <summary>
        /// Receives a brokered message from the bus using the specified server wait time.
        /// </summary>
        /// <param name="serverWaitTime">The time the server waits for receiving a message before it times out.</param>
        /// <returns>The <see cref="T:System.Threading.Tasks.Task`1" /> object representing the asynchronous operation that will return a received <see cref="T:Microsoft.ServiceBus.Messaging.BrokeredMessage" />.</returns>
        Task<IBrokeredMessage> ReceiveAsync(TimeSpan serverWaitTime);

        /// <summary>
        /// Closes the instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets or sets the number of messages that the queue client can simultaneously request.
        /// </summary>
        int PrefetchCount { get; set; }
    }
}
