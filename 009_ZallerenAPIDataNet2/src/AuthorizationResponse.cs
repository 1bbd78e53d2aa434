using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Represents the response from the authorization endpoint, containing any tokens.
    /// </summary>
    public class AuthorizationResponse
    {
        /// <summary>
        /// Gets or sets the refreshToken which can be used to reauthorize the requesting user.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the claims for the authorized user.
        /// </summary>
        public UserClaims Claims { get; set; }
    }
}
