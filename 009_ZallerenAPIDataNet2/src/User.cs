/*
 * A user record as a data item: names, activation and expiry dates, PIN and contact numbers, flags
 * for anti-passback, alarm and lockdown exemption, an image flag, custom field values and door
 * permissions.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class User : DataItem<int?>
    {  
        public override int? Id { get; set; }

        [MaxLength(50)]
        public string FirstName { get; set; }

        [MaxLength(50)]
        public string MiddleName { get; set; }

        [MaxLength(50)]
        public string LastName { get; set; }

        public DateTimeOffset? ExpiryDate { get; set; }

        public DateTimeOffset? ActivateDate { get; set; }

        /// <summary>
        /// MaxLength limits take effect only when DataAnnotations validation runs; for example, a
        /// PIN of 9 characters fails it.
        /// </summary>
        [MaxLength(8)]
        public string PIN { get; set; }

        [MaxLength(30)]
        public string Telephone { get; set; }

        [MaxLength(10)]
        public string Extension { get; set; }

        [MaxLength(30)]
        public string Fax { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false, unlike the plain bool HasImage.
        /// </summary>
        public bool? IsAntiPassbackUser { get; set; }

        [Required]
        public bool IsAlarmUser { get; set; }

        public bool? IsLockdownExempt { get; set; }

        public bool HasImage { get; set; }

        public CustomFieldValue[] CustomFields { get; set; }

        public DoorAccessPermissionSet DoorAccessPermissionSet { get; set; }

        // Read by the server's user delete (011), which refuses a user already marked Deleted.
        public UserStatus UserStatus { get; set; }
    }
}
