/*
 * Holds the texts accepted in a MANAGENET2ONLINE command's message-type node. Each constant's
 * value equals its own name, so the compared text is exactly the identifier shown.
 */
namespace Net2OnlineLibrary
{
    /// <summary>
    /// Values of the message-type node of a MANAGENET2ONLINE command.
    /// </summary>
    public static class Net2OnlineMessageType
    {
        public const string REGISTER_NET2ONLINE = "REGISTER_NET2ONLINE";
        public const string UNREGISTER_NET2ONLINE = "UNREGISTER_NET2ONLINE";
        public const string GET_NET2ONLINE_REGISTRATION = "GET_NET2ONLINE_REGISTRATION";
        public const string GET_NET2ONLINE_STATUS = "GET_NET2ONLINE_STATUS";
        public const string GET_NET2ONLINE_ID = "GET_NET2ONLINE_ID";
        public const string IS_SITE_NAME_AVAILABLE = "IS_SITE_NAME_AVAILABLE";
    }
}
