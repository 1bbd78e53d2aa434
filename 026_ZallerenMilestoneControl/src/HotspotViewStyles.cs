namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Where MatrixView places its enlarged tile or tiles; None is an even grid.
    /// </summary>
    internal enum HotspotViewStyles
    {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        DoubleTop,
        DoubleBottom,
        DoubleLeft,
        DoubleRight
    }
}
