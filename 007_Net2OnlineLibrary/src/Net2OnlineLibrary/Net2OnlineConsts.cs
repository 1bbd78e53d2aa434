namespace Net2OnlineLibrary
{
    /// <summary>
    /// Names of the settings the engine builds for the local events server.
    /// </summary>
    public static class Net2OnlineConsts
    {
        public const string NET2_ONLINE_SETTING_LOCAL_URL = "Net2EventsUrl";
        public const string NET2_ONLINE_SETTING_LOCAL_CLIENTID = "ClientId";
    }
}
