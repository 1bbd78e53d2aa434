/*
 * A server-side remoting channel sink that turns an incoming binary request stream into a method
 * call, passes it to the next sink and writes the reply back as a binary stream. ProcessMessage
 * deserialises the request through a PaxSerialisor wrapper, pushes itself on the sink stack and
 * calls the next sink with a null stream. A Complete result is serialised into a stream from the
 * sink stack and popped, OneWay is only popped, and Async is stored so AsyncProcessResponse
 * serialises the reply later. Any exception becomes a serialised ReturnMessage reported as
 * Complete.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using log4net;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;
using System.Runtime.Remoting.Channels;
using IMessage = System.Runtime.Remoting.Messaging.IMessage;

namespace Zalleren.Remoting.Channel
{
	// ServerFormatter sink.
	internal class PaxServerFormatterSink : IServerChannelSink
	{
		#region fields

		/// <summary>
		/// Receives the already deserialised message, so it never sees the raw request stream.
		/// </summary>
		private readonly IServerChannelSink _nextSink;

		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Constructor

		public PaxServerFormatterSink(IServerChannelSink nextSink)
		{
			_nextSink = nextSink;
		}

		#endregion

		#region Formatter methods

		/// <summary>
		/// The payload must be a PaxSerialisor; any other type fails the cast and ends in the catch
		/// of ProcessMessage.
		/// </summary>
		private IMessage DeserialiseRequest(Stream requestStream)
		{
			// deserialise request

			var formatter = new BinaryFormatter {
				SurrogateSelector = null,
				Context = new StreamingContext(StreamingContextStates.Other)
			};
			_logger.Debug("Serialising request");

			object newRequestObj = formatter.Deserialize(requestStream);
			return ((PaxSerialisor)newRequestObj).ConvertMessagePropertiesToMethodCall();
		}

		private static void SerialiseResponse(IMessage responseMsg, Stream stream)
		{
			// Next step: serialise response message
			var formatter = new BinaryFormatter();

			var surrogate = new RemotingSurrogateSelector();
			formatter.SurrogateSelector = surrogate;
			// Wraps the reply in a PaxSerialisor, the counterpart of the wrapper unpacked in
			// DeserialiseRequest.
			var replyData = new PaxSerialisor(responseMsg);

			formatter.Serialize(stream, replyData);
			// Rewinds the stream so the sinks that send it read the reply from its start.
			stream.Position = 0;
		}

		#endregion
		
		#region IServerChannelSink Members

		public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
			ITransportHeaders headers, Stream stream)
		{
			// The stream passed in is discarded, and the reply goes into a fresh one from the sink
			// stack.
			PaxMessage.DisposeSinkStream(stream);
			Stream originalStream = sinkStack.GetResponseStream(msg, headers);

			// Next step: serialise response message
			SerialiseResponse(msg, originalStream);

			sinkStack.AsyncProcessResponse(msg, headers, originalStream);
		}

		public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg,
			ITransportHeaders headers)
		{
			// Returns a memory stream, which can be rewound after serialising.
			return PaxMessage.CreateNewStream((int)PaxStreamConstructor.MemoryStream);
		}

		public IServerChannelSink NextChannelSink => _nextSink;

		public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack,
			IMessage requestMsg,
			ITransportHeaders requestHeaders, Stream requestStream,
			out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
		{
			ServerProcessing processing;

			// Declared outside the try so the catch can attach the call; it stays null if
			// deserialisation failed.
			IMessage firstRequestMessage = null;
			try
			{
				// deserialising request stream
				firstRequestMessage = DeserialiseRequest(requestStream);

				if (requestStream != null) PaxMessage.DisposeSinkStream(requestStream);

				// push deserialised message/stream onto the sink stack
				sinkStack.Push(this, null);

				// Next step: further sink processing
				// Note that 'null' is being sent through as the stream - we already have deserialised the request
				processing = _nextSink.ProcessMessage(sinkStack, firstRequestMessage, requestHeaders, null,
					out responseMsg,
					out responseHeaders, out responseStream);

				switch (processing)
				{
					case ServerProcessing.Complete:
						// Headers are created when the next sink returned none, since the stack
						// call below needs them.
						if (responseHeaders == null) responseHeaders = new TransportHeaders();

						Stream originalStream = sinkStack.GetResponseStream(responseMsg, responseHeaders);

						// Next step: serialise response message
						SerialiseResponse(responseMsg, originalStream);

						responseStream = originalStream;
						// pop
						sinkStack.Pop(this);
						break;
					case ServerProcessing.OneWay:
						// pop
						sinkStack.Pop(this);
						break;
					case ServerProcessing.Async:
						// Storing keeps this sink on the stack, so AsyncProcessResponse runs when
						// the async reply arrives.
						sinkStack.Store(this, null);
						break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(e);

				responseMsg = new ReturnMessage(e, firstRequestMessage as IMethodCallMessage);

				var headers = new TransportHeaders();
				responseHeaders = headers;

				var stream = sinkStack.GetResponseStream(responseMsg, responseHeaders);

				SerialiseResponse(responseMsg, stream);

				responseStream = stream;

				processing = ServerProcessing.Complete;
			}

			return processing;
		}

		/// <summary>
		/// This sink exposes no properties.
		/// </summary>
		public IDictionary Properties => null;

		#endregion
	}
}
