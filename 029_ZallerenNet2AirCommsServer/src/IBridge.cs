/*
 * Defines a bridge connection: Init and HandleConnectionAndReconnection manage the link, and
 * BridgeConnection reports its state. SendEncryptedCommand sends an IBridgeCommands value with a
 * payload, and events report received data, connects, disconnects and MAC changes.
 */
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer
{
    public interface IBridge
    {
        BRIDGE_CONNECTION_STATE BridgeConnection { get; }

        bool SendEncryptedCommand(IBridgeCommands command, byte[] message);

        void Init();

        void HandleConnectionAndReconnection();

        event TcpBridge.BridgeDataReceivedHandler OnDataReceived;

        event System.EventHandler BridgeDisconnectedEvent;

        event System.EventHandler BridgeConnectedEvent;

        event MacAddressChangedEventHander MacChangedEvent;

        void Dispose();
    }
}
