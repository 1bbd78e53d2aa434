namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// The data a query fetches. QueryScheduler builds TimesheetData, AccessData and SummaryData
    /// queries; DataDocument runs them as Timesheet, Access and Holiday (holiday totals and
    /// Bradford factors, the user summaries) and reports their progress by the same names.
    /// </summary>
    public enum QueryType
    {
        TimesheetData = 0,
        Timesheet = TimesheetData,

        AccessData = 1,
        Access = AccessData,

        SummaryData = 2,
        Summary = SummaryData,
        Holiday = SummaryData
    }
}
