/*
 * Holds one user's checkpoint-control settings as a property bag with no behaviour: identity and
 * access fields, the values that schedule a validation reset, and the stored validation outcome.
 */
using System;

namespace Zalleren.Net2.CommsServer
{
    public class CheckpointControlUserConfiguration
    {
        /// <summary>
        /// These four identity and access properties are internal, so only code in the same
        /// assembly can read or set them.
        /// </summary>
        internal UInt32 UserID { get; set; }
        internal bool Enabled { get; set; }
        internal int AccessLevelID { get; set; }
        internal bool DenyAccess { get; set; }
        public bool AutomaticValidation { get; set; }
        public Int16 ValidationResetType { get; set; }
        public DateTime AtTimeValue { get; set; }
        public int AfterTimescaleValue { get; set; }
        public Int16 AfterTimescaleType { get; set; }
        public Int16 DayOfWeekValue { get; set; }
        public bool Validated { get; set; }
        public DateTime? ValidatedAt { get; set; }
        public int ValidatedAccessLevelID { get; set; }
        public string ValidatedUserRights { get; set; }
    }
}
