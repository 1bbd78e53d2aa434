using System.Reflection;
using log4net;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Listener for fingerprint readers. The fingerprint reader SDK and devices are not in the source:
    /// a plain stand-in that the comms server starts and stops with its other jobs.
    /// </summary>
    internal static class FingerprintWorker
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static bool Listening { get; private set; }

        public static void StartListener()
        {
            Listening = true;
            _logger.Info("Fingerprint listener started");
        }

        public static void StopListener()
        {
            Listening = false;
            _logger.Info("Fingerprint listener stopped");
        }
    }
}
