using System;

namespace Zalleren.Services.Notifications.Exceptions
{
    /// <summary>
    /// Signals that the outgoing message queue is full. Message appends the fixed queue-capacity
    /// text from Utils on every read rather than storing it, so a message passed to a constructor
    /// should hold only the specific detail.
    /// </summary>
    public class QueueCapacityReachedException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public QueueCapacityReachedException()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message"></param>
        public QueueCapacityReachedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and a nested (inner) exception set
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public QueueCapacityReachedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Custom message showing queue capacity explanation
        /// </summary>
        public override string Message
        { get { return base.Message + Utilities.Utils.QueueCapacityReached; } }
    }
}
