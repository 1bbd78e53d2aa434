namespace Zalleren.Net2.LocalWebApi.Security
{
    /// <summary>
    /// Claim types checked when a token made by this server is read back.
    /// </summary>
    public static class OAuthValidationConstants
    {
        /// <summary>
        /// The claim naming where a token was made: 014's JwtTokenProvider writes the operator's
        /// Tenant (this machine's name for the server's own tokens) under this type.
        /// </summary>
        public const string TokenIssuer = "http://zalleren.info/ws/2019/05/identity/tenant";
    }
}
