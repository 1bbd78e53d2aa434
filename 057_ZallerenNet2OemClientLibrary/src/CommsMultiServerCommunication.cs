namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Only the token address is given here. It is the token route of the local Web API (053,
    /// api/v1/authorization/tokens) that the engine (070) hosts at http://localhost:8866; the local
    /// events notification service (054) exchanges its refresh token there.
    /// </summary>
    public static class CommsMultiServerCommunication
    {
        public const string TOKEN_URI = "http://localhost:8866/api/v1/authorization/tokens";
    }
}
