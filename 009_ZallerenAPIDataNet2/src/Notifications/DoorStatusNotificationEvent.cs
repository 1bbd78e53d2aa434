/*
 * Notification giving a door id and its status, on top of the base notification type.
 */
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Notifications
{
    public class DoorStatusNotificationEvent : NotificationEvent
    {
        [Required]
        public int DoorId { get; set; }

        public DoorStatus Status { get; set; }
    }
}
