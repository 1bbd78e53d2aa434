/*
 * Defines a report by its report type, a date range and a list of criteria.
 */
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class ReportDefinition
    {
        public ReportType ReportType { get; set; }
        public ReportDateRange DateRange { get; set; }
        public IEnumerable<ReportCriteria> Criteria { get; set; }
    }
}
