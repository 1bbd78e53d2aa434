using System.Reflection;
using log4net;

namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// The local Air Bridge server the engine creates and starts before the Central Activation
    /// server. Its own work is not in the source; the engine uses only Start, Stop and
    /// AirBridgeSrvReady, which tells StartServers it may start the AirCommsServer.
    /// </summary>
    public class AirBridgeSrv
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool AirBridgeSrvReady { get; private set; }

        public void Start()
        {
            AirBridgeSrvReady = true;
            _logger.Info("Air Bridge Server ready");
        }

        public void Stop()
        {
            AirBridgeSrvReady = false;
        }
    }
}
