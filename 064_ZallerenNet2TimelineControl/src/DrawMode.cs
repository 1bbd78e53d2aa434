namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// How much a day is drawn with. ViewController.DetermineDrawMode names the zoom bands
    /// (Normal, DayMonthTime, TimeOnly, DayAndMonth); the painters name the detail they draw
    /// (Light, Medium, Detail, Full) and the time row names its calibration (Hours, HalfHours,
    /// Minutes); User and Day are the modes in which access events are shown. Each band is one
    /// level, from the narrowest day to the widest.
    /// </summary>
    public enum DrawMode
    {
        Light = 0,
        Normal = Light,

        Medium = 1,
        DayMonthTime = Medium,
        Hours = Medium,

        Detail = 2,
        TimeOnly = Detail,
        HalfHours = Detail,
        User = Detail,

        Full = 3,
        DayAndMonth = Full,
        Minutes = Full,
        Day = Full
    }
}
