/*
 * Holds SQL that reads roll call report items: either all items of @ReportID, or the one matching
 * both @ReportID and @ReportItemID.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public static class RollCallReportItems
    {
        public static readonly string GetRollCallReportItems = "SELECT * FROM RollCallReportItems WHERE ReportID = @ReportID";

        public static readonly string GetRollCallReportItem = "SELECT * FROM RollCallReportItems WHERE ReportID = @ReportID AND ReportItemID = @ReportItemID";
    }
}
