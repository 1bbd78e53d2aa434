namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Relay setting for one IO board relay; the duration only matters for pulsed states.
    /// </summary>
    public class IoBoardRelaySetting
    {
        /// <summary>
        /// Relay number for configuration
        /// </summary>
        public int RelayIndex { get; set; }
        /// <summary>
        /// Relay configuration setting
        /// </summary>
        public IoBoardSettingStates RelaySetting { get; set; }
        /// <summary>
        /// Time in seconds for relay to remain actived when a pulsed <see cref="IoBoardSettingStates"/> is specified
        /// </summary>
        public int RelayOpenDuration { get; set; }
    }
}
