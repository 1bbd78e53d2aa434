using System;

namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Named date range of a report with its from and to dates and times.
    /// </summary>
    public class ReportDateRange
    {
        public DateRanges Name { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public DateTime? FromTime { get; set; }
        public DateTime? ToTime { get; set; }
    }
}
