using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Zalleren.LogCollector
{
    /// <summary>
    /// Provide functions to handle the windows Services
    /// </summary>
    public static class ServiceFunctions
    {
        /// <summary>
        /// The Net2 Service name
        /// </summary>
        public const string NET2SERVICE = "NETSVC";

        /// <summary>
        /// The SQL Server Service name
        /// </summary>
        public const string MSSQLSERVICE = "MSSQL$NET2";

        /// <summary>
        /// Stop the specified Service
        /// </summary>
        public static bool StopService(string serviceName)
        {
            return StopService(serviceName, new TimeSpan(0, 1, 0));
        }

        /// <summary>
        /// Stop the specified Service
        /// </summary>
        /// <param name="waitTime">Time to wait for the service to stop. If the service does not stop before this time, continue execution without waiting</param>
        public static bool StopService(string serviceName, TimeSpan waitTime)
        {
            // Pumps pending UI messages before a possibly long blocking wait.
            Application.DoEvents();
            bool success = false;

            try
            {
                ServiceController controller = new ServiceController();
                controller.MachineName = ".";
                controller.ServiceName = serviceName;

                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Stop();
                    // If the timeout expires WaitForStatus throws, the catch returns false, and
                    // the caller carries on with the service possibly still running.
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, waitTime);
                }

                //All done
                success = true;
            }
            catch
            {
                // Any failure, including an unknown service name or missing rights, is reported
                // only as false.
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Start the specified Service
        /// </summary>
        public static bool StartService(string serviceName)
        {
            return StartService(serviceName, new TimeSpan(0, 1, 0));
        }

        /// <summary>
        /// Start the specified Service
        /// </summary>
        /// <param name="waitTime">Time to wait for the service to start. If the service does not start before this time, continue execution without waiting</param>
        public static bool StartService(string serviceName, TimeSpan waitTime)
        {
            Application.DoEvents();
            bool success = false;

            try
            {
                ServiceController controller = new ServiceController();
                controller.MachineName = ".";
                controller.ServiceName = serviceName;

                if (controller.Status != ServiceControllerStatus.Running)
                {
                    controller.Start();
                    // Waits up to waitTime, one minute by default; a timeout also yields false.
                    controller.WaitForStatus(ServiceControllerStatus.Running, waitTime);
                }

                //All done
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Returns the status of a service
        /// </summary>
        public static ServiceControllerStatus GetServiceStatus(string serviceName)
        {
            // The default value is 0, not a defined ServiceControllerStatus member, so a missing
            // service never compares equal to Running.
            ServiceControllerStatus status = new ServiceControllerStatus();
            Application.DoEvents();

            ServiceController controller = new ServiceController();
            controller.MachineName = ".";
            controller.ServiceName = serviceName;

            try
            {
                status = controller.Status;
            }
            catch (InvalidOperationException) { }

            return status;
        }

        /// <summary>
        /// The caller owns the returned controller and must dispose it.
        /// </summary>
        public static ServiceController GetServerController(string serviceName)
        {
            Application.DoEvents();

            return new ServiceController
            {
                ServiceName = serviceName,
                MachineName = "."
            };
        }
    }
}
