namespace Zalleren.Net2.AirCommsServer.Properties
{
    /// <summary>
    /// The part's application settings (its Settings.settings is not in the source): the members
    /// callers read.
    /// </summary>
    internal sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        /// <summary>
        /// Least time between two signal-strength correlations of a lock (Nanos.9).
        /// </summary>
        public double NanoMinCorrelationTimeGapMs { get; set; } = 60000;
    }
}
