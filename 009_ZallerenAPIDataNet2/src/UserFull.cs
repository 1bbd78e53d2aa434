/*
 * Has the same fields as User except UserStatus, plus the user's department and tokens, in one
 * data item.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    public class UserFull : DataItem<int?>
    {
        public override int? Id { get; set; }

        /// <summary>
        /// MaxLength caps are checked only by DataAnnotations validation; for example, a first name
        /// of 51 characters fails it.
        /// </summary>
        [MaxLength(50)]
        public string FirstName { get; set; }

        [MaxLength(50)]
        public string MiddleName { get; set; }

        [MaxLength(50)]
        public string LastName { get; set; }

        public DateTimeOffset? ExpiryDate { get; set; }

        public DateTimeOffset? ActivateDate { get; set; }

        [MaxLength(8)]
        public string PIN { get; set; }

        [MaxLength(30)]
        public string Telephone { get; set; }

        [MaxLength(10)]
        public string Extension { get; set; }

        [MaxLength(30)]
        public string Fax { get; set; }

        public bool? IsAntiPassbackUser { get; set; }

        [Required]
        public bool IsAlarmUser { get; set; }

        public bool? IsLockdownExempt { get; set; }

        public bool HasImage { get; set; }

        public CustomFieldValue[] CustomFields { get; set; }

        public DoorAccessPermissionSet DoorAccessPermissionSet { get; set; }

        public Department Department { get; set; }

        /// <summary>
        /// Each token carries its type, value and lost flag.
        /// </summary>
        public UserToken[] UserTokens { get; set; }
    }
}
