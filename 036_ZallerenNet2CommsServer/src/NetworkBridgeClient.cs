/*
 * Connects to the bridge over TCP, then a background thread raises each chunk of bytes it reads
 * while Write sends outgoing bytes straight to the stream. Open, Dispose and the end of the read
 * loop all close the connection under one lock. Closing clears the client and stream and marks the
 * state disconnected, so a later Open can connect again. The polling commands only set
 * PollRequired, and the key command sends nothing.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// TCP client of a network bridge that carries the ACU dataline (used by RemoteComms). The bridge's
    /// wire protocol is not in the source: bytes written go to the bridge as they are and bytes read
    /// are raised by OnDataReceived; the polling and key commands are held by the client.
    /// The address is "host" or "host:port"; without a port NetworkBridgeCommon.COMMAND_LISTEN_PORT is used.
    /// </summary>
    public class NetworkBridgeClient : INetworkBridgeClient
    {
        public delegate void BridgeDataReceivedHandler(byte[] data);
        public delegate void DeviceOnlineStatusChangedHandler(UInt32 serialNumber, bool online);

        public event BridgeDataReceivedHandler OnDataReceived;
        public event EventHandler BridgeDisconnectedEvent;
        public event EventHandler BridgeConnectedEvent;
        public event EventHandler HeartbeatEvent;
        public event EventHandler DatalineGoneSilentEvent;
        public event DeviceOnlineStatusChangedHandler DeviceOnlineStatusChangedEvent;
        public event BridgeDataReceivedHandler DeviceStatusChanged;

        private readonly string _host;
        private readonly int _port;
        private readonly object _lock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private Thread _readThread;
        private string _sharedKey;
        private volatile bool _disposed;
        private BRIDGE_CONNECTION_STATE _state = BRIDGE_CONNECTION_STATE.INVALID;

        public NetworkBridgeClient(string remoteAddress)
        {
            // "bridge1:5000" gives host bridge1 and port 5000; "bridge1" or "bridge1:abc" falls
            // back to the listen port, a null address gives an empty host, and parts after a
            // second colon are ignored.
            string[] parts = (remoteAddress ?? string.Empty).Split(':');
            _host = parts[0];
            _port = parts.Length > 1 && int.TryParse(parts[1], out int port) ? port : NetworkBridgeCommon.COMMAND_LISTEN_PORT;
        }

        public BRIDGE_CONNECTION_STATE BridgeConnection
        {
            get { return _state; }
        }

        public bool PollRequired { get; private set; }

        public void UpdateSharedKey(string sharedKey)
        {
            _sharedKey = sharedKey;
        }

        public void Open()
        {
            lock (_lock)
            {
                // A dropped connection has already nulled _client, so this check blocks only a
                // live connection or a disposed client.
                if (_disposed || _client != null)
                {
                    return;
                }

                _state = BRIDGE_CONNECTION_STATE.DETECTING_BRIDGE;
                try
                {
                    _client = new TcpClient();
                    _client.Connect(_host, _port);
                    _stream = _client.GetStream();
                }
                catch (Exception ex)
                {
                    _logger.Error($"Cannot connect to bridge {_host}:{_port}", ex);
                    // A failed connect is logged, not thrown: the state ends BRIDGE_DISCONNECTED
                    // and no connected event is raised.
                    CloseClient();
                    return;
                }

                _state = BRIDGE_CONNECTION_STATE.BRIDGE_CONNECTED;
                _readThread = new Thread(ReadLoop) { IsBackground = true, Name = "NetworkBridgeClient " + _host };
                _readThread.Start();
            }

            // Reached only after a successful connect, because both failure paths return earlier.
            BridgeConnectedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Write(byte[] message)
        {
            Write(message, NetworkBridgeSrvCommands.Send);
        }

        public void Write(byte[] message, NetworkBridgeSrvCommands command)
        {
            // EnablePolling, DisablePolling and UpdateKey change at most PollRequired and write
            // nothing; every other command, Send included, writes the bytes unchanged.
            switch (command)
            {
                case NetworkBridgeSrvCommands.EnablePolling:
                    PollRequired = true;
                    return;
                case NetworkBridgeSrvCommands.DisablePolling:
                    PollRequired = false;
                    return;
                case NetworkBridgeSrvCommands.UpdateKey:
                    return;
            }

            // Reads the field once, so a concurrent CloseClient nulling it cannot cause a null
            // reference here, though a stream closed meanwhile can still throw.
            NetworkStream stream = _stream;
            if (stream == null)
            {
                throw new InvalidOperationException("Bridge is not connected");
            }

            stream.Write(message, 0, message.Length);
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            try
            {
                int read;
                // Ends when Read returns 0 because the bridge closed, when Dispose is seen, or
                // through the catch when the stream fails or is disposed under a blocked Read.
                while (!_disposed && (read = _stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // The shared buffer is reused on the next read, so each handler gets its own
                    // array sized to the bytes read, for example 12 bytes from a 12-byte read.
                    byte[] data = new byte[read];
                    Array.Copy(buffer, data, read);
                    OnDataReceived?.Invoke(data);
                }
            }
            catch (Exception ex)
            {
                _logger.Debug("Bridge read ended", ex);
            }

            lock (_lock)
            {
                CloseClient();
            }

            // Only an unrequested drop raises the disconnected event; after Dispose it stays
            // silent.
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
            // Set before taking the lock, so the read thread, woken by the stream being closed,
            // sees the flag and raises no disconnected event.
            _disposed = true;
            lock (_lock)
            {
                CloseClient();
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
