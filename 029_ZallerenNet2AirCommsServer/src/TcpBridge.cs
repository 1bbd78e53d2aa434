/*
 * Keeps at most one TCP connection to a fixed address and port. HandleConnectionAndReconnection
 * opens it under _lock and starts a background ReadLoop thread, which passes each chunk it reads
 * to OnDataReceived until the stream ends, fails or the object is disposed. ReadLoop then closes
 * the client under the same lock and, unless the object is disposed, raises
 * BridgeDisconnectedEvent. Because _client is null again, the next HandleConnectionAndReconnection
 * call reconnects. SendEncryptedCommand writes on the current stream without taking the lock, and
 * Dispose closes the connection so the reader stops without raising a disconnect event.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// TCP link to a wireless (air) bridge beneath an AirChannel. The bridge's wire protocol is not
    /// in the source: data requests go to the bridge as they are, bytes read are raised by
    /// OnDataReceived, and the shared key is held by the link. Connection is made by Init and
    /// HandleConnectionAndReconnection; the connected and disconnected events follow it.
    /// </summary>
    public class TcpBridge : IBridge, IDisposable
    {
        public delegate void BridgeDataReceivedHandler(byte[] data);

        /// <summary>
        /// TCP port of the bridge; the source does not name it, so it is the port AirChannel
        /// sends the bridge's IP settings to.
        /// </summary>
        public static int Port { get; set; } = 10001;

        public event BridgeDataReceivedHandler OnDataReceived;
        public event EventHandler BridgeDisconnectedEvent;
        public event EventHandler BridgeConnectedEvent;
        public event MacAddressChangedEventHander MacChangedEvent;

        private readonly IPAddress _address;
        private readonly object _lock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private byte[] _sharedKey;
        /// <summary>
        /// Volatile because ReadLoop reads it on its own thread without taking _lock, and Dispose
        /// sets it before locking.
        /// </summary>
        private volatile bool _disposed;
        /// <summary>
        /// Init moves it from INVALID to DETECTING_BRIDGE, a successful connect sets
        /// BRIDGE_CONNECTED, and each CloseClient sets BRIDGE_DISCONNECTED, including after a
        /// failed connect.
        /// </summary>
        private BRIDGE_CONNECTION_STATE _state = BRIDGE_CONNECTION_STATE.INVALID;

        public TcpBridge(IPAddress address)
        {
            _address = address;
        }

        public BRIDGE_CONNECTION_STATE BridgeConnection => _state;

        public void Init()
        {
            _state = BRIDGE_CONNECTION_STATE.DETECTING_BRIDGE;
        }

        public void HandleConnectionAndReconnection()
        {
            lock (_lock)
            {
                // A non-null _client means a connection is already open, so repeated calls while
                // connected do nothing.
                if (_disposed || _client != null)
                {
                    return;
                }

                try
                {
                    _client = new TcpClient();
                    _client.Connect(_address, Port);
                    _stream = _client.GetStream();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Cannot connect to air bridge {_address}:{Port}", ex);
                    // Setting _client back to null lets the next call try again.
                    CloseClient();
                    return;
                }

                _state = BRIDGE_CONNECTION_STATE.BRIDGE_CONNECTED;
                new Thread(ReadLoop) { IsBackground = true, Name = "TcpBridge " + _address }.Start();
            }

            // Raised after the lock is released, so handlers do not run while holding _lock.
            BridgeConnectedEvent?.Invoke(this, EventArgs.Empty);
        }

        public bool SendEncryptedCommand(IBridgeCommands command, byte[] message)
        {
            // Copied into a local because ReadLoop or Dispose can set _stream to null at any
            // moment, and the check and the write must use the same object.
            NetworkStream stream = _stream;
            if (stream == null)
            {
                return false;
            }

            // The key is stored only while a stream exists; with no connection, UpdateKey returns
            // false like any other command.
            if (command == IBridgeCommands.UpdateKey)
            {
                _sharedKey = message;
                return true;
            }

            try
            {
                stream.Write(message, 0, message.Length);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Cannot write to air bridge {_address}", ex);
                return false;
            }
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            try
            {
                int read;
                // Read returns 0 when the peer closes and throws once Dispose closes the stream,
                // and either case ends the loop.
                while (!_disposed && (read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Copied because the next Read reuses buffer; a 10-byte read yields a 10-byte
                    // array.
                    byte[] data = new byte[read];
                    Array.Copy(buffer, data, read);
                    OnDataReceived?.Invoke(data);
                }
            }
            catch (Exception ex)
            {
                _logger.Debug("Air bridge read ended", ex);
            }

            lock (_lock)
            {
                CloseClient();
            }

            // After Dispose the loop ends without an event, so owners are not told of a close they
            // asked for.
            if (!_disposed)
            {
                BridgeDisconnectedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        private void CloseClient()
        {
            _stream?.Dispose();
            _client?.Close();
            _stream = null;
            _client = null;
            _state = BRIDGE_CONNECTION_STATE.BRIDGE_DISCONNECTED;
        }

        public void Dispose()
        {
            _disposed = true;
            lock (_lock)
            {
                CloseClient();
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
