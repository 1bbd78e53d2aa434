using Newtonsoft.Json;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Defines a request made to authentiate a user (operator) with the Net2 gateway.
    /// </summary>
    public class AuthorizationRequest
    {
        /// <summary>
        /// Gets or sets the username (operator) to authenticate.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password hash.
        /// </summary>
        /// <remarks>
        /// The password hash is computed by (for Net2 operators) taking the
        /// db hash from the 'Operators' table in the Net2 database and
        /// concatenating that with the user's username and a summary
        /// provided by the client application.
        /// </remarks>
        public string PasswordHash { get; set; }

        /// <summary>
        /// Gets or sets whether a refreshToken will be returned for the authorized user with all future requests.
        /// </summary>
        public bool GenerateRefreshToken { get; set; }

        /// <summary>
        /// Gets or sets a refresh token which can be used to reauthorize the user.
        /// </summary>
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the client id (API key, app id) that requested the authorization.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets a prior valid challenge token returned by a prior AuthorizationRequest.
        /// </summary>
        public string ChallengeToken { get; set; }
    }
}
