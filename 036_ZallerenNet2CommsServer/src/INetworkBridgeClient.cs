using System;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Client connection to a network bridge that carries ACU traffic.
    /// </summary>
    public interface INetworkBridgeClient : IDisposable
    {
        /// <summary>
        /// Raised when data is received from the bridge
        /// </summary>
        event NetworkBridgeClient.BridgeDataReceivedHandler OnDataReceived;

        /// <summary>
        /// Raised when the bridge disconnects
        /// </summary>
        event EventHandler BridgeDisconnectedEvent;

        /// <summary>
        /// Raised when the bridge connects
        /// </summary>
        event EventHandler BridgeConnectedEvent;

        /// <summary>
        /// Raised on a bridge heartbeat
        /// </summary>
        event EventHandler HeartbeatEvent;

        /// <summary>
        /// Raised when the dataline has gone silent
        /// </summary>
        event EventHandler DatalineGoneSilentEvent;

        /// <summary>
        /// Raised when the online status of a device changes
        /// </summary>
        event NetworkBridgeClient.DeviceOnlineStatusChangedHandler DeviceOnlineStatusChangedEvent;

        /// <summary>
        /// Raised when the status of a device changes
        /// </summary>
        event NetworkBridgeClient.BridgeDataReceivedHandler DeviceStatusChanged;

        /// <summary>
        /// Gets the connection state of the bridge
        /// </summary>
        BRIDGE_CONNECTION_STATE BridgeConnection { get; }

        /// <summary>
        /// Gets whether polling is required
        /// </summary>
        bool PollRequired { get; }

        /// <summary>
        /// Updates the key shared with the bridge
        /// </summary>
        /// <param name="sharedKey"></param>
        void UpdateSharedKey(string sharedKey);

        /// <summary>
        /// Writes a message to the bridge
        /// </summary>
        /// <param name="message"></param>
        void Write(byte[] message);

        /// <summary>
        /// Writes a message to the bridge with a server command
        /// </summary>
        /// <param name="message"></param>
        /// <param name="command"></param>
        void Write(byte[] message, NetworkBridgeSrvCommands command);

        /// <summary>
        /// Opens the connection to the bridge
        /// </summary>
        void Open();
    }
}
