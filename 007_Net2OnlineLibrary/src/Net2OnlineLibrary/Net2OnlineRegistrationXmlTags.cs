namespace Net2OnlineLibrary
{
    /// <summary>
    /// Paths of the nodes read from a MANAGENET2ONLINE command (whose function code the comms server
    /// reads from //Net2/CommsServer/FunctionCode), and the reply every command returns.
    /// </summary>
    public static class Net2OnlineRegistrationXmlTags
    {
        public const string XMLTAG_MESSAGETYPE = "//Net2/Net2Online/MessageType";
        public const string XMLTAG_NET2_ONLINE_REGISTRATION_ID = "//Net2/Net2Online/RegistrationId";
        public const string XMLTAG_NET2_ONLINE_SITE_NAME = "//Net2/Net2Online/SiteName";
        public const string XMLTAG_NET2_ONLINE_NET2_SERVER_URL = "//Net2/Net2Online/Net2ServerUrl";
        public const string XMLTAG_NET2_ONLINE_DESCRIPTION = "//Net2/Net2Online/Description";
        public const string XMLTAG_NET2_ONLINE_REGISTRATION_KEY = "//Net2/Net2Online/RegistrationKey";

        /// <summary>
        /// {0} is the reply text as is, unescaped.
        /// </summary>
        public const string XML_STATUS = "<Net2><Net2Online><Status>{0}</Status></Net2Online></Net2>";
    }
}
