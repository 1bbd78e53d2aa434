namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Outcome carried by FWUpdateEventArgs.
    /// </summary>
    public enum FWUpdateStatus
    {
        Success,
        FAILURE
    }
}
