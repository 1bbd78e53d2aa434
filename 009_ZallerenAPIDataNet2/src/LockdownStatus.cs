namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Progress of a lockdown measured as doors expected, responded and reinstated.
    /// </summary>
    public class LockdownStatus
    {
        /// <summary>
        /// Unique identifier for an instance of lockdown
        /// </summary>
        public int? RuleID { get; set; }

        /// <summary>
        /// The type of lockdown in effect as returned by <seealso cref="LockdownRuleTypes"/>
        /// </summary>
        public int RuleType { get; set; }

        /// <summary>
        /// How many doors are in the lock down list
        /// </summary>
        public int DoorsExpected { get; set; }

        /// <summary>
        /// How many doors have responded to the command
        /// </summary>
        public int DoorsResponded { get; set; }

        /// <summary>
        /// How many doors have been reinstated
        /// </summary>
        public int DoorsReinstated { get; set; }
    }
}
