/*
 * Sends remoting requests from the client sink chain over a PaxConnection and returns the server's
 * replies. Each request gets a fresh Guid, and the read for that Guid is started before the
 * message is written, so the read is already waiting when the reply arrives. The synchronous path
 * blocks on the read's wait handle. The asynchronous path passes the sink stack as state, and
 * ReplyReceived hands on either the reply or the exception. PaxClientTransportSinkProvider builds
 * one sink for each channel and url pair.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// Last sink of the client chain: sends the request on the connection to the url's address under a new
    /// Guid and takes the server's reply, which comes back under the same Guid.
    /// </summary>
    internal class PaxClientTransportSink : IClientChannelSink
    {
        private readonly IChannelSender m_Channel;
        private readonly string m_Address;

        public PaxClientTransportSink(IChannelSender channel, string url)
        {
            m_Channel = channel;
            string objectUri;
            // Parse splits the url into an address and an object uri; only the address is kept.
            // The connection is fetched by that address again on every send.
            m_Address = PaxUtilites.Parse(url, out objectUri);
            // The assignment is made on the type, so it is shared: building any one of these sinks
            // marks the whole process as the client side.
            PaxMessage.IsOnClient = true;
        }

        private IAsyncResult Send(ITransportHeaders headers, Stream stream, AsyncCallback callback, object state)
        {
            PaxConnection connection = PaxConnection.GetConnection(m_Address, m_Channel);
            Guid guid = Guid.NewGuid();

            // The read is begun first and its IAsyncResult is what callers wait on or are called
            // back from, so it must exist before Send hands out the message.
            IAsyncResult ar = PaxUtilites.BeginReadMessage(guid, connection, callback, state);
            PaxMessage.Send(connection, guid, headers, stream);
            return ar;
        }

        private static void ReplyReceived(IAsyncResult ar)
        {
            var sinkStack = (IClientChannelSinkStack)ar.AsyncState;
            PaxConnection connection;
            Exception exception;
            // This runs on the read's callback, so a failure is passed to the sink stack rather
            // than thrown to nobody.
            PaxMessage reply = PaxUtilites.EndReadMessage(out connection, out exception, ar);

            if (exception != null)
                sinkStack.DispatchException(exception);
            else
                sinkStack.AsyncProcessResponse(reply.Headers, reply.MessageBody);
        }

        #region IClientChannelSink Members

        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            IAsyncResult ar = Send(requestHeaders, requestStream, null, null);
            // There is no timeout, so the calling thread blocks until the read for this Guid
            // completes.
            ar.AsyncWaitHandle.WaitOne();

            PaxConnection connection;
            PaxMessage reply = PaxUtilites.EndReadMessage(out connection, ar);
            responseHeaders = reply.Headers;
            responseStream = reply.MessageBody;
        }

        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            Send(headers, stream, ReplyReceived, sinkStack);
        }

        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
        {
            // The transport sink is last in the chain; no response passes back through it.
            throw new NotSupportedException();
        }

        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            // A null return tells the sinks before this one to serialize into a stream of their
            // own.
            return null;
        }

        public IClientChannelSink NextChannelSink => null;

        public IDictionary Properties => null;

        #endregion
    }

    internal class PaxClientTransportSinkProvider : IClientChannelSinkProvider
    {
        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            return new PaxClientTransportSink(channel, url);
        }

        public IClientChannelSinkProvider Next { get; set; }
    }
}
