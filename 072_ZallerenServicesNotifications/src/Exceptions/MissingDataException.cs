/*
 * Defines the exception for an outbound message that lacks the data needed to send it. Message
 * adds a fixed explanation after the base text.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class MissingDataException : Exception
    {
        public MissingDataException()
        {
        }

        public MissingDataException(string message)
        {
        }

        public MissingDataException(string message, System.Exception innerException)
        {
        }
        
        public override string Message =>
            base.Message +
            $" The outbound message is missing the data required to send the notification";
    }
}
