using System;

namespace Zalleren.Comms
{
    /// <inheritdoc />
    /// <summary>
    /// A type of <see cref="T:Zalleren.Comms.CommsException" /> that indicates a failure to serialize/deserialize a message.
    /// </summary>
    public class SerializationException : CommsException
    {
        /// <inheritdoc />
        public SerializationException()
        {
        }

        /// <inheritdoc />
        public SerializationException(string message)
            : base(message)
        {
        }

        /// <inheritdoc />
        public SerializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
