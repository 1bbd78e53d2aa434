namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// One output on an IO board and whether it is energised.
    /// </summary>
    public class IoBoardOutput
    {
        /// <summary>
        /// Unique identifier of the Io board Output
        /// </summary>
        public int OutputID { get; set; }
        /// <summary>
        /// Name of the Io board Output
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Local IO number
        /// </summary>
        public int LocalIndex { get; set; }
        /// <summary>
        /// Output status
        /// </summary>
        public bool IsEnergised { get; set; }
    }
}
