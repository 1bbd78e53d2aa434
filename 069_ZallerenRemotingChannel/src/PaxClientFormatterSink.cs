/*
 * Serializes outgoing remoting calls and deserializes their replies at the head of the client sink
 * chain. Each call is first checked by PaPermissionLevel using the user ticket taken from the
 * channel data. It is then written with BinaryFormatter into a stream obtained from the next sink,
 * and the reply is rebuilt as a method response on the original call. Synchronous calls check the
 * response directly. Asynchronous calls push this sink onto a stack whose
 * PaxClientFormatterReplySink checks the response before forwarding it. Disposal reaches the next
 * sink through reflection and clears the permission values.
 */
using System;
using System.Runtime.Remoting.Channels;
using Zalleren.RemotingLayer.Channel;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Runtime.Serialization;
using System.Collections;
using System.Reflection;
using System.Diagnostics;

namespace Zalleren.Remoting.Channel
{
    internal class PaxClientFormatterSink : IClientFormatterSink, IDisposable
    {
        //-----------------------------------------------
        //	VARIABLES
        //-----------------------------------------------

        #region Variables
        private IClientChannelSink m_NextSink;
        /// <summary>
        /// This comes from the channel data's ClientPermissions, or is a new instance when that is
        /// null. It supplies the user ticket for request checks and is cleared in Dispose.
        /// </summary>
        private PaPermissionLevel m_PermissionLevel;
        private PaxClientChannel m_Channel;
        #endregion

        //-----------------------------------------------
        //	CONSTRUCTOR/DESTRUCTOR
        //-----------------------------------------------

        #region Constructor/Destructor
        /// <param name="next"></param>
        public PaxClientFormatterSink(IClientChannelSink next, IChannelSender channel)
        {

            m_NextSink = next;
            // Any failure while reading the channel data is only traced. m_PermissionLevel then
            // stays null, as it also does when the channel is not a PaxClientChannel.
            try
            {
                m_Channel = channel as PaxClientChannel;
                if (m_Channel != null)
                {
                    PaxChannelData chanData = (PaxChannelData)m_Channel.ChannelData;
                    m_PermissionLevel = chanData.ClientPermissions;

                    if (m_PermissionLevel == null)
                        m_PermissionLevel = new PaPermissionLevel();
                }
            }
            catch (Exception Error)
            {
                Zalleren.Remoting.Channel.Diagnostics.Trace.WriteLine(Error.Message);
            }
        }
        #endregion

        //-----------------------------------------------
        //	METHODS
        //-----------------------------------------------

        #region Methods

        /// <param name="msg"></param>
        /// <param name="reqHeaders"></param>
        private Stream SerialiseMessageToStream(IMessage msg, ITransportHeaders reqHeaders)
        {
            // The next sink's stream is used when it offers one; otherwise
            // PaxMessage.CreateNewStream makes a new one.
            Stream stream = m_NextSink.GetRequestStream(msg, reqHeaders);
            if (stream == null)
            {
                stream = PaxMessage.CreateNewStream(0, true);
            }

            // When the URI yields an object path, the full URI goes into the request header and
            // the message URI is replaced by the path that Parse returns.
            string uri = (string)msg.Properties[PaxConstants.URI_Key];
            string objectPath;
            PaxUtilites.Parse(uri, out objectPath);
            if (objectPath != null)
            {
                reqHeaders[PaxConstants.Property_RequestUriKey] = uri;
                msg.Properties[PaxConstants.URI_Key] = objectPath;
            }
            BinaryFormatter formatter = new BinaryFormatter();
            // RemotingSurrogateSelector lets BinaryFormatter write remoting messages and
            // marshal-by-reference objects.
            RemotingSurrogateSelector rss = new RemotingSurrogateSelector();
            formatter.SurrogateSelector = rss;
            // The message is wrapped in a PaxSerialisor, which is what gets written and what
            // DeserialiseStreamToMessage expects back.
            PaxSerialisor msgFwd = new PaxSerialisor(msg);
            formatter.Serialize(stream, msgFwd);
            return stream;
        }

        /// <param name="msg"></param>
        /// <param name="responseStream"></param>
        private static IMessage DeserialiseStreamToMessage(IMessage msg, Stream responseStream)
        {
            // The reply is built on the original call, as .NET's formatter sinks do (a rebuilt MethodCall needs a local receiver).
            IMethodCallMessage callMsg = (IMethodCallMessage)msg;
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.SurrogateSelector = null; //This must be used to circumvent the surrogate selector set in the Serialisatoin code. 

            PaxSerialisor returnMsgFwd = (PaxSerialisor)formatter.Deserialize(responseStream);
            // A reply carrying the exception data type property is returned as it is. Any other
            // reply is converted into a method response against the original call.
            return ((IMessage)returnMsgFwd).Properties.Contains(PaxConstants.Property_ExceptionData_Type) ? (IMessage)returnMsgFwd : returnMsgFwd.ConvertMessagePropertiesToMethodResponse(callMsg);
        }
        #endregion

        #region IMessageSink Members

        /// <param name="msg"></param>
        /// <param name="replySink"></param>
        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            IClientChannelSinkStack chanStack = null;

            ITransportHeaders headers = new TransportHeaders();

            // Verify the Client to Server communication
            IMessage newMsg = PaPermissionLevel.VerifyRequestMessage(msg, m_PermissionLevel.UserTicket, true);

            // A null result from verification rejects the call before anything is serialized or
            // sent.
            if (newMsg == null)
                throw new InvalidOperationException(PaxConstants.Exception_InvalidPermissions2);

            Stream s = SerialiseMessageToStream(newMsg, headers);

            // The reply sink checks the response with the same permission object and channel
            // before handing it to the caller's replySink.
            chanStack = new ClientChannelSinkStack(new PaxClientFormatterReplySink(replySink, m_PermissionLevel, m_Channel));
            // The original message is pushed as state, and AsyncProcessResponse receives it back
            // to build the method response.
            chanStack.Push(this, msg);
            m_NextSink.AsyncProcessRequest(chanStack, msg, headers, s);

            // No message control is returned, so the caller gets null.
            return null;
        }

        public IMessageSink NextSink
        {
            // The message-sink chain ends here. Later sinks are reached through NextChannelSink.
            get { return null; }
        }

        /// <param name="msg"></param>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            Stream responseStream = null;
            IMessage responseMessage = null;

            ITransportHeaders requestHeaders = new TransportHeaders();

            // Verify the Client to Server communication
            IMessage localMsg = PaPermissionLevel.VerifyRequestMessage(msg, m_PermissionLevel.UserTicket, true);

            if (localMsg == null)
                throw new InvalidOperationException(PaxConstants.Exception_InvalidPermissions2);

            Stream requestStream = SerialiseMessageToStream(localMsg, requestHeaders);

            ITransportHeaders responseHeaders;
            // The next sink receives the original call together with the stream that holds the
            // verified copy.
            m_NextSink.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
            // The reply is read before the response stream is disposed.
            responseMessage = DeserialiseStreamToMessage(msg, responseStream);

            if (responseStream != null)
                PaxMessage.DisposeSinkStream(responseStream);

            // The deserialized response is checked against the permission object, and the channel
            // is passed along for that check.
            m_PermissionLevel.CheckResponseMessage(responseMessage, m_Channel);
            return responseMessage;
        }
        #endregion

        #region IClientChannelSink Members

        /// <param name="sinkStack"></param>
        /// <param name="msg"></param>
        /// <param name="headers"></param>
        /// <param name="stream"></param>
        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg,
                                        ITransportHeaders headers, Stream stream)
        {
            // Requests are passed unchanged to the next channel sink.
            m_NextSink.AsyncProcessRequest(sinkStack, msg, headers, stream);
        }

        /// <param name="sinkStack"></param>
        /// <param name="state"></param>
        /// <param name="headers"></param>
        /// <param name="stream"></param>
        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, Object state,
                                         ITransportHeaders headers, Stream stream)
        {
            // Convert the response to an IMessage object.
            IMessage retMsg = DeserialiseStreamToMessage((IMessage)state, stream);

            // Hand the response down the sink chain.
            sinkStack.DispatchReplyMessage(retMsg);
        }

        /// <param name="msg"></param>
        /// <param name="headers"></param>
        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            // This sink obtains streams from the next sink itself, and calls made here throw.
            throw new Exception(PaxConstants.InternalError_NotImplemented_IClientChannelSink_GetRequestStream);
        }

        public IClientChannelSink NextChannelSink
        {
            get { return m_NextSink; }
        }

        /// <param name="msg"></param>
        /// <param name="requestHeaders"></param>
        /// <param name="requestStream"></param>
        /// <param name="responseHeaders"></param>
        /// <param name="responseStream"></param>
        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders,
                                   Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            throw new Exception(PaxConstants.InternalError_NotImplemented_IClientChannelSink_ProcessMessage);
        }

        public IDictionary Properties
        {
            get { throw new Exception(PaxConstants.InternalError_NotImplemented_IClientChannelSink_Properties); }
        }

        #endregion

        #region IDisposable Members


        ~PaxClientFormatterSink()
        {
            Dispose(false, false);
        }

        public void Dispose()
        {
            Dispose(true, false);
        }

        /// <param name="serverIsDown"></param>
        public void Dispose(bool serverIsDown)
        {
            Dispose(true, serverIsDown);
        }


        /// <param name="disposeWasCalled"></param>
        protected virtual void Dispose(bool disposeWasCalled, bool serverIsDown)
        {
            if (disposeWasCalled)
            {
                if (m_NextSink != null)
                {
                    System.Type nextSinkType = m_NextSink.GetType();

                    // Reflection finds a public Dispose(bool) on the next sink's type, so any sink
                    // that declares one receives serverIsDown. Sinks without one are skipped.
                    MethodInfo mi = nextSinkType.GetMethod("Dispose", new Type[] { typeof(bool) });

                    if (mi != null)
                    {
                        mi.Invoke(m_NextSink, new object[] { serverIsDown });
                    }
                }

                // The user identity, ticket, allowed methods and role are cleared, so any later
                // verification uses Guid.Empty as the ticket.
                if (m_PermissionLevel != null)
                {
                    m_PermissionLevel.HasAuthenticatedOk = false;
                    m_PermissionLevel.UserTicket = Guid.Empty;
                    m_PermissionLevel.UserDisplayName = "";
                    m_PermissionLevel.UserId = 0;
                    m_PermissionLevel.AllowableMethods = null;
                    m_PermissionLevel.RoleId = 0;
                }

                // References are dropped only when the server is down. Otherwise the sink keeps
                // them, holding the cleared permission values.
                if (serverIsDown)
                {
                    m_Channel = null;
                    m_PermissionLevel = null;
                    m_NextSink = null;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Sits at the bottom of the ClientChannelSinkStack built in AsyncProcessMessage. It receives
    /// the deserialized asynchronous reply, checks it, and forwards it to the caller's reply sink.
    /// </summary>
    internal class PaxClientFormatterReplySink : IMessageSink
    {
        private readonly IMessageSink m_NextSink;
        private readonly PaPermissionLevel m_Permissions;
        private readonly PaxClientChannel m_Channel;

        public PaxClientFormatterReplySink(IMessageSink nextSink, PaPermissionLevel perms,
                                           PaxClientChannel channel)
        {
            m_NextSink = nextSink;
            m_Channel = channel;
            m_Permissions = perms;
        }

        #region IMessageSink Members

        /// <param name="msg"></param>
        /// <param name="replySink"></param>
        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            throw new NotImplementedException(PaxConstants.Exception_ToDo);
        }

        public IMessageSink NextSink
        {
            get { return m_NextSink; }
        }

        /// <param name="msg"></param>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            // The response is checked before it is forwarded, with the same call used in the
            // synchronous path.
            m_Permissions.CheckResponseMessage(msg, m_Channel);
            return m_NextSink.SyncProcessMessage(msg);
        }
        #endregion
    }


    #region CLIENT SIDE CLASSES

    /// <summary>
    /// Creates the formatter sink at the head of the client chain, wrapped around whatever chain
    /// the Next provider builds.
    /// </summary>
    internal class PaxClientFormatterSinkProvider : IClientFormatterSinkProvider
    {
        #region Next Provider Member Variable
        private IClientChannelSinkProvider m_NextProv;
        #endregion

        #region IClientFormatterSinkProvider Members

        /// <param name="channel"></param>
        /// <param name="url"></param>
        /// <param name="remoteChannelData"></param>
        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            // The next sinks are built first, so the chain is assembled from the transport end.
            // m_NextProv must be set beforehand, which BuildClientSinkChain does.
            IClientChannelSink next = m_NextProv.CreateSink(channel, url, remoteChannelData);
            return new PaxClientFormatterSink(next, channel);
        }

        #endregion

        #region IClientChannelSinkProvider Members

        /// <summary>
        /// BuildClientSinkChain sets this to the encryption or transport provider.
        /// </summary>
        public IClientChannelSinkProvider Next
        {
            get { return m_NextProv; }
            set { m_NextProv = value; }
        }
        #endregion
    }

    #endregion
}
