/*
 * Defines the exception for a template whose language setup is missing or unsupported. Message
 * always adds a fixed hint to check the template's supported languages and the configuration,
 * whichever constructor is used.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class MissingLanguageConfigurationException : Exception
    {
        public MissingLanguageConfigurationException()
        {
        }

        public MissingLanguageConfigurationException(string message)
        {
        }

        public MissingLanguageConfigurationException(string message, System.Exception innerException)
        {
        }

        public override string Message =>
                base.Message +
                $" Please have a look at the supported languages for your requested template and ensure your configuration is correct";
    }
}
