/*
 * Describes a roll call report event that may carry one of two payloads: who marked a user safe,
 * or where a user mustered.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Notifications
{
    public class MarkedSafeRecordEventData
    {
        [Required]
        public int UserId { get; set; }

        [Required]
        public RollCallReportSafeUser MarkedSafeBy { get; set; }
    }

    public class MusteredEventData
    {
        [Required]
        public int UserId { get; set; }

        [Required]
        public string MusteredAt { get; set; }
    }

    /// <summary>
    /// Does not extend NotificationEvent, so it has no NotificationType field of its own.
    /// </summary>
    public class RollCallNotificationEvent
    {
        [Required]
        public int RollCallReportId { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public RollCallEventType RollCallEventType { get; set; }

        public MarkedSafeRecordEventData MarkedSafeRecordEventData { get; set; }

        public MusteredEventData MusteredEventData { get; set; }
    }
}
