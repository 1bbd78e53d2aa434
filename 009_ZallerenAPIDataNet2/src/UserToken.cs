/*
 * One user token: an optional id, its type, its value and whether it is lost.
 */
using System;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class UserToken
    {
        public int? Id { get; set; }

        /// <summary>
        /// Serialized as the enum member's name rather than its number.
        /// </summary>
        [EnumDataType(typeof(UserTokenTypes))]
        [JsonConverter(typeof(StringEnumConverter))]
        [Required]
        public UserTokenTypes TokenType { get; set; }

        [Required]
        public string TokenValue { get; set; }

        [Required]
        public Boolean IsLost { get; set; }
    }
}
