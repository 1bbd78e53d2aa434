namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// What a goto search looks for. The menu commands ask for Holiday, Sickness and
    /// IncompleteEntry, which UserDay.SearchForType checks as the next such day.
    /// </summary>
    public enum SearchType
    {
        FirstEntry = 0,

        NextHoliday = 1,
        Holiday = NextHoliday,

        NextSickness = 2,
        Sickness = NextSickness,

        NextIncompleteEntry = 3,
        IncompleteEntry = NextIncompleteEntry
    }
}
