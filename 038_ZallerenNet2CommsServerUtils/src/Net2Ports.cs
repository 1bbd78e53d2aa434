namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// TCP ports of the comms server. The port number is not in the source; NetworkBridgeCommon
    /// notes that the choice has no functional implications.
    /// </summary>
    public enum Net2Ports
    {
        CommandListeningPort = 8026
    }
}
