namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// Usertoken Export, used instead of the TokenEntry class because it has
    /// the wrong naming convention.  This class uses the correct JSON naming convention.
    /// </summary>
    public class UserToken
    {
        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public int Type { get; set; }

        /// <summary>
        /// Gets or sets the lost.
        /// </summary>
        /// <value>
        /// The lost.
        /// </value>
        public int Lost { get; set; }
    }
}
