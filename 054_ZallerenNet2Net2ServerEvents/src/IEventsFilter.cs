namespace Zalleren.Net2.Net2Server.Events
{
    /// <summary>
    /// A filter that EventsProxyServer registers on start and unregisters on stop.
    /// </summary>
    public interface IEventsFilter
    {
        void Register();
        void UnRegister();
    }
}
