namespace Zalleren.Net2.DesktopReaderInterfaces
{
    /// <summary>
    /// A sub-server that the client service loads from its config and starts and stops with itself.
    /// </summary>
    public interface ILoadableServer
    {
        void OnStart(string[] args);

        void OnStop();
    }
}
