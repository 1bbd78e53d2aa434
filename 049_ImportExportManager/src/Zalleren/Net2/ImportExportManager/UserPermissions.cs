namespace Zalleren.Net2.ImportExportManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Used for JSON Formating when exporting
    /// </summary>
    public class UserPermissions
    {
        /// <summary>
        /// Gets or sets the access levels.
        /// </summary>
        /// <value>
        /// The access levels.
        /// </value>
        public IEnumerable<AccessLevel> AccessLevels { get; set; }

        /// <summary>
        /// Gets or sets the individual permissions.
        /// </summary>
        /// <value>
        /// The individual permissions.
        /// </value>
        public IEnumerable<IndividualPermission> IndividualPermissions { get; set; }
    }
}
