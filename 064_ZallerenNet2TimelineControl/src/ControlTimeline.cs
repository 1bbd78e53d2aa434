namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Row geometry of the timeline canvas, as DisplayControl draws it: each user row is two
    /// half rows (14 pixels) high and the rows start one half row (7 pixels) down.
    /// </summary>
    public static class ControlTimeline
    {
        public const int CELL_HEIGHT = 14;
        public const int DAY_HEADER_HEIGHT = 7;
    }
}
