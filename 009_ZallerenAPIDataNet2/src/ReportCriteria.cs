/*
 * One report criterion: its criteria type plus the untyped values it takes.
 */
namespace Zalleren.APIData.Net2
{
    public class ReportCriteria
    {
        public ReportCriteriaType Criteria { get; set; }
        public object[] Values { get; set; }
    }
}
