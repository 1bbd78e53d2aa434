namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// Individual Permissions Export, used instead of the DataBindingClasses Area 
    /// class as it doesn't follow the correct naming convention.
    /// </summary>
    public class IndividualPermission
    {
        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        public string Area { get; set; }

        /// <summary>
        /// Gets or sets the time zone.
        /// </summary>
        /// <value>
        /// The time zone.
        /// </value>
        public string TimeZone { get; set; }
    }
}
