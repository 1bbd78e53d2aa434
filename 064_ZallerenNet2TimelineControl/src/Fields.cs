namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Column names of the access-event and timesheet rows that UserDay reads. Start and End are
    /// the StartTime/EndTime columns TimesheetData shows; EventTime is the EVENT_DATE column
    /// DataDocument groups access rows by.
    /// </summary>
    public static class Fields
    {
        public const string EventId = "EventId";
        public const string EventTypeId = "EventType";
        public const string EventTime = "EVENT_DATE";

        public const string Start = "StartTime";
        public const string End = "EndTime";
        public const string CategoryId = "CategoryId";
        public const string Sickness = "Sickness";
        public const string Holiday = "Holiday";
    }
}
