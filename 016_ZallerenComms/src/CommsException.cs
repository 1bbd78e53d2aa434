using System;

namespace Zalleren.Comms
{
    /// <summary>
    /// An exception thrown as a result of a failure to successfully send a message between services.
    /// </summary>
    public class CommsException : Exception
    {
        /// <inheritdoc />
        public CommsException()
        {
        }

        /// <inheritdoc />
        public CommsException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public CommsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
