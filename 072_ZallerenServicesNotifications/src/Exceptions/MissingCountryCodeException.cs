/*
 * Defines the exception for a phone number without a leading country code. Whichever constructor
 * is used, Message adds the same fixed rule after the base text.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class MissingCountryCodeException : Exception
    {
        public MissingCountryCodeException()
        {
        }

        public MissingCountryCodeException(string message)
        {
        }

        public MissingCountryCodeException(string message, System.Exception innerException)
        {
        }
        
        public override string Message =>
            base.Message +
            $" The recipient phone number must have exactly one country code at the beginning";
    }
}
