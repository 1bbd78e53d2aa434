using Zalleren.Net2.Comms.N2CE;

namespace Zalleren.Net2.CommsServerUtils
{
    public static class NetworkBridgeCommon
    {
        /// <summary>
        /// Port on which the NetworkBridge's Listener thread will listen for new connection requests. This listener is only used with the TCP/IP protocol, not the Comms Server Protocol - it is kept here as a convenience, to
        /// avoid having two separate definitions for the port. The choice of port number has no functional implications.
        /// </summary>
        public static int COMMAND_LISTEN_PORT = (int) Net2Ports.CommandListeningPort;
    }
}
