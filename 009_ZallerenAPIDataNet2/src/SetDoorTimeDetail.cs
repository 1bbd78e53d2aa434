namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Door open time to set; the override flag allows going past the safe limit.
    /// </summary>
    public class SetDoorTimeDetail
    {
        /// <summary>
        /// Door Id
        /// </summary>
        public int doorId { get; set; }

        /// <summary>
        /// Door Open Time
        /// </summary>
        public int doorOpenTime { get; set; }

        /// <summary>
        /// Safe Limit Override
        /// </summary>
        public bool safeLimitOverride { get; set; }
    }
}
