using Zalleren.Net2.CommsServer;

namespace Zalleren.Net2.Interfaces
{
    /// <summary>
    /// The engine as the managers see it: EngineManager (Zalleren.Remoting.Engine) implements it and
    /// hands itself to DoorManager, which sends commands through its comms server.
    /// </summary>
    public interface IEngineManager
    {
        ICommsServer CommsSvr { get; }
    }
}
