namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Tag text for the tagged messages that PseudoSerializableBase and Net2Notification write:
    /// a command is sent as &lt;Net2&gt;&lt;Command&gt;...&lt;/Command&gt;&lt;Data&gt;...&lt;/Data&gt;&lt;/Net2&gt;.
    /// ToXMLCommand closes its data section with COMMAND_CLOSE_TAG and the whole command with
    /// DATA_CLOSE_TAG.
    /// </summary>
    public static class Net2CommsHelper
    {
        public const string TAG_START = "<";
        public const string TAG_CLOSER_START = "</";
        public const string TAG_END = ">";

        public const string COMMAND_TAG = "<Net2>";
        public const string COMMAND_CLOSE_TAG = "</Data>";
        public const string DATA_CLOSE_TAG = "</Net2>";
    }
}
