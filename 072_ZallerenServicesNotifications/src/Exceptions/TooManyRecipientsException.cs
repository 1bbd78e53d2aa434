using System;

namespace Zalleren.Services.Notifications.Exceptions
{
    /// <summary>
    /// Signals that a message names too many recipients. Message adds the fixed too-many-recipients
    /// text from Utils after the base message, including the framework's default message when the
    /// parameterless constructor is used.
    /// </summary>
    public class TooManyRecipientsException : Exception
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public TooManyRecipientsException()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message"></param>
        public TooManyRecipientsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and a nested (inner) exception set
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public TooManyRecipientsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Custom message showing recipients reached explanation
        /// </summary>
        public override string Message
        { get { return base.Message + Utilities.Utils.TooManyRecipients; } }
    }
}
