/*
 * Base for the door and event notification payloads, which inherit its required type field,
 * written to JSON as the enum member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Notifications
{
    public class NotificationEvent

    {
        [Required]
        [JsonConverter(typeof(StringEnumConverter))]
        public NotificationTypes NotificationType { get; set; }
    }
}
