namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// The queue of XML commands waiting for the air server.
    /// </summary>
    internal static class UpdateXmlQueue
    {
        internal static class Constants
        {
            public const string DELETE_MAC_ADDRESS_CHANGED_COMMANDS = "DELETE FROM UpdateXmlQueue WHERE Command = 'MACADDRESSCHANGED'";
        }
    }
}
