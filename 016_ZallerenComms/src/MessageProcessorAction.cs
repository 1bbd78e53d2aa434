using System;
using System.Threading.Tasks;

namespace Zalleren.Comms
{
    /// <inheritdoc />
    /// <summary>
    /// Defines a message processor that use an action to process a message.
    /// </summary>
    /// <typeparam name="TMessage">The type of message this message processor will process.</typeparam>
    public class MessageProcessorAction<TMessage> : IMessageProcessor<TMessage>
    {
        private readonly Func<TMessage, Task> _processMessageAction;

        /// <summary>
        /// Creates a new instance of MessageProcessorAction.
        /// </summary>
        /// <param name="processMessageAction">An action to get invoked when processing a message</param>
        public MessageProcessorAction(Action<TMessage> processMessageAction)
        {
            // An async lambda wraps the synchronous action so that both constructors store the
            // same delegate type. An exception from the action comes back as a faulted task rather
            // than being thrown by ProcessMessageAsync.
            _processMessageAction = async msg => processMessageAction.Invoke(msg);
        }

        /// <summary>
        /// Creates a new instance of MessageProcessorAction.
        /// </summary>
        /// <param name="processMessageAction">An action to get invoked when processing a message</param>
        public MessageProcessorAction(Func<TMessage, Task> processMessageAction)
        {
            // Nothing here checks it for null, so a null delegate only fails when a message is
            // processed.
            _processMessageAction = processMessageAction;
        }

        /// <inheritdoc />
        /// <summary>
        /// Processes a message.
        /// </summary>
        /// <param name="message">The message to process.</param>
        /// <returns>A task which can be awaited to wait for the message to process.</returns>
        public Task ProcessMessageAsync(TMessage message)
        {
            // The task is returned without being awaited, so the caller observes completion and
            // any failure.
            return _processMessageAction.Invoke(message);
        }
    }
}
