/*
 * Publishes messages of one type to a Service Bus queue. Each message is serialized to text,
 * encoded as UTF-8 into a stream, wrapped in a brokered message with a fixed time-to-live, and
 * sent through the queue client. Send failures from the library are translated into this library's
 * own exceptions: configuration faults, transient faults, and a general case.
 */
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;
using Microsoft.ServiceBus.Messaging;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    public class ServiceBusQueuePublisher<TMessage> : IMessageSender<TMessage>
    {
        private readonly ISerializer _serializer;
        private readonly IQueueClient _queueClient;
        /// <summary>
        /// Sets the lifetime of each sent message in milliseconds. For example, the default of
        /// 20000 gives a TimeToLive of 20 seconds.
        /// </summary>
        private readonly int _timeToLiveMs;

        public ServiceBusQueuePublisher(ISerializer serializer,IQueueClient queueClient, int timeToLiveMs = 20000)
        {
            _serializer = serializer;
            _timeToLiveMs = timeToLiveMs;
            _queueClient = queueClient;
        }

        public async Task SendMessageAsync(TMessage message)
        {
            var requestMessage = CreateRequestMessage(message);
            try
            {
                await _queueClient.SendAsync(requestMessage);
            }
            catch (MessagingEntityNotFoundException ex)
            {
                throw new ServiceBusConfigurationException("Queue not found.", ex);
            }
            catch (MessageSizeExceededException ex)
            {
                throw new ServiceBusConfigurationException("Message too large.", ex);
            }
            catch (QuotaExceededException ex)
            {
                // Quota, session-lock and server-busy errors become TransientCommsException, which
                // lets callers tell them apart from the configuration errors above.
                throw new TransientCommsException("Queue full.", ex);
            }
            catch (SessionLockLostException ex)
            {
                throw new TransientCommsException("Session lock lost.", ex);
            }
            catch (ServerBusyException ex)
            {
                throw new TransientCommsException("Server busy, retry later.", ex);
            }
            catch (MessagingException ex)
            {
                // The base MessagingException comes last, so the more specific subclasses above
                // match first; any other messaging error becomes a CommsException.
                throw new CommsException("Messaging exception", ex);
            }
        }

        /// <summary>
        /// A subclass can override this to build the outgoing message differently, such as by
        /// setting properties or a session id.
        /// </summary>
        protected virtual IBrokeredMessage CreateRequestMessage(TMessage message)
        {
            var serializedMessage = _serializer.SerializeObject(message);
            var messageStream = new MemoryStream(Encoding.UTF8.GetBytes(serializedMessage));
            var brokeredMessage = new BrokeredMessage(messageStream).AsAdapter();
            brokeredMessage.TimeToLive = TimeSpan.FromMilliseconds(_timeToLiveMs);
            return brokeredMessage;
        }
    }
}
