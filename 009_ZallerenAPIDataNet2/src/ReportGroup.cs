using System.ComponentModel.DataAnnotations;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Named group that reports can be filed under.
    /// </summary>
    public class ReportGroup : DataItem<int?>
    {
        /// <summary>
        /// Unique Id of Report Group
        /// </summary>
        public override int? Id { get; set; }

        /// <summary>
        /// Name of Report Group
        /// </summary>
        [MaxLength(100)]
        public string Name { get; set; }
    }
}
