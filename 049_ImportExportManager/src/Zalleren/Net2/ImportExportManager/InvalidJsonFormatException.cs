using System;

namespace Zalleren.Net2.ImportExportManager
{
    /// <summary>
    /// Defines the <see cref="InvalidJsonFormatException" />.
    /// </summary>
    public class InvalidJsonFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="InvalidJsonFormatException"/> class.
        /// </summary>
        public InvalidJsonFormatException():base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="InvalidJsonFormatException"/> class.
        /// </summary>
        /// <param name="message">The message<see cref="string"/>.</param>
        public InvalidJsonFormatException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="InvalidJsonFormatException"/> class.
        /// </summary>
        /// <param name="message">The message<see cref="string"/>.</param>
        /// <param name="inner">The inner<see cref="Exception"/>.</param>
        public InvalidJsonFormatException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
