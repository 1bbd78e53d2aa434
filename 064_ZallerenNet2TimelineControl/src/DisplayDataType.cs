namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Whether a day's selection holds access events or timesheet sessions.
    /// </summary>
    public enum DisplayDataType
    {
        Access,
        Timesheet
    }
}
