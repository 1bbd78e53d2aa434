using System;
using System.Runtime.Serialization;

namespace Zalleren.Net2.CommsServer.Exceptions
{
    /// <summary>
    /// A custom exception class
    /// </summary>
    [Serializable]
    public class CommsChannelUnavailableException : Exception
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public CommsChannelUnavailableException() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Message">A message</param>
        public CommsChannelUnavailableException(string Message) : base(Message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CommsChannelUnavailableException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor for this exception type - required by Exceptions.
        /// </summary>
        protected CommsChannelUnavailableException(SerializationInfo info, StreamingContext context) : base (info, context)
        {
        }
        #endregion
    }
}
