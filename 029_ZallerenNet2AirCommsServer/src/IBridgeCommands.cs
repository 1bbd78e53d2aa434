using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Kinds of request passed to SendEncryptedCommand.
    /// </summary>
    public enum IBridgeCommands
    {
        UpdateKey,
        Send
    };
}
