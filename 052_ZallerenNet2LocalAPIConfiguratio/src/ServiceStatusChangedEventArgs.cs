using System.ServiceProcess;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    /// <summary>
    /// Handles the Event that is generate when a status change occurs in the service state.
    /// </summary>
    public class ServiceStatusChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// returns the previous status of a service.
        /// </summary>
        public ServiceControllerStatus PreviousStatus { get; private set; }

        /// <summary>
        /// returns the current status of a service.
        /// </summary>
        public ServiceControllerStatus CurrentStatus { get; private set; }

        /// <summary>
        /// Handles the Event that is generated when a status change occurs in the service state.
        /// </summary>
        /// <param name="previousStatus">The Previous Status of a Service.</param>
        /// <param name="currentStatus">The Current Status of a Service.</param>
        public ServiceStatusChangedEventArgs(ServiceControllerStatus previousStatus, ServiceControllerStatus currentStatus)
        {
            // Both statuses are set once here; the setters are private, so a handler cannot change
            // them.
            this.PreviousStatus = previousStatus;
    
            this.CurrentStatus = currentStatus;
        }
    }
}
