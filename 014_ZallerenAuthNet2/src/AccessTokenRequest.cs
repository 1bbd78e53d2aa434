namespace Zalleren.Auth.Net2
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Form fields of an OAuth-style token request; the property names match the wire field names.
    /// </summary>
    public class AccessTokenRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Selects the flow, for example a password grant or a refresh_token grant.
        /// </summary>
        public string grant_type { get; set; }

        /// <summary>For Refresh token calls</summary>
        public string refresh_token { get; set; }

        public string scope { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }

        /// <summary>
        /// If an operator is being authenticated using multi-factor authentication, the challenge token needs to be submitted with the operator's password to identify the
        /// authentication API calls
        /// </summary>
        [DataMember(IsRequired = false)]
        public string challenge_token { get; set; }
    }
}
