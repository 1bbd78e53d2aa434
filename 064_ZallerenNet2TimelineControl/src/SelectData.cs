namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Identify which type of item being used as distinct identifer for search
    /// </summary>
    public class SelectData
    {
        public DisplayDataType DisplayDataType;

        /// <summary>
        /// Starts as an empty string, not null, until keys are assigned.
        /// </summary>
        public string SelectKeys = string.Empty;
    }
}
