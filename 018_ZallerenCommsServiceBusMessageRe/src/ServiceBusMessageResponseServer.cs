/*
 * Runs a request/response server over two Service Bus queues. RunAsync pulls requests from the
 * request queue until its token is cancelled and hands each one to ProcessRequest. ProcessRequest
 * sends an ack to the request's reply session, deserializes the body and passes it to the message
 * processor on a separate task. The result is serialized and sent back to the same session in
 * ordered chunks. Every failure is wrapped in a Comms exception type and offered to the optional
 * handler; an unhandled one is thrown and ends the loop.
 */
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    public class ServiceBusMessageResponseServer<TMessage, TResponse> : IRunnable
    {
        private readonly ISerializer _serializer;
        private readonly IQueueClient _requestClient;
        private readonly IQueueClient _responseClient;
        private readonly IMessageResponseProcessor<TMessage, TResponse> _messageProcessor;
        private readonly ICommsExceptionHandler _exceptionHandler;
        /// <summary>
        /// Chunk size for responses: 262,144 bytes of serialized UTF-8 per brokered message.
        /// </summary>
        private static readonly int MAXMSGSIZE = 256 * 1024;

        /// <summary>
        /// With no exceptionHandler, every exception that reaches a Handle helper or the
        /// CommsException catch is thrown.
        /// </summary>
        public ServiceBusMessageResponseServer(ISerializer serializer, IQueueClient requestClient,
            IQueueClient responseClient, IMessageResponseProcessor<TMessage, TResponse> messageProcessor,
            ICommsExceptionHandler exceptionHandler = null)
        {
            _serializer = serializer;
            _requestClient = requestClient;
            _responseClient = responseClient;
            _messageProcessor = messageProcessor;
            _exceptionHandler = exceptionHandler;

            // Lets the request client buffer up to five messages ahead of each ReceiveAsync call.
            _requestClient.PrefetchCount = 5;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // Closing both clients on cancellation interrupts a pending receive or send, so the
            // loop can reach its exit check without waiting for another message.
            cancellationToken.Register(() => _requestClient.Close());
            cancellationToken.Register(() => _responseClient.Close());

            await Task.Run(async () =>
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // A null result is treated as an empty poll and only traced, after which
                        // the loop polls again.
                        var request = await _requestClient.ReceiveAsync().ConfigureAwait(false);
                        if (request != null)
                        {
                            await ProcessRequest(request).ConfigureAwait(false);
                        }
                        else
                        {
                            Trace.WriteLine($"No message received for queue {_requestClient}");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A Handle helper that throws from inside a catch block is not caught by
                        // the later catch clauses. The wrapped exception leaves Task.Run and
                        // faults RunAsync.
                        HandleConfigurationException(
                            $"Request client is not in a state where this operation can be performed. Unable to connect to service bus queue.",
                            ex);
                    }
                    catch (Microsoft.ServiceBus.Messaging.MessagingEntityNotFoundException meenfex)
                    {
                        HandleConfigurationException(
                            $"Request client could not be found. Please check the queue name, namespace, and credentials.",
                            meenfex);
                    }
                    catch (Microsoft.ServiceBus.Messaging.MessageSizeExceededException sizeex)
                    {
                        HandleConfigurationException(
                            $"Received a message which exceeds the maximum message size. This surely cannot be right...",
                            sizeex);
                    }
                    catch (Microsoft.ServiceBus.Messaging.QuotaExceededException quotaex)
                    {
                        // Quota and busy errors become TransientCommsException, so a handler can
                        // tell them apart and choose to keep the loop running.
                        HandleTransientException(
                            $"Queue quota was exceeded when trying to pick up message.",
                            quotaex);
                    }
                    catch (Microsoft.ServiceBus.Messaging.ServerBusyException netbusyex)
                    {
                        HandleTransientException(
                            $"Service bus namespace is experiencing temporary problem. Try again.",
                            netbusyex);
                    }
                    catch (Microsoft.ServiceBus.Messaging.MessagingException msgex)
                    {
                        // This catch comes after the more specific Service Bus exceptions, because
                        // C# needs derived types caught before their base. Any other
                        // MessagingException lands here.
                        HandleUnexplainedException(
                            $"Something went wrong while processing a service bus message. You might want to check this one out.",
                            msgex);
                    }
                    catch (TaskCanceledException taskCanceledEx)
                    {
                        // Cancellation exceptions are ignored when the token was cancelled, since
                        // the while condition then ends the loop. Otherwise they count as
                        // unexplained. TaskCanceledException derives from
                        // OperationCanceledException, so it must be caught first.
                        if (cancellationToken.IsCancellationRequested == false)
                        {
                            HandleUnexplainedException(
                                $"Task processing being cancelled. Dev-intervention required.", taskCanceledEx);
                        }
                    }
                    catch (OperationCanceledException operationCanceledEx)
                    {
                        if (cancellationToken.IsCancellationRequested == false)
                        {
                            HandleUnexplainedException(
                                $"Operations processing being cancelled. Dev-intervention required.", operationCanceledEx);
                        }
                    }
                    catch (CommsException commsEx)
                    {
                        // A CommsException is already typed, so it goes to the handler as is.
                        // `throw;` rethrows it with its original stack trace.
                        if (_exceptionHandler?.HandleException(commsEx) != true)
                        {
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catch-all for anything not matched above, wrapped as a plain
                        // CommsException.
                        HandleUnexplainedException(
                            $"A non transient unexpected error occurred trying to process a message.",
                            ex);
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Each helper wraps the cause in a typed exception. Returning false from the handler, or
        /// having no handler, means "not handled" and ends the receive loop by throwing.
        /// </summary>
        private void HandleConfigurationException(string errMsg, Exception ex)
        {
            var transienceAwareException = new ServiceBusConfigurationException(errMsg, ex);
            if (_exceptionHandler?.HandleException(transienceAwareException) != true)
            {
                throw transienceAwareException;
            }
        }

        private void HandleTransientException(string errMsg, Exception ex)
        {
            var transienceAwareException = new TransientCommsException(errMsg, ex);
            if (_exceptionHandler?.HandleException(transienceAwareException) != true)
            {
                throw transienceAwareException;
            }
        }

        private void HandleUnexplainedException(string errMsg, Exception ex)
        {
            var transienceAwareException = new CommsException(errMsg, ex);
            if (_exceptionHandler?.HandleException(transienceAwareException) != true)
            {
                throw transienceAwareException;
            }
        }

        private async Task ProcessRequest(IBrokeredMessage request)
        {
            // The ack goes to the reply session before the body is deserialized or processed. A
            // deserialization failure therefore comes after an ack has already been sent.
            await SendAckAsync(request.ReplyToSessionId);

            var msg = DeserializeMessage(request.GetBody<Stream>());

            // This task is not awaited, so ProcessRequest returns and the receive loop can take
            // the next request while the processor runs. Errors inside the task go to
            // HandleUnexplainedException on that task, not on the loop.
            Task.Run(() =>
            {
                try
                {
                    // `.Result` blocks this worker task until the processor finishes, so
                    // SendResponse only runs with a completed response.
                    TResponse response = _messageProcessor.ProcessMessageAsync(msg).Result;
                    SendResponse(response, request.ReplyToSessionId);
                }
                catch (Exception ex)
                {
                    HandleUnexplainedException("Failed to process message.", ex);
                }
            });
        }

        private TMessage DeserializeMessage(Stream stream)
        {
            return _serializer.DeserializeObject<TMessage>(stream);
        }

        private void SendResponse(TResponse response, string sessionId)
        {
            var stringifyResponse = _serializer.SerializeObject(response);
            var bytesOfResponse = System.Text.Encoding.UTF8.GetBytes(stringifyResponse);

            // Splits the UTF-8 bytes into MAXMSGSIZE slices. For example, 600,000 bytes gives
            // slices at 0, 262,144 and 524,288, sized 262,144, 262,144 and 75,712. If the
            // serialized response is empty, the loop does not run and no message is sent.
            for (int i = 0; i < bytesOfResponse.Length; i += MAXMSGSIZE)
            {
                // Caps the final slice at the bytes that remain.
                int size = Math.Min(MAXMSGSIZE, (bytesOfResponse.Length - i));
                var stream = new MemoryStream(new ArraySegment<byte>(bytesOfResponse, i, size).ToArray());
                var brokeredMsg = new BrokeredMessage(stream).AsAdapter();
                brokeredMsg.SessionId = sessionId; //message grouping

                // Only the chunk that reaches the end of the data is marked lastofsession. At
                // exactly 524,288 bytes, the second chunk has 262,144 bytes remaining, which is
                // not more than MAXMSGSIZE, so that chunk is marked.
                if (bytesOfResponse.Length - i <= MAXMSGSIZE)
                {
                    brokeredMsg.Properties.Add("lastofsession", "true");
                }

                // Each send completes before the next chunk is sent, so chunks keep their order and
                // send failures surface to the caller.
                _responseClient.SendAsync(brokeredMsg).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// The ack has no body. The receiver tells it apart from response chunks by its "ack"
        /// property and finds it by the shared session id.
        /// </summary>
        private async Task SendAckAsync(string sessionId)
        {
            var ackMsg = new BrokeredMessage().AsAdapter();
            ackMsg.SessionId = sessionId;
            ackMsg.Properties.Add("ack", "true");

            await _responseClient.SendAsync(ackMsg).ConfigureAwait(false);
        }
    }
}
