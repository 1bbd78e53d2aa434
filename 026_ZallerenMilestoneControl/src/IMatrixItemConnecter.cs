namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// How MatrixView joins a tile to itself when it is added, and how a double-click toggles the
    /// tile's maximised state.
    /// </summary>
    internal interface IMatrixItemConnecter
    {
        MatrixView MatrixView { get; set; }
        bool IsMaximized { get; }
        void Maximize();
        void Restore();
    }
}
