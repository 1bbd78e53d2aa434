/*
 * Runs a receive loop that takes messages from a queue client until cancellation is requested.
 * Each message body is turned into TMessage by the injected serializer and passed to the message
 * processor, and the message is completed when the client is in peek-lock mode. Failures are
 * wrapped as configuration, transient or general comms exceptions and offered to an optional
 * handler. Unless that handler returns true, the wrapped exception is thrown out of the loop and
 * faults the task that RunAsync awaits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ServiceBus.Messaging;
using Zalleren.Comms.ServiceBusMessageResponse.Adapters;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    public class ServiceBusQueueProcessor<TMessage> : IRunnable
    {        
        private readonly ISerializer _serializer;
        private readonly IQueueClient _queueClient;
        private readonly IMessageProcessor<TMessage> _messageProcessor;
        /// <summary>
        /// Optional; when null, every failure that reaches a handler check is thrown and stops the
        /// loop.
        /// </summary>
        private readonly ICommsExceptionHandler _exceptionHandler;
       
        public ServiceBusQueueProcessor(
            ISerializer serializer,
            IQueueClient queueClient,
            IMessageProcessor<TMessage> messageProcessor,
            ICommsExceptionHandler exceptionHandler = null)
        {            
            _serializer = serializer;
            _queueClient = queueClient;
            _messageProcessor = messageProcessor;
            _exceptionHandler = exceptionHandler;
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // Closes the queue client as soon as cancellation is requested, while the loop below
            // stops only when it next checks the token.
            cancellationToken.Register(_queueClient.Close);

            await Task.Run(async () =>
                {
                    // The token is checked once per pass, so a message already being processed is
                    // finished before the loop exits.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        IBrokeredMessage currentMessage = null;
                        try
                        {
                            currentMessage = await _queueClient.ReceiveAsync().ConfigureAwait(false);
                            // A null result means the receive returned without a message; it is
                            // only traced and the loop tries again.
                            if (currentMessage != null)
                            {
                                await ProcessMessage(currentMessage);
                                // In peek-lock mode only a message that was processed is completed;
                                // a failed message stays on the queue and is delivered again once its
                                // lock ends. A failed completion goes to the handlers below.
                                CompleteMessageIfRequired(currentMessage);
                            }
                            else
                            {
                                Trace.WriteLine($"Receive from client '{_queueClient}' timed out.");
                            }
                        }
                        catch (MessagingEntityNotFoundException exception)
                        {
                            // These two failures are reported as configuration problems rather
                            // than transient ones.
                            HandleConfigurationException("Queue Name is incorrect", exception);
                        }
                        catch (MessageSizeExceededException exception)
                        {
                            HandleConfigurationException("Message is larger than the configured max message size", exception);
                        }
                        catch (QuotaExceededException exception)
                        {
                            HandleTransientException("The Service Bus quota has been exceeded", exception);
                        }
                        catch (ServerBusyException exception)
                        {
                            HandleTransientException("The Service Bus queue is busy", exception);
                        }
                        catch (MessagingException exception)
                        {
                            // The more specific Service Bus exceptions caught above derive from
                            // MessagingException, so they must stay ahead of this catch.
                            HandleUnexplainedException("An unexplained messaging exception has occured", exception);
                        }
                        catch (TaskCanceledException exception)
                        {
                            // During requested cancellation these exceptions are expected;
                            // continue re-checks the token and ends the loop.
                            // TaskCanceledException derives from OperationCanceledException, so it
                            // must be caught first.
                            if (cancellationToken.IsCancellationRequested) continue;
                            HandleUnexplainedException("An unexplained exception has occured", exception);
                        }
                        catch (OperationCanceledException exception)
                        {
                            if (cancellationToken.IsCancellationRequested) continue;
                            HandleUnexplainedException("An unexplained exception has occured", exception);
                        }
                        catch (CommsException exception)
                        {
                            // A CommsException thrown by the processor or serializer goes to the
                            // handler unwrapped; a bare throw keeps its original stack trace.
                            if (_exceptionHandler?.HandleException(exception) != true) throw;
                        }
                        catch (Exception exception)
                        {
                            // Exceptions thrown by the Handle methods from inside the catch blocks
                            // above are not caught here; they leave the loop.
                            HandleUnexplainedException("An unknown exception has occured", exception);
                        }
                    }
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the cause and offers it to the handler; a false result or a missing handler (null)
        /// both lead to the throw.
        /// </summary>
        private void HandleConfigurationException(string errMsg, Exception ex)
        {
            var exception = new ServiceBusConfigurationException(errMsg, ex);

            if (_exceptionHandler?.HandleException(exception) != true)
                throw exception;
        }

        /// <summary>
        /// Same pattern as above, marking the failure as one that may pass if retried later.
        /// </summary>
        private void HandleTransientException(string errMsg, Exception ex)
        {
            var exception = new TransientCommsException(errMsg, ex);

            if (_exceptionHandler?.HandleException(exception) != true)
                throw exception;
        }

        private void HandleUnexplainedException(string errMsg, Exception ex)
        {
            var exception = new CommsException(errMsg, ex);

            if (_exceptionHandler?.HandleException(exception) != true)
                throw exception;
        }

        private async Task ProcessMessage(IBrokeredMessage message)
        {
            // The message body is read as a Stream and fully deserialized before the processor
            // sees it.
            var deserializedMessage = DeserializeMessage(message.GetBody<Stream>());

            await _messageProcessor.ProcessMessageAsync(deserializedMessage);
        }

        private TMessage DeserializeMessage(Stream stream)
        {
            return _serializer.DeserializeObject<TMessage>(stream);
        }

        private void CompleteMessageIfRequired(IBrokeredMessage message)
        {
            // In other receive modes the message is not completed here.
            if ((message != null) && (_queueClient.Mode == ReceiveMode.PeekLock))
                message.Complete();
        }
    }
}
