namespace Zalleren.Net2.AuthEngine
{
    /// <summary>
    /// Not in the source; only the header the events notification services set is given here.
    /// Net2EventsNotificationService sends "Bearer token" in it, which the local events hub (053,
    /// EventHubAuthorizeAttribute) reads from the Authorization header.
    /// </summary>
    public static class AuthEngine
    {
        public const string AUTHORIZATION_ALEA_HEADER = "Authorization";
    }
}
