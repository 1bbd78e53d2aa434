using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using Zalleren.Cryptography;
using System.Runtime.Remoting.Messaging;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// The server' encryption channel sink.
    /// </summary>
    class PaxServerEncryptionSink : IServerChannelSink
    {
        readonly IServerChannelSink m_NextSink;
    
        /// <summary>
        /// Initializes a new instance of the <see cref="PaxServerEncryptionSink"/> class.
        /// </summary>
        /// <param name="nextSink">The next sink.</param>
        public PaxServerEncryptionSink(IServerChannelSink nextSink)
        {
            m_NextSink = nextSink;
            PaxEncryptionHelper.m_ShouldRequestNewSession = true;
            if (!PaxEncryptionHelper.m_StartedByClient)
            {
                PaxEncryptionHelper.m_StartedByServer = true;
            }
        }

        /// <summary>
        /// Creates the session info.
        /// </summary>
        /// <param name="keyPayload">The key payload.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        static string CreateSessionInfo(Stream keyPayload)
        {
            var message = new StringBuilder(148);
            var encryptedResponse = new byte[keyPayload.Length];

            keyPayload.Read(encryptedResponse, 0, (int)keyPayload.Length);
        
            PaxEncryptionHelper.m_rsa.PublicKey = Convert.FromBase64String(Encoding.ASCII.GetString(encryptedResponse));

            PaxEncryptionHelper.m_aes = new AES();
            PaxEncryptionHelper.m_SessionId = Guid.NewGuid();

            message.AppendFormat("{0}={1}|", PaxSecurityKeys.SessionInitializationVector, Convert.ToBase64String(PaxEncryptionHelper.m_aes.IV));
            message.AppendFormat("{0}={1}|", PaxSecurityKeys.SessionKeyName, Convert.ToBase64String(PaxEncryptionHelper.m_aes.Key));
            message.AppendFormat("{0}={1}|", PaxSecurityKeys.SessionId, PaxEncryptionHelper.m_SessionId);

            var sendHeaderBytes = Encoding.ASCII.GetBytes(message.ToString());
            var returnValue = Convert.ToBase64String(PaxEncryptionHelper.m_rsa.Encrypt(sendHeaderBytes));

            PaxEncryptionHelper.m_SessionList.Add(PaxEncryptionHelper.m_SessionId, PaxEncryptionHelper.m_aes);
            PaxEncryptionHelper.m_LastUsed.Add(PaxEncryptionHelper.m_SessionId, DateTime.Now);

            return returnValue;
        }

        /// <summary>
        /// Decrypts the request.
        /// </summary>
        /// <param name="requestHeaders">The request headers.</param>
        /// <param name="requestStream">The request stream.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static System.IO.Stream DecryptRequest(ITransportHeaders requestHeaders, System.IO.Stream requestStream)
        {
            var requestKey = new Guid((String)requestHeaders[PaxSecurityKeys.SessionId]);
        
            var returnValue = PaxEncryptionHelper.DecryptStream(requestStream, false, requestKey);

            PaxMessage.DisposeSinkStream(requestStream);

            PaxEncryptionHelper.m_LastUsed[requestKey] = DateTime.Now;

            return returnValue;
        }
        /// <summary>
        /// Encrypts the response.
        /// </summary>
        /// <param name="requestHeaders">The request headers.</param>
        /// <param name="responseStream">The response stream.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static System.IO.Stream EncryptResponse(ITransportHeaders requestHeaders, System.IO.Stream responseStream)
        {
            var responseKey = new Guid((String)requestHeaders[PaxSecurityKeys.SessionId]);
            
            var returnValue = PaxEncryptionHelper.EncryptStream(responseStream, false, responseKey);

            PaxMessage.DisposeSinkStream(responseStream);

            return returnValue;
        }
    
        /// <summary>
        /// Asynchronously processes the response.
        /// </summary>
        /// <param name="sinkStack">The sink stack.</param>
        /// <param name="state">The state.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="headers">The headers.</param>
        /// <param name="stream">The stream.</param>
        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            var encryptedStream = EncryptResponse(headers, stream);

            if (stream != null) PaxMessage.DisposeSinkStream(stream);
            sinkStack.AsyncProcessResponse(msg, headers, encryptedStream);
        }

        /// <summary>
        /// Gets the response stream.
        /// </summary>
        /// <param name="sinkStack">The sink stack.</param>
        /// <param name="state">The state.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="headers">The headers.</param>
        /// <returns></returns>
        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
        {
            var returnValue = m_NextSink.GetResponseStream(sinkStack, state, msg, headers);

            if (returnValue == null) returnValue = new MemoryStream();
            return returnValue;
        }

        /// <summary>
        /// Gets the next channel sink.
        /// </summary>
        /// <value>
        /// The next channel sink.
        /// </value>
        public IServerChannelSink NextChannelSink
        {
            get
            {
                return m_NextSink;
            }
        }

        /// <summary>
        /// Processes the message.
        /// </summary>
        /// <param name="sinkStack">The sink stack.</param>
        /// <param name="requestMsg">The request MSG.</param>
        /// <param name="requestHeaders">The request headers.</param>
        /// <param name="requestStream">The request stream.</param>
        /// <param name="responseMsg">The response MSG.</param>
        /// <param name="responseHeaders">The response headers.</param>
        /// <param name="responseStream">The response stream.</param>
        /// <returns></returns>
        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            if (requestHeaders[PaxSecurityKeys.SessionInitializationKey] != null)
            {
                //
                // The header is for session negotiation. Create an internal stream
                // and push it on the sink stack. This isn't strictly necessary, but 
                // anyway.
                //
                var sessionInfo = CreateSessionInfo(requestStream);
                if (requestStream != null) PaxMessage.DisposeSinkStream(requestStream);
                responseStream = new MemoryStream();
                var sendHeaderBytes = Encoding.ASCII.GetBytes(sessionInfo);
                responseStream.Write(sendHeaderBytes, 0, sendHeaderBytes.Length);
                responseHeaders = new TransportHeaders();
                responseMsg = null;
                sinkStack.Push(this, null);
                responseStream.Position = 0;
                return ServerProcessing.Complete;
            }
            var dataStream = DecryptRequest(requestHeaders, requestStream);
            if (requestStream != null) PaxMessage.DisposeSinkStream(requestStream);
            sinkStack.Push(this, null);

            var returnValue = m_NextSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, dataStream, out responseMsg, out responseHeaders,out responseStream);

            switch (returnValue)
            {
                case ServerProcessing.Complete:
                    var encryptedStream = EncryptResponse(requestHeaders, responseStream);
                    if (responseStream != null) PaxMessage.DisposeSinkStream(responseStream);
                    responseStream = encryptedStream;
                    sinkStack.Pop(this);
                    break;
                case ServerProcessing.Async:
                    //put it on a local pile
                    //AsyncProcessResponse encrypts the response of the async calls
                    sinkStack.Store(this, null);
                    break;
                case ServerProcessing.OneWay:
                    sinkStack.Pop(this);
                    break;
            }

            return returnValue;
        }


        /// <summary>
        /// Gets the channel sink properties.
        /// </summary>
        /// <value>
        /// The channel sink properties.
        /// </value>
        public IDictionary Properties
        {
            get { return null; }
        }
    }
}
