/*
 * Defines the exception for a message that has no customer identifier. Message always adds a fixed
 * sentence about this requirement to the base text, whichever constructor is used.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class MissingCustomerIdentifierException : Exception
    {
        public MissingCustomerIdentifierException()
        {
        }

        public MissingCustomerIdentifierException(string message)
        {
        }

        public MissingCustomerIdentifierException(string message, System.Exception innerException)
        {
        }
        
        public override string Message =>
            base.Message +
            $" A message must have a customer identifier associated with it.";
    }
}
