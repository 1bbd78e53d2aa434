/*
 * Defines the exception for a message that has no template name. Message adds a fixed sentence
 * after the base text, whichever constructor is used.
 */
namespace Zalleren.Services.Notifications.Exceptions
{
    using System;

    public class MissingTemplateException : Exception
    {
        public MissingTemplateException()
        {
        }

        public MissingTemplateException(string message)
        {
        }

        public MissingTemplateException(string message, System.Exception innerException)
        {
        }
        
        public override string Message =>
            base.Message +
            $" A message requires a template name.";
    }
}
