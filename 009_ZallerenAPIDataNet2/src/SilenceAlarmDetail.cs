namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Alarms to silence, given by serial number.
    /// </summary>
    public class SilenceAlarmDetail
    {
        /// <summary>
        /// The serial numbers of the alarms to be silenced.
        /// </summary>
        public int[] serialNumbers { get; set; }
    }
}
