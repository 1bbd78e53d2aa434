using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Kinds of request passed to SendEncryptedCommand.
    /// </summary>
    public enum IBridgeCommands
    {
        UpdateKey,
        Send,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        SET_EAB_PASSPHRASE = UpdateKey,
        DataRequest = Send
    };
}
