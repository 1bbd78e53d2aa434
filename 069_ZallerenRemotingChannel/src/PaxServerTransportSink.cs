/*
 * Receives messages from a PaxConnection read loop and runs each through the server sink chain.
 * ReceiveMessage starts the next read before it handles the current message. It then pushes itself
 * on a new sink stack, with state holding the connection and the request Guid, and calls the next
 * sink. The ServerProcessing result decides the outcome: Complete sends a reply at once, OneWay
 * sends nothing, and Async stores the state until AsyncProcessResponse receives the response.
 * SendResponse is the single reply path for both the immediate and the later case.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using log4net;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// First sink of the server chain: takes each message PaxUtilites hands to ReceiveMessage, runs it through
    /// the sinks behind it and sends the response back on the same connection under the request's Guid.
    /// </summary>
    internal class PaxServerTransportSink : IServerChannelSink
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IServerChannelSink m_NextSink;

        public PaxServerTransportSink(IServerChannelSink nextSink)
        {
            m_NextSink = nextSink;
        }

        /// <summary>
        /// Callback of PaxUtilites.BeginReadMessage; its AsyncState is the key read on, which is read on again.
        /// </summary>
        internal void ReceiveMessage(IAsyncResult ar)
        {
            // The read is started again before EndReadMessage, so reading continues even when this
            // message fails and the method returns early below.
            PaxUtilites.BeginReadMessage(ar.AsyncState, null, ReceiveMessage, ar.AsyncState);

            PaxConnection connection;
            Exception exception;
            PaxMessage message = PaxUtilites.EndReadMessage(out connection, out exception, ar);

            // A failed or empty read is only logged; nothing is sent back for it.
            if (exception != null || message == null)
            {
                _logger.Warn("Receiving message failed", exception);
                return;
            }

            try
            {
                var sinkStack = new ServerChannelSinkStack();
                // SendResponse casts this array as connection first and Guid second, so both
                // places must keep that order.
                object state = new object[] { connection, message.Guid };
                sinkStack.Push(this, state);

                IMessage responseMsg;
                ITransportHeaders responseHeaders;
                Stream responseStream;

                ServerProcessing processing = m_NextSink.ProcessMessage(sinkStack, null, message.Headers, message.MessageBody,
                    out responseMsg, out responseHeaders, out responseStream);

                switch (processing)
                {
                    case ServerProcessing.Complete:
                        // The chain finished synchronously, so this sink is popped before
                        // replying; nothing will call back into it.
                        sinkStack.Pop(this);
                        SendResponse(state, responseHeaders, responseStream);
                        break;
                    case ServerProcessing.OneWay:
                        sinkStack.Pop(this);
                        break;
                    case ServerProcessing.Async:
                        // StoreAndDispatch keeps state with the stack, and it comes back as the
                        // state argument of AsyncProcessResponse once the response is ready.
                        sinkStack.StoreAndDispatch(this, state);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Processing message failed", ex);
                // Errors from the chain are not turned into a reply. They are raised through
                // TriggerException together with the connection they came from.
                PaxUtilites.TriggerException(new MessageException(ex.Message, ex, connection));
            }
        }

        private static void SendResponse(object state, ITransportHeaders headers, Stream stream)
        {
            object[] target = (object[])state;

            // The reply goes out under the request's own Guid, which is how the client pairs it
            // with its read. Null headers are replaced by an empty set.
            PaxMessage.Send((PaxConnection)target[0], (Guid)target[1], headers ?? new TransportHeaders(), stream);
            // The response stream is disposed only after Send has written it.
            PaxMessage.DisposeSinkStream(stream);
        }

        #region IServerChannelSink Members

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            SendResponse(state, headers, stream);
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
        {
            // Null leaves the sinks after this one to create their own response stream.
            return null;
        }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream,
            out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            // The transport sink is first in the chain; nothing hands it a message.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the sink given to the constructor, which ProcessMessage calls for every received
        /// message.
        /// </summary>
        public IServerChannelSink NextChannelSink => m_NextSink;

        public IDictionary Properties => null;

        #endregion
    }
}
