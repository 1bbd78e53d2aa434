/*
 * Holds an issued token, whose expiry is given both as seconds remaining and as an absolute
 * date-time.
 */
using System;

namespace Zalleren.Net2.Net2Server.Events
{
    public class JsonWebToken
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public string token_type { get; set; } = ae.gc(22235);
        public string refresh_token { get; set; }

        /// <summary>
        /// Newtonsoft.Json reads and writes this value as ISO 8601 date text.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.IsoDateTimeConverter))]
        public DateTime expiry_datetime { get; set; }
    }
}
