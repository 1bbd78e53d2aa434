namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// Used instead of the DataBindingClasses version as it doesn't follow 
    /// the correct naming convention
    /// </summary>
    public class AccessLevel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the ordinal.
        /// </summary>
        /// <value>
        /// The ordinal.
        /// </value>
        public int Ordinal { get; set; }
    }
}
