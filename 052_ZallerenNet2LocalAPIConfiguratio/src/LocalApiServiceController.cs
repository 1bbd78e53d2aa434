using System;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Timers;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    /// <summary>
    /// A class for managing the Windows Service.
    /// </summary>
    class LocalApiServiceController : ILocalApiServiceController
    {
        #region *------------------ Events ------------------*

        /// <summary>
        /// Event that is fired each time the service status is polled
        /// </summary>
        public event EventHandler<ServiceStatusChangedEventArgs> ServiceStatusChanged;

        #endregion

        #region *------------------ Fields ------------------*

        // Constant that holds the name of the windows service.
        private const string _nginxServiceName = "Net2Nginx";

        // The interval at which we'll poll the service status.
        private int statusRefreshTimerInterval = 5000;

        // Timer that will be used to poll the windows service for the latest status and notify any listeners
        private Timer serviceStatusTimer;

        // Controller for the windows service
        private ServiceController serviceController;

        // The status of the windows service before we checked
        private ServiceControllerStatus previousStatus;
        #endregion

        #region *------------------ Constructors ------------------*

        /// <summary>
        /// Constructs a new LocalApiServiceController and immediately starts polling the service status so
        /// it can notify any listeners
        /// </summary>
        public LocalApiServiceController()
        {
            this.serviceController = new ServiceController(_nginxServiceName);
            // Seeds the previous status so the first poll, five seconds after construction, has
            // something to compare against.
            this.previousStatus = this.serviceController.Status;
            this.serviceStatusTimer = new Timer();
            this.serviceStatusTimer.Interval = this.statusRefreshTimerInterval;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so listeners that touch
            // Windows Forms controls must marshal back to the UI thread.
            this.serviceStatusTimer.Elapsed += new ElapsedEventHandler(this.PollServiceForStatus);
            this.serviceStatusTimer.Start();
        }
        #endregion

        #region *------------------ Timer Methods ------------------*

        /// <summary>
        /// Polls the windows service for its status, notifies listeners with the previous and
        /// current status, and remembers the current status
        /// </summary>
        private void PollServiceForStatus(object sender, ElapsedEventArgs e)
        {
            ServiceControllerStatus currentStatus;

            // Refresh is needed because ServiceController caches Status; without it every poll
            // would report the value read in the constructor.
            serviceController.Refresh();

            currentStatus = serviceController.Status;

            // Listeners are called on every poll, not only when the status changes, so handlers
            // must cope with previous and current being equal.
            OnServiceStatusChanged(new ServiceStatusChangedEventArgs(previousStatus, currentStatus));

            if (currentStatus != previousStatus)
            {
                previousStatus = currentStatus;
            }
        }

        /// <summary>
        /// Notifies all of our listeners of the service state
        /// </summary>
        protected virtual void OnServiceStatusChanged(ServiceStatusChangedEventArgs e)
        {
            if (ServiceStatusChanged != null)
            {
                ServiceStatusChanged(this, e);
            }
        }

        #endregion

        #region *------------------ Service Methods ------------------*

        /// <summary>
        /// Gets the current status of the windows service
        /// </summary>
        public ServiceControllerStatus GetAPIStatus()
        {
            // A fresh controller is built on each call, so the status read here is current rather
            // than cached.
            ServiceController serviceController = new ServiceController(_nginxServiceName);
            return serviceController.Status;
        }


        /// <summary>
        /// Gets the start mode of the windows service
        /// </summary>
        private ServiceStartMode GetServiceStatus()
        {
            ServiceController serviceController = new ServiceController(_nginxServiceName);
            return serviceController.StartType;

        }

        /// <summary>
        /// Checks if the service is disabled
        /// </summary>
        public bool IsServiceDisabled()
        {
            ServiceStartMode serviceStatus = GetServiceStatus();

            if (serviceStatus == ServiceStartMode.Disabled)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the windows service and waits until the service is started or an error occurs
        /// </summary>
        public async Task StartServiceAsync()
        {
            using (ServiceController serviceController = new ServiceController(_nginxServiceName))
            {
                // A service that is already running is left alone, so no Start call is made when
                // it is up; other states such as StartPending still go on to Start.
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    // The blocking start and wait run on a pool thread so the caller's thread
                    // stays free for up to twenty seconds.
                    await Task.Run(() =>
                    {
                        serviceController.Start();
                        // WaitForStatus throws System.ServiceProcess.TimeoutException if the
                        // service is not running after twenty seconds, and the await passes that
                        // exception to the caller.
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 20));
                    });
                }
            }
        }

        /// <summary>
        /// Stops the windows service and waits until the service is stopped or an error occurs
        /// </summary>
        public async Task StopServiceAsync()
        {
            using (ServiceController serviceController = new ServiceController(_nginxServiceName))
            {
                // Any state other than Stopped, including StopPending, still goes on to Stop.
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    await Task.Run(() =>
                    {
                        serviceController.Stop();
                        // As with starting, a stop that takes longer than twenty seconds surfaces
                        // as a TimeoutException from the awaited task.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 20));
                    });
                }
            }
        }
        #endregion

    }
}
