using System;

namespace Zalleren.Comms.ServiceBusMessageResponse
{
    /// <summary>
    /// A failure that retrying will not mend: the queue, its name or its limits are set up wrongly.
    /// </summary>
    public class ServiceBusConfigurationException : CommsException
    {
        public ServiceBusConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ServiceBusConfigurationException(string message)
            : base(message)
        {
        }
    }
}
