namespace Zalleren.Net2.ImportExportManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Used for JSON Formatting when exporting.
    /// </summary>
    public class UserTokens
    {
        /// <summary>
        /// Gets or sets the cards.
        /// </summary>
        /// <value>
        /// The cards.
        /// </value>
        public IEnumerable<UserToken> Cards { get; set; }
    }
}
