/*
 * Carries an issued access token and its optional refresh token, with the lifetime in seconds and
 * an ISO-formatted expiry time; the type defaults to bearer.
 */
namespace Zalleren.Auth.Net2
{
    using System;
    using Newtonsoft.Json;
    public class JsonWebToken
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime expiry_datetime { get; set; }
        
        public string token_type { get; set; } = "bearer";

    }
}
