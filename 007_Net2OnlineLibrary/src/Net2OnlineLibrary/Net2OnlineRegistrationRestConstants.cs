namespace Net2OnlineLibrary
{
    /// <summary>
    /// Routes of the Net2 Online REST service, appended to its base URL, and the request limits.
    /// </summary>
    public static class Net2OnlineRegistrationRestConstants
    {
        /// <summary>
        /// Followed by the registration id, then optionally "/status".
        /// </summary>
        public const string REGISTRATION_API_ROUTE = "/api/registrations/";
        /// <summary>
        /// Followed by the site name and "/available".
        /// </summary>
        public const string REGISTRATION_CHECK_SITE_NAME_API_ROUTE = "/api/sites/";
        /// <summary>
        /// Followed by the registration id and "/settings".
        /// </summary>
        public const string SETTINGS_API_ROUTE = "/api/registrations/";
        public const int MAX_RETRYCOUNT = 3;
        /// <summary>
        /// Seconds.
        /// </summary>
        public const int REST_REQUEST_TIMEOUT = 30;
    }
}
