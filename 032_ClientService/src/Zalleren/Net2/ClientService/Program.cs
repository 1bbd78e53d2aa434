/*
 * Process entry point that registers a single Net2ClientSvc with the Windows service control
 * manager, whose OnStart then loads and starts the configured sub-services.
 */
using System.Reflection;
using System.ServiceProcess;
using log4net;

namespace Zalleren.Net2.ClientService
{
    static class Program
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Main Entry Point
        /// </summary>
        static void Main()
        {
            _logger.Info("Net2 Client Service is being created");
            _logger.Info("Net2 Client Service is being run");

            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                new Net2ClientSvc()
            };
            // Blocks this thread and returns only after the service has stopped.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
