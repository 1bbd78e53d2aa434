using System.Collections.Generic;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// The shared physical comms ports by port name (see PhysicalCommPorts).
    /// </summary>
    public interface IPhysicalCommPorts : IDictionary<string, IPhysicalCommPort>
    {
    }
}
