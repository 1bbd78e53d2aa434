namespace Zalleren.Net2.LocalWebApi.Security
{
    /// <summary>
    /// Error codes of the OAuth 2.0 token error response (RFC 6749 §5.2) the API answers with.
    /// </summary>
    public static class OAuthHttpResponse
    {
        public const string InvalidRequestHeader = "invalid_request";
        public const string InvalidGrant = "invalid_grant";
        public const string UnsupportedGrantType = "unsupported_grant_type";
    }
}
