/*
 * Describes one reported event: when it happened, its numeric type and subtype, the token and user
 * involved, and the device and area.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Notifications
{
    public class EventsReportNotificationEvent : NotificationEvent
    {
        [Required]
        public DateTime EventTime { get; set; }

        [Required]
        public int EventType { get; set; }

        [Required]
        public int EventSubType { get; set; }

        /// <summary>
        /// Written to JSON as the enum member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public TokenCategory TokenType { get; set; }

        public int TokenNumber { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public int DeviceId { get; set; }

        public string AreaName { get; set; }

        public string Details { get; set; }
    }
}
