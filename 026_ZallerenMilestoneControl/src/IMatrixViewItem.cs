using System.Drawing;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// A tile of a MatrixView: its place on screen and its hotspot and maximised state, which the
    /// owning view decides.
    /// </summary>
    internal interface IMatrixViewItem
    {
        bool IsHotspot { get; }
        bool IsMaximized { get; }
        void Maximize();
        void Restore();
        Size Size { get; }
        Point Location { get; }
        string Name { get; }
    }
}
