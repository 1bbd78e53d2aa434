/*
 * Serializable exception for a failed firmware update, carrying only the message and inner
 * exception that Exception itself holds.
 */
using System;
using System.Runtime.Serialization;

namespace Zalleren.Net2.CommsServer.Exceptions
{
    [Serializable]
    public class FirmwareUpdateException : Exception
    {
        public FirmwareUpdateException() : base()
        {
        }

        public FirmwareUpdateException(string Message) : base(Message)
        {
        }

        public FirmwareUpdateException(string message, Exception inner)
            :base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor; the base call restores the message and inner exception.
        /// </summary>
        protected FirmwareUpdateException(SerializationInfo info, StreamingContext context) :base(info, context)
        {
        }
    }
}
