namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Which times a timesheet entry has: none (a whole-day entry), only a start, only an end
    /// (incomplete), or both.
    /// </summary>
    public enum PeriodDataLevel
    {
        None,
        Start,
        Incomplete,
        Complete
    }
}
