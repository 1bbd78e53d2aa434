/*
 * Frames remoting messages on a socket connection as a 16-byte GUID, a length-prefixed block of
 * BinaryFormatter-serialized transport headers, then a length-prefixed body. Send writes a whole
 * frame under the connection's write lock. BeginReceive starts an asynchronous read of the GUID
 * bytes, and the caller's callback is expected to call EndReceive, which reads the rest under the
 * read lock and re-arms the next receive with the same callback. Bodies up to
 * BufferedStream.BufferSize bytes stay in memory, larger ones are spooled to files that
 * DisposeSinkStream closes and deletes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

using log4net;

using Zalleren.Net2.Utils;

namespace Zalleren.Remoting.Channel
{
	class PaxMessage
	{
		/// <summary>
		/// Chooses the spool location used by CreateNewStream(long) and DeriveStreamFromReader:
		/// system temp files when true, the server data folder when false.
		/// </summary>
		public static bool IsOnClient { get; set;}
		protected PaxMessage() {}

		public Guid Guid;

		public ITransportHeaders Headers;

		private byte[] messageBodyBytes;
	
		public System.IO.Stream MessageBody { get; set; }

		/// <summary>
		/// The write lock is held across the whole frame so that concurrent senders cannot
		/// interleave their bytes, and it is released in finally even when serialization or a write
		/// throws.
		/// </summary>
		public static void Send(PaxConnection connection, Guid guid, ITransportHeaders headers, Stream message)
		{
			BinaryWriter commsWriter;

			try
			{
				connection.LockWrite();

				commsWriter = connection.CommsWriter;
				commsWriter.Write(guid.ToByteArray());
				MemoryStream memoryStream = new MemoryStream();
				// Headers are serialized to memory first because their byte count must be written
				// before them; GetBuffer can be longer than Length, so only Length bytes are sent.
				formatter.Serialize(memoryStream, headers);
				commsWriter.Write((int)memoryStream.Length);
				commsWriter.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
				// The body length is sent as an int, so the receiver reads exactly this many bytes
				// after it.
				int messageLength = (int)message.Length;
				commsWriter.Write(messageLength);     //tell the other side how much data is coming..
				MemoryStream memStream = message as MemoryStream;

				// Other streams are copied from position 0 in chunks of at most BufferSize; if
				// BufferSize were 4096, a 10,000-byte file would go out as 4096, 4096 and 1808
				// bytes.
				if (memStream == null)
				{
					int ioSIze = messageLength > BufferedStream.BufferSize ? BufferedStream.BufferSize : messageLength;

					long totalByteCount = 0;
					byte[] toSendData = new byte[ioSIze];
					int readByteCount;
					message.Position = 0;

					while ((readByteCount = message.Read(toSendData, 0, toSendData.Length)) > 0)
					{
						commsWriter.Write(toSendData, 0, readByteCount);
						totalByteCount += readByteCount;
					}

					// A short copy is only logged, and the receiver still waits for the announced
					// length.
					if (totalByteCount != messageLength)
						_logger.ErrorFormat("Payload mismatch. Expected [{0}]: Sent [{1}] ", messageLength, totalByteCount);
				}
				else
				{
					// A MemoryStream is written from index 0 of its buffer whatever its current
					// Position.
					commsWriter.Write(memStream.GetBuffer(), 0, messageLength);
				}

				commsWriter.Flush();
			}
			finally
			{
				connection.ReleaseWrite();
			}
		}

		public static IAsyncResult BeginReceive(PaxConnection connection, AsyncCallback callback, object asyncState)
		{
			byte[] buffer = new byte[16];
			AsyncResult result = new AsyncResult(connection, buffer, callback, asyncState);
			// Complete is the socket's callback; it stores the inner result itself, so EndReceive
			// still finds it when the socket finishes before this assignment runs.
			result.InternalAsyncResult =connection.ConnectionSocket.BeginReceive(buffer, 0, 16, SocketFlags.None, result.Complete, null);
			return result;
		}

		public static PaxMessage EndReceive(out PaxConnection connection, IAsyncResult ar)
		{
			int size;
			BinaryReader commsReader;
			int headerByteCount;
			MemoryStream data;
			int messageBodyLength;

			AsyncResult result = (AsyncResult)ar;
			connection = result.Connection;
			PaxMessage message;

			try
			{
				connection.LockRead();
				// The socket can return fewer than 16 bytes; the rest are read synchronously, e.g.
				// 10 received means 6 more are read and copied in at offset 10.
				size = connection.ConnectionSocket.EndReceive(result.InternalAsyncResult);

				if (size != 16)
				{
					// Zero bytes from EndReceive means the peer closed the socket.
					if (size == 0)
						throw new MessageException("Socket was closed by other party", null, connection);

					byte[] remainingGuidBytes = connection.CommsReader.ReadBytes(16 - size);

					if (remainingGuidBytes.Length != 16 - size)
						throw new MessageException("Incorrect number of data header bytes received", null, connection);

					Array.Copy(remainingGuidBytes, 0, result.Buffer, size, remainingGuidBytes.Length);
				}

				message = new PaxMessage { Guid = new Guid(result.Buffer) };

				commsReader = connection.CommsReader;

				headerByteCount = commsReader.ReadInt32();

				// ReadBytes returns fewer bytes at end of stream, which the length check below
				// catches.
				data = new MemoryStream(commsReader.ReadBytes(headerByteCount));

				if (data.Length != headerByteCount)
				{
					throw new Exception("Incomplete header received.");
				}

				_logger.Debug( "Header received." );

				// Deserialization goes through HeaderBinder, so any type outside its list fails
				// here.
				message.Headers = (ITransportHeaders)formatter.Deserialize(data);
				messageBodyLength = commsReader.ReadInt32();
				message.MessageBody = DeriveStreamFromReader(commsReader, messageBodyLength);

				if (message.MessageBody.Length != messageBodyLength)
				{
					throw new Exception($"Incomplete body received.\r\nExpecting [{messageBodyLength}] bytes but only Received [{message.MessageBody.Length}]");
				} 

				// The next receive is started before returning, keeping one read outstanding per
				// connection.
				BeginReceive(connection, result.Callback, result.AsyncState);
			}
			catch (Exception x)
			{
				// Every failure, including a MessageException thrown above, is wrapped again with
				// the connection attached.
				throw new MessageException("Could not read message", x, connection);
			}
			finally
			{
				connection.ReleaseRead();
			}

			return message;
		}

		public static Stream CreateNewStream(long intendedSize)
		{
			return CreateNewStream(intendedSize, IsOnClient);
		}

		public static Stream CreateNewStream(long intendedSize, bool isOnClient)
		{
			Stream retFile;

			// A size exactly equal to BufferSize still gets a MemoryStream.
			if (intendedSize <= BufferedStream.BufferSize)
			{
				retFile = new MemoryStream();
			}
			else
			{
				retFile = GetTempFileStream(isOnClient);
			}

			return retFile;
		}

		/// <summary>
		/// GetTempFileName creates the file on disk; the server path is a random name in a
		/// LibForwarding folder under Net2Settings.DataPath, or under the system temp path when
		/// that setting is empty.
		/// </summary>
		public static Stream GetTempFileStream(bool isOnClient)
		{
			string tempFile;

			if (isOnClient)
			{
				try
				{
					tempFile = Path.GetTempFileName();
				}
				catch (Exception x)
				{
					_logger.Error(x);
					throw;
				}
			}
			else
			{
				// The server folder is computed once and cached in _serverDataPath; an empty value
				// means not yet computed.
				if (_serverDataPath.Length <= 0)
				{
					_serverDataPath = Net2Settings.DataPath;

					if (_serverDataPath.Length <= 0)
						_serverDataPath = Path.GetTempPath();

					_serverDataPath = Path.Combine(_serverDataPath, @"LibForwarding");

					if (!Directory.Exists(_serverDataPath))
					{
						// A failed folder creation is only logged, and the FileStream constructor
						// below then throws.
						if (!Directory.CreateDirectory(_serverDataPath).Exists)
						{
							_logger.ErrorFormat("Comms Message: unable to create required folder [{0}]", _serverDataPath);
						}
					}
				}

				tempFile = Path.Combine(_serverDataPath, Path.GetRandomFileName());
			}

			return new FileStream(
				tempFile,
				FileMode.Create,
				FileAccess.ReadWrite);

		}
		private static readonly ILog _logger;
		private static String _serverDataPath = "";
		private static readonly BinaryFormatter formatter;

		// The header bytes hold transport headers of text only; the binder admits TransportHeaders and the types of its own store.
		private sealed class HeaderBinder : SerializationBinder
		{
			private static readonly Type[] allowed = { typeof(TransportHeaders), typeof(ArrayList), typeof(DictionaryEntry), typeof(Hashtable),
				typeof(CaseInsensitiveComparer), typeof(CaseInsensitiveHashCodeProvider), typeof(CompareInfo) };

			/// <summary>
			/// The assembly-qualified name is resolved and must match one of the listed types
			/// exactly; an unresolved name is rejected too.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || Array.IndexOf(allowed, type) < 0)
					throw new SerializationException("Type not permitted in message headers: " + typeName);
				return type;
			}
		}

		/// <summary>
		/// File streams are spool files, so the name is read before Close and the file is then
		/// deleted.
		/// </summary>
		public static void DisposeSinkStream(Stream sinkStream)
		{
			if (sinkStream is FileStream)
			{
				FileStream strm = (FileStream) sinkStream;
				String tempFile = strm.Name;
				strm.Close();
				File.Delete(tempFile);
			}
			else
			{
				sinkStream.Close();
			}
		}

		/// <summary>
		/// Wraps the socket's asynchronous result, carrying the connection and the 16-byte GUID
		/// buffer on to EndReceive.
		/// </summary>
		private class AsyncResult : IAsyncResult
		{
			private byte[] buffer;
			private bool isCompleted;
			private object asyncState;
			private PaxConnection connection;
			private AsyncCallback callback;
			private IAsyncResult internalAsyncResult;
			private ManualResetEvent waitHandle;

			public AsyncResult(PaxConnection connection, byte[] buffer, AsyncCallback callback, object asyncState)
			{
				this.buffer = buffer;
				this.connection = connection;
				this.callback = callback;
				this.asyncState = asyncState;
			}

			/// <summary>
			/// Marks completion, signals any waiter and runs the caller's callback inside the lock;
			/// exceptions from the callback, including those from EndReceive, are logged and not
			/// rethrown.
			/// </summary>
			public void Complete(IAsyncResult ar)
			{
				try
				{
					lock (this)
					{
						isCompleted = true;
						internalAsyncResult = ar;
					
						if (waitHandle != null)
							waitHandle.Set();
						
						if (callback != null)
							callback(this);
					}
				}
				catch (Exception x)
				{
					_logger.Error("OnRecieveMessage Threw: ", x);
				}
			}

			public AsyncCallback Callback
			{
				get
				{
					return callback;
				}
			}

			public byte[] Buffer
			{
				get
				{
					return buffer;
				}
			}

			public PaxConnection Connection
			{
				get
				{
					return connection;
				}
			}

			public IAsyncResult InternalAsyncResult
			{
				get
				{
					return internalAsyncResult;
				}
				set
				{
					lock (this)
					{
						internalAsyncResult = value;
					}
				}
			}

			public object AsyncState
			{
				get
				{
					return asyncState;
				}
			}

			public bool CompletedSynchronously
			{
				get
				{
					return internalAsyncResult.CompletedSynchronously;
				}
			}
			
			/// <summary>
			/// Created lazily, and already signaled when the operation finished before the first
			/// request.
			/// </summary>
			public WaitHandle AsyncWaitHandle
			{
				get
				{
					lock (this)
					{
						if (waitHandle == null)
							waitHandle = new ManualResetEvent(isCompleted);
					
						return waitHandle;
					}
				}
			}

			public bool IsCompleted
			{
				get
				{
					return isCompleted;
				}
			}
	
		}

		/// <summary>
		/// Reads at most BufferSize bytes per call until the announced length is reached; a
		/// zero-byte read stops early, leaving a shorter stream that EndReceive reports as an
		/// incomplete body.
		/// </summary>
		static Stream DeriveStreamFromReader(BinaryReader inReader, long messageBodyLength)
		{
			int actualPayload;
			Stream decompDataStream = CreateNewStream(messageBodyLength, IsOnClient);
			int bytesMaxLength = BufferedStream.BufferSize;

			if (messageBodyLength <= bytesMaxLength)
				bytesMaxLength = (int)messageBodyLength;
			
			byte[] buffer = new byte[bytesMaxLength];

			for (long fullMaxLength = messageBodyLength; fullMaxLength > 0; fullMaxLength -= actualPayload)
			{
				int maxLegalSize;

				maxLegalSize = (int)((fullMaxLength > buffer.Length) ? buffer.Length : fullMaxLength);

				actualPayload = inReader.Read(buffer, 0, maxLegalSize);

				if (actualPayload <= 0)
					break;

				decompDataStream.Write(buffer, 0, actualPayload);
			}

			decompDataStream.Flush();

			// Spooled bodies are closed and reopened read-only; if no FileStream came back, the
			// written stream is kept.
			if (messageBodyLength > BufferedStream.BufferSize)
			{
				Stream preExisting = ConvertToReadOnly(decompDataStream as FileStream);
				if (preExisting == null)
					preExisting = decompDataStream;
				decompDataStream = preExisting;
			}

			// Rewound so that consumers read the body from its start.
			decompDataStream.Position = 0;
			return decompDataStream;
		}

		/// <summary>
		/// Returns null for a null input, so callers fall back to their original stream.
		/// </summary>
		public static FileStream ConvertToReadOnly(FileStream outFile)
		{
			if (outFile != null)
			{
				string filename = outFile.Name;
				outFile.Close();
				return new FileStream(filename, FileMode.Open, FileAccess.Read);
			}
			return null;
		}
		public override string ToString()
		{
			return this.Guid.ToString();
		}

		/// <summary>
		/// One logger and one formatter with the restricting binder serve every send and receive.
		/// </summary>
		static PaxMessage()
		{
        	_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
			formatter = new BinaryFormatter { Binder = new HeaderBinder() };
		}
	}
}
