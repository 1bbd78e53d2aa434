namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Codes of the timezone rule tables that AccessLevelManager's timezone actions read and write.
    /// Their numbers are not in the source; each type has the one member used, with its default
    /// value.
    /// </summary>
    internal static class Constants
    {
        /// <summary>TimeZoneAction.TimeZoneActionTypeID / @ActionStatusID of the actions a rule load queues.</summary>
        internal enum ActionStatus : short
        {
            RuleLoadDefault
        }

        /// <summary>TimeZoneScheduleRule.TimeZonePlanType.</summary>
        internal enum TimeZonePlanType : byte
        {
            Scheduled
        }

        /// <summary>TimeZoneRule.TimeZoneRuleTypeID, read as int.</summary>
        internal static class TimeZoneRuleType
        {
            internal const int Planned = 0;
        }

        /// <summary>@ActionTypeId of a queued timezone action.</summary>
        internal enum TimeZoneAction : byte
        {
            UpdateTimeZone
        }
    }
}
