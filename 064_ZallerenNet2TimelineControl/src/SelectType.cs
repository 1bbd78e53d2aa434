namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// How a day cell is painted: a plain cell, a cell of the selected row (highlighted), or the
    /// active day whose chosen events and sessions are outlined (the active column of the
    /// timeline and the day detail panel).
    /// </summary>
    public enum SelectType
    {
        None = 0,

        Highlighted = 1,
        Row = Highlighted,

        Selected = 2,
        ActiveColumn = Selected,
        ProcessSelected = Selected
    }
}
