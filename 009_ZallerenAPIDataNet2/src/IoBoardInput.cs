namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// One input on an IO board and whether it is pressed.
    /// </summary>
    public class IoBoardInput
    {
        /// <summary>
        /// Unique identifier of the Io board input
        /// </summary>
        public int InputID { get; set; }
        /// <summary>
        /// Name of the Io board input
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Local IO number
        /// </summary>
        public int LocalIndex { get; set; }
        /// <summary>
        /// Input status
        /// </summary>
        public bool IsPressed { get; set; }
    }
}
