using System;
using System.Threading.Tasks;

namespace Zalleren.Comms
{
    /// <inheritdoc />
    /// <summary>
    /// Defines a message processor that use a function to process a message.
    /// </summary>
    /// <typeparam name="TMessage">The type of message this message processor will process.</typeparam>
    /// <typeparam name="TResponse">The type of response this message processor will respond with.</typeparam>
    public class MessageResponseProcessorFunc<TMessage, TResponse> : IMessageResponseProcessor<TMessage, TResponse>
    {
        private readonly Func<TMessage, Task<TResponse>> _processMessageFunc;

        /// <summary>
        /// Creates a new instance of MessageResponseProcessorFunc.
        /// </summary>
        /// <param name="processMessageFunc">A function to get invoked when processing a message</param>
        public MessageResponseProcessorFunc(Func<TMessage, TResponse> processMessageFunc)
        {
            // ReSharper disable once HeapView.CanAvoidClosure
            _processMessageFunc = async message => processMessageFunc.Invoke(message);
        }

        /// <summary>
        /// Creates a new instance of MessageResponseProcessorFunc.
        /// </summary>
        /// <param name="processMessageFunc">A function to get invoked when processing a message</param>
        public MessageResponseProcessorFunc(Func<TMessage, Task<TResponse>> processMessageFunc)
        {
            // Nothing here checks it for null, so a null delegate only fails when a message is
            // processed.
            _processMessageFunc = processMessageFunc;
        }

        /// <inheritdoc />
        public Task<TResponse> ProcessMessageAsync(TMessage message)
        {
            return _processMessageFunc.Invoke(message);
        }
    }
}
