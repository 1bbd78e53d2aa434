namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    /// <summary>
    /// Exception thrown when there are no recipients found on the outbound message
    /// </summary>
    public class MissingRecipientsException : Exception
    {
        /// <summary>
        /// Constructor arguments are not stored, so every instance reports the same text.
        /// </summary>
        public MissingRecipientsException()
        {
        }

        public MissingRecipientsException(string message)
        {
        }

        public MissingRecipientsException(string message, System.Exception innerException)
        {
        }
        
        /// <summary>
        /// The fixed sentence follows the base message whatever was passed in.
        /// </summary>
        public override string Message =>
            base.Message +
            $" There are no recipients found on this message.";
    }
}
