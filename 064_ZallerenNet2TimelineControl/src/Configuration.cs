namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// DateOffset is the day index of StartDate on the timeline: day indexes and centre days are
    /// counted from the first day of the loaded range.
    /// </summary>
    public static class Configuration
    {
        public const int DateOffset = 0;
    }
}
