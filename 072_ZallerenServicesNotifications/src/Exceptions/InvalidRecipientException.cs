/*
 * Defines the exception for a rejected recipient. Its Message appends the stored recipient to the
 * base text, so only the single-argument constructor puts a recipient into it; the other
 * constructors leave that part empty.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class InvalidRecipientException : Exception
    {
        private readonly string _recipient;

        public InvalidRecipientException()
        {
        }

        public InvalidRecipientException(string recipient)
        {
            _recipient = recipient;
        }

        public InvalidRecipientException(string message, System.Exception innerException)
        {
        }
        
        public override string Message =>
            base.Message +
            $" This recipient is invalid: {_recipient}";
    }
}
