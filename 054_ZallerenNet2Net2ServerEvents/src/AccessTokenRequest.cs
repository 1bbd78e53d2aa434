/*
 * Holds the fields of a token request; the property names are lower-case, matching standard
 * token-request parameter names.
 */
namespace Zalleren.Net2.Net2Server.Events
{
    public class AccessTokenRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        public string grant_type { get; set; }
        public string refresh_token { get; set; }
        public string scope { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
    }
}
