/*
 * Notification giving a door id and whether that door is locked.
 */
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2.Notifications
{
    public class DoorEventNotificationEvent : NotificationEvent
    {
        [Required]
        public int DoorId { get; set; } 

        public bool Locked { get; set; }
    }
}
