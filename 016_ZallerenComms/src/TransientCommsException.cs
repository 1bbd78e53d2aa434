using System;

namespace Zalleren.Comms
{
    /// <inheritdoc />
    /// <summary>
    /// A type of <see cref="T:Zalleren.Comms.CommsException" /> that indicates that the exception is transient and could succeed with a retry.
    /// </summary>
    public class TransientCommsException : CommsException
    {
        /// <inheritdoc />
        public TransientCommsException()
        {
        }

        /// <inheritdoc />
        public TransientCommsException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public TransientCommsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
