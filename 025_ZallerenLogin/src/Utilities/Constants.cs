namespace Zalleren.Login.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// Application names, upper case, as Common compares them.
        /// </summary>
        public static class Applications
        {
            public const string NET2 = "NET2";
            public const string ACS = "ACS";
            public const string NET_2_SELF_SERVICE_KIOSK = "NET_2_SELF_SERVICE_KIOSK";
        }
    }
}
