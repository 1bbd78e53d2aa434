namespace Zalleren.Net2.Comms
{
    /// <summary>
    /// The values ITcp.State reports.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connected
    }
}
