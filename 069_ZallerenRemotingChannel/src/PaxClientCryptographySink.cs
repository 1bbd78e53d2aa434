/*
 * Client-side remoting channel sink that encrypts each outgoing request stream and decrypts each
 * response stream, using static state shared through PaxEncryptionHelper. Before the first
 * message, and again after a server-down dispose, it negotiates a session. It sends the base64 RSA
 * public key to the session URI through the next sink, RSA-decrypts the reply, and parses its
 * key=value pairs into a PaxClientEncryptionInfo stored under the channel Guid. Each synchronous
 * or asynchronous request then gets a session id header and is encrypted before going down the
 * chain, and replies are decrypted on the way back. The provider creates this sink on top of the
 * next provider's sink and tracks the server endpoint.
 */
using System;
using log4net;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.IO;


namespace Zalleren.Remoting.Channel 
{
	internal class PaxClientEncryptionSink : IClientChannelSink, IDisposable
	{
        #region Private Members
        private IClientChannelSink m_NextSink;
		private byte[] m_RsaPublicKey;
		private PaxClientChannel m_Channel;
		/// <summary>
		/// Starts true, is cleared only at the end of a successful RequestNewSession, and is set
		/// again by Dispose(true, true). ProcessMessage and AsyncProcessRequest check it first, so
		/// negotiation happens lazily before the next message.
		/// </summary>
		private bool _shouldRequestNewSession;
		private static readonly ILog _logger =
			LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);
		#endregion
	
		#region Public Methods
		public PaxClientEncryptionSink (IClientChannelSink next, byte[] rsaPublicKey, IChannelSender channel)
		{
			_shouldRequestNewSession = true;
			this.m_NextSink = next;
			this.m_RsaPublicKey = rsaPublicKey;
			// The shared client flag is set only when the helper is not already flagged as started
			// by the server. EncryptStream chooses its session source from m_StartedByServer.
			if (!PaxEncryptionHelper.m_StartedByServer)
			{
				PaxEncryptionHelper.m_StartedByClient = true;
			}

			// The cast throws InvalidCastException if the sender is not a PaxClientChannel.
			this.m_Channel = (PaxClientChannel)channel;
		}

		private Stream EncryptStream (ITransportHeaders requestHeaders, Stream requestStream)
		{
			PaxChannelData channelData = (PaxChannelData)m_Channel.ChannelData;
			// In the server-started case the shared m_aes is switched to this channel's session
			// before encrypting. Otherwise the session id is read from the entry that
			// RequestNewSession stored under the channel Guid.
			if (PaxEncryptionHelper.m_StartedByServer)
			{
				PaxEncryptionHelper.m_aes = PaxEncryptionHelper.m_SessionList[channelData.EncryptionSession];
				requestHeaders[PaxConstant.SessionId] = channelData.EncryptionSession.ToString();
			}
			else
			{
				var sessionInfo = PaxEncryptionHelper.m_ClientSessionsInfo[channelData.Guid];
				requestHeaders[PaxConstant.SessionId] = sessionInfo.SessionId.ToString();
			}

			return PaxEncryptionHelper.EncryptStream(requestStream, true, channelData.Guid);
		}
		
		private Stream DecryptStream (Stream encryptedResponseStream)
		{
			// Decryption errors are logged and swallowed, and a null result becomes an empty
			// MemoryStream, so callers always receive a stream.
			Stream responseStream = null;
			try
			{
				PaxChannelData channelData = (PaxChannelData)m_Channel.ChannelData;
				responseStream = PaxEncryptionHelper.DecryptStream(encryptedResponseStream, true, channelData.Guid);
			}
			catch (Exception e)
			{
				Trace.TraceInformation(e.Message);
				_logger.Error(e);
			}

			return responseStream ?? new MemoryStream();
		}
		
		private void RequestNewSession()
		{
			ITransportHeaders reqHeaders = new TransportHeaders();
			reqHeaders[PaxConstant.RequestUri] = PaxConstant.SessionUri;

			string responseValue;
			ITransportHeaders respHeaders;
			Stream outStream;

			byte[] request_pubKey;
			byte[] responseBytes;
			byte[] encryptedResponse;

			// The key travels as the ASCII bytes of its base64 text.
			request_pubKey = Encoding.ASCII.GetBytes(Convert.ToBase64String(m_RsaPublicKey));
			Stream pubKeyStream = PaxMessage.CreateNewStream(request_pubKey.Length, true);
			pubKeyStream.Write(request_pubKey, 0, request_pubKey.Length);

			// A null message goes straight to the next sink with only the session URI header, so
			// this request is not encrypted.
			m_NextSink.ProcessMessage(null, reqHeaders, pubKeyStream, out respHeaders, out outStream);

			// Sizing the buffer by Length requires a stream that reports its length.
			responseBytes = new byte[outStream.Length];
			outStream.Read(responseBytes, 0, (int)outStream.Length);
			PaxMessage.DisposeSinkStream(outStream);

			// The reply is base64 text of an RSA-encrypted ASCII payload, decrypted with the
			// helper's shared RSA instance.
			encryptedResponse = Convert.FromBase64String(Encoding.ASCII.GetString(responseBytes));

			responseValue =
				Encoding.ASCII.GetString(PaxEncryptionHelper.m_rsa.Decrypt(encryptedResponse));

			// Pairs are separated by '|'. For example, "a=x|b=y" yields the matches (a, x) and (b,
			// y), and keys matching none of the three constants are ignored.
			Regex regExp = new Regex(@"(?<key>[^|=]*)=(?<value>[^|]*)", RegexOptions.Compiled);
			Match match = regExp.Match(responseValue);

			// If no session id pair arrives, both Guids stay Empty and the info is stored under
			// Guid.Empty.
			Guid sessionId = Guid.Empty;
			Guid guid = Guid.Empty;

			var encryptionInfo = new byte[]{};
			var hashSizeInfo = new byte[]{};

			while (match.Success)
			{
				var key = match.Groups["key"].Value;

				if (key == PaxConstant.SessionId)
				{
					// The Guid constructor throws FormatException on a malformed value. The id is
					// also copied into the channel data, which the server branch of EncryptStream
					// reads.
					sessionId = new Guid(match.Groups["value"].Value);
					var channelData = (PaxChannelData) m_Channel.ChannelData;
					channelData.EncryptionSession = sessionId;
					guid = channelData.Guid;
				}
				else if (key == PaxConstant.EncryptionInfo)
				{
					encryptionInfo = Convert.FromBase64String(match.Groups["value"].Value);
				}
				else if (key == PaxConstant.HashSizeInfo)
				{
					hashSizeInfo = Convert.FromBase64String(match.Groups["value"].Value);
				}

				match = match.NextMatch();
			}

			var info = new PaxClientEncryptionInfo(sessionId, hashSizeInfo, encryptionInfo);
			// Adds a new entry or replaces an existing one, so renegotiation overwrites the old
			// session info.
			if (!PaxEncryptionHelper.m_ClientSessionsInfo.ContainsKey(guid))
			{
				PaxEncryptionHelper.m_ClientSessionsInfo.Add(guid, info);	
			}
			else
			{
				PaxEncryptionHelper.m_ClientSessionsInfo[guid] = info;
			}

			
			// If any step above throws, the flag stays set and the next message retries
			// negotiation.
			_shouldRequestNewSession = false;
		}
		
		#endregion
				
		#region IClientChannelSink Members

		public IClientChannelSink NextChannelSink
		{
			get 
			{
				return this.m_NextSink;
			}
		}

		public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
		{
			if (_shouldRequestNewSession)
			{
				RequestNewSession();
			}
			
            // Encrypting comes before disposing the plain request stream, because the encrypted
            // stream is built from it.
            Stream cryptographicRequestStream = this.EncryptStream(requestHeaders, requestStream);
			
			if (requestStream != null)
			{
				PaxMessage.DisposeSinkStream(requestStream);
			}

			Stream cryptographicResponseStream;
			
			this.m_NextSink.ProcessMessage(msg, requestHeaders, cryptographicRequestStream, out responseHeaders, out cryptographicResponseStream);
			var decrRespStream = this.DecryptStream(cryptographicResponseStream);
			
			if (cryptographicResponseStream != null)
			{
				PaxMessage.DisposeSinkStream(cryptographicResponseStream);
			}

			responseStream = decrRespStream;
		}

		public void AsyncProcessRequest(IClientChannelSinkStack sinkStack,
										System.Runtime.Remoting.Messaging.IMessage msg,
										ITransportHeaders headers, Stream stream)
		{
			if (_shouldRequestNewSession)
			{
				RequestNewSession();
			}
			
			Stream cryptographicRequestStream = this.EncryptStream(headers, stream);
			
			if (stream != null)
			{
				PaxMessage.DisposeSinkStream(stream);
			}

			// Pushing this sink makes the sink stack route the reply to this sink's
			// AsyncProcessResponse.
			sinkStack.Push(this, msg);

			this.m_NextSink.AsyncProcessRequest(sinkStack, msg, headers, cryptographicRequestStream);
		}

		public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
		{
			// The raw reply is decrypted, then disposed, then the decrypted stream is passed up
			// the stack.
			Stream cryptographicResponseStream = this.DecryptStream(stream);
			
			if (stream != null)
			{
				PaxMessage.DisposeSinkStream(stream);
			}

			sinkStack.AsyncProcessResponse(headers, cryptographicResponseStream);
		}

		public Stream GetRequestStream(System.Runtime.Remoting.Messaging.IMessage msg, ITransportHeaders headers)
		{
			Stream requestStream;

			requestStream = this.m_NextSink.GetRequestStream(msg, headers);
			// Falls back to an empty MemoryStream when the next sink supplies none.
			return (requestStream != null) ? requestStream : new MemoryStream();
		}

		public IDictionary Properties
		{
			get 
			{
				return null;
			}
		}
		#endregion

		#region IDisposable Implementation
        /// <summary>
        /// The finalizer passes false, so no references are released or propagated from it.
        /// </summary>
        ~PaxClientEncryptionSink()
		{
			this.Dispose(false, false);
		}

		public void Dispose()
		{
			this.Dispose(true, false);
		}

		public void Dispose(bool serverIsDown)
		{
			this.Dispose(true, serverIsDown);
		}

		protected virtual void Dispose(bool disposeWasCalled, bool serverIsDown)
		{
			if (disposeWasCalled)
			{
				if (m_NextSink != null)
				{
					// Reflection finds a public Dispose(bool) on the next sink so that
					// serverIsDown is passed down the chain.
					MethodInfo mi = m_NextSink.GetType().GetMethod("Dispose", new Type[] { typeof(bool) });
					if (mi != null)
						mi.Invoke(m_NextSink, new object[] { serverIsDown });
				}

				// If the connection to the server is lost we must negotiate new session keys when connecting again.
				if (serverIsDown)
				{
					// References are kept so the sink can be reused once a fresh session is
					// negotiated.
					_shouldRequestNewSession = true;
					return;
				}

				m_NextSink = null;
				m_RsaPublicKey = null;
				m_Channel = null;
			}
		}
		#endregion
	}

	internal class PaxClientEncryptionSinkProvider : IClientChannelSinkProvider
	{
		private IClientChannelSinkProvider m_NextProv;

		public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
		{
			IClientChannelSink next = this.m_NextProv.CreateSink(channel, url, remoteChannelData);

			string channelPath;
			// Parse returns the endpoint part of the URL; the path comes out through channelPath.
			string serverEndPoint = PaxUtilites.Parse(url, out channelPath);

			// The first sink records the endpoint. A later sink for a different endpoint sets the
			// helper's shared m_ShouldRequestNewSession flag, which is separate from the per-sink
			// field.
			if (PaxEncryptionHelper.m_serverEndpoint == null)
			{
				PaxEncryptionHelper.m_serverEndpoint = serverEndPoint;
			}
			else if (!PaxEncryptionHelper.m_serverEndpoint.Equals(serverEndPoint))
			{
				PaxEncryptionHelper.m_serverEndpoint = serverEndPoint;
				PaxEncryptionHelper.m_ShouldRequestNewSession = true;
			}
			
			return new PaxClientEncryptionSink(next, PaxEncryptionHelper.m_rsa.PublicKey, channel);
		}			
		
		public IClientChannelSinkProvider Next
		{
			get 
			{
				return this.m_NextProv;
			}
			set 
			{
				this.m_NextProv = value;
			}
		}
	}
}
