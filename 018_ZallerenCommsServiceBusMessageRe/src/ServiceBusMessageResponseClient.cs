/*
 * Turns two queues into a request/response call: the request is serialized and sent on one queue,
 * and its reply is read from a session on the other. SendMessageAsync gives each request a new
 * reply session id, sends it, then ReceiveResponse accepts that session. It expects an ack message
 * first, then body chunks until one is flagged as the last, and joins and deserializes them.
 * Service Bus exceptions are mapped onto configuration, transient or general comms exceptions. The
 * session is closed on success or failure, and messages are completed only when the response
 * client uses PeekLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    public class ServiceBusMessageResponseClient<TMessage, TResponse>
            : IMessageResponseClient<TMessage, TResponse>
        
    {
        private readonly ISerializer _serializer;
        private readonly IQueueClient _requestClient;
        private readonly IQueueClient _responseClient;
        /// <summary>
        /// Bounds each batch wait after the ack, so a reply may take several of these windows as
        /// long as chunks keep arriving.
        /// </summary>
        private readonly int _responseTimeoutMs;
        /// <summary>
        /// Short wait reused for accepting the session, waiting for the ack and the request's
        /// time-to-live.
        /// </summary>
        private readonly int _serverNotAvailableTimeoutMs;

        public ServiceBusMessageResponseClient(ISerializer serializer, IQueueClient requestClient, IQueueClient responseClient, int responseTimeoutMs = 20000, int serverNotAvailableTimeoutMs = 1000 )
        {
            _serializer = serializer;
            _requestClient = requestClient;
            _serverNotAvailableTimeoutMs = serverNotAvailableTimeoutMs;
            _responseClient = responseClient;
            _responseTimeoutMs = responseTimeoutMs;
        }

        public async Task<TResponse> SendMessageAsync(TMessage message)
        {
            IBrokeredMessage requestMessage = CreateRequestMessage(message);
            try
            {
                await _requestClient.SendAsync(requestMessage);
                // The id set in CreateRequestMessage names the session the reply is read from.
                string sessionId = requestMessage.ReplyToSessionId;
                return await ReceiveResponse(sessionId);

            }
            catch (MessagingEntityNotFoundException notFoundException)
            {
                throw new ServiceBusConfigurationException("The service has not been found please check your service client configuration.", notFoundException);
            }
            catch (MessageSizeExceededException messageSizeExceededException)
            {
                throw new ServiceBusConfigurationException("The message size excceds the service BUS tier quota.",messageSizeExceededException); 
            }
            catch (QuotaExceededException quotaExceededException)
            {
                throw new TransientCommsException("The message size excceds the service BUS tier quota.",quotaExceededException); 
            }
            catch (SessionLockLostException sessionLostException)
            {
                throw new TransientCommsException("The session lock is lost",sessionLostException);
            }
            catch (ServerBusyException serverBusyException)
            {
                throw new TransientCommsException("Server busy please try again later",serverBusyException);
            }
            catch (MessagingCommunicationException messagingCommunicationException)
            {
                // Transient communication failures become retryable TransientCommsException;
                // others become CommsException carrying the broker's error code.
                if (messagingCommunicationException.IsTransient)
                {
                    throw new TransientCommsException(messagingCommunicationException.Message,messagingCommunicationException);
                }
                throw new CommsException($"Failed with  error code {messagingCommunicationException.Detail.ErrorCode} and message {messagingCommunicationException.Message} contact your service provider",messagingCommunicationException);
            }
            catch (MessagingException messagingException)
            {
                // Catch-all for other Service Bus errors; it comes last so the more specific
                // exception types above keep their own mappings.
                throw new CommsException("General error please contact support",messagingException);
            }
        }

        private async Task<TResponse> ReceiveResponse(string sessionId)
        {
            IMessageSession messageSession = null;
            try
            {
                messageSession = await GetMessageSession(sessionId);
                var responseMessage = await GetResponseFromMessageSession(messageSession);
                return DeserializeResponse(responseMessage);
            }
            finally
            {
                // Null when accepting the session threw, so there is nothing to close.
                messageSession?.Close();
            }
        }
        private string ExtractChunk(IBrokeredMessage receivedMessage)
        {
            // Chunk bodies are read as UTF-8, as the server writes them.
            var streamReader = new StreamReader(receivedMessage.GetBody<Stream>(), Encoding.UTF8);
            return streamReader.ReadToEnd();
        }

        private TResponse DeserializeResponse(string response)
        {
            return _serializer.DeserializeObject<TResponse>(response);
        }


        private async Task<string> GetResponseFromMessageSession(IMessageSession messageSession)
        {
            // The ack must arrive within the short timeout; a null result means nothing answered
            // and is reported as a transient outage.
            IBrokeredMessage first = await messageSession.ReceiveAsync(TimeSpan.FromMilliseconds(_serverNotAvailableTimeoutMs));

            if (first == null)
            {
                throw new TransientCommsException("The service is unavailable. Please check the status of the service with your service provider");
            }

            if (!IsAckMessage(first))
            {
                throw new ServiceBusConfigurationException("You sent the response session id in the wrong message. It has to be the first one");
            }
            // Guards against a message from another session being handed back on this one.
            if (first.SessionId != messageSession.SessionId)
            {
                throw new ServiceBusConfigurationException("The  received message for session "+first.SessionId+" but the current messageSession is "+messageSession.SessionId);
            }
            // The ack is completed at once so it is not redelivered as part of the body.
            CompleteMessagesIfRequired(new[] { first });

            var stringBuilder = new StringBuilder();
            bool responseReceived = false;
            while (!responseReceived)
            {
                IList<IBrokeredMessage> receivedMessages = null;
                try
                {
                    // Reads up to 4 messages per wait; a reply sent as 4, 4 and 1 chunks, the last
                    // flagged, ends after three batches.
                    receivedMessages = (await messageSession.ReceiveBatchAsync(4, TimeSpan.FromMilliseconds(_responseTimeoutMs)).ConfigureAwait(false)).ToList();
                    // An empty batch means no chunk arrived within _responseTimeoutMs, so the call
                    // times out rather than waiting forever.
                    if (!receivedMessages.Any())
                    {
                        throw new TimeoutException();
                    }


                    // The end flag is checked before appending, but every message in the batch,
                    // the flagged one included, is still appended in received order.
                    responseReceived = HasEndMessage(receivedMessages);
                    foreach (var receivedMessage in receivedMessages)
                    {
                        stringBuilder.Append(ExtractChunk(receivedMessage));
                    }

                }
                finally
                {
                    // Runs even after a timeout or a failed read; receivedMessages stays null if
                    // the receive itself threw, which the helper skips.
                    CompleteMessagesIfRequired(receivedMessages);
                }

            }
            return stringBuilder.ToString();
        }

        private bool HasEndMessage(IEnumerable<IBrokeredMessage> receivedMessages)
        {
            // A message with no properties or no "lastofsession" key never ends the loop; the
            // value must turn into exactly "true".
            return receivedMessages.Any(m =>
                m.Properties != null && m.Properties.ContainsKey("lastofsession") &&
                m.Properties["lastofsession"].ToString() == "true");
        }

        private bool IsAckMessage(IBrokeredMessage receivedMessage)
        {
            if (receivedMessage.Properties != null)
            {
                if (receivedMessage.Properties.ContainsKey("ack"))
                {
                    // The value is compared through ToString(), so only a value whose text is
                    // exactly "true" counts as an ack.
                    return receivedMessage.Properties["ack"].ToString() == "true";
                }
            }
            return false;
        }

        private void CompleteMessagesIfRequired(IEnumerable<IBrokeredMessage> receivedMessages)
        {
            if (receivedMessages != null)
            {
                // ReceiveAndDelete mode removes messages on receipt, so completing is only done
                // under PeekLock.
                if (_responseClient.Mode == ReceiveMode.PeekLock)
                {
                    foreach (var brokeredMessage in receivedMessages)
                    {
                        brokeredMessage.Complete();
                    }
                }
            }
        }

        private async Task<IMessageSession> GetMessageSession(string sessionId)
        {
            var messageSession = await _responseClient.AcceptMessageSessionAsync(sessionId,
                TimeSpan.FromMilliseconds(_serverNotAvailableTimeoutMs+1)).ConfigureAwait(false);
            if (messageSession == null)
            {
                throw new TimeoutException();
            }

            return messageSession;
        }

        private IBrokeredMessage CreateRequestMessage(TMessage message)
        {
            // The serialized text is sent as a UTF-8 byte stream, matching the UTF-8 decoding of
            // reply chunks.
            IBrokeredMessage requestMessage = new BrokeredMessage(new MemoryStream(Encoding.UTF8.GetBytes(_serializer.SerializeObject(message)))).AsAdapter();
            // A new GUID per request gives each call its own reply session.
            requestMessage.ReplyToSessionId = Guid.NewGuid().ToString();
            // With the default 1000 ms the request expires after 1001 ms if it is not picked up.
            requestMessage.TimeToLive = TimeSpan.FromMilliseconds(_serverNotAvailableTimeoutMs + 1);
            requestMessage.MessageId = "0";
            return requestMessage;
        }
    }
}
