using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Zalleren.Net2.CommsServer.Exceptions
{
    /// <summary>
    /// A custom exception class
    /// </summary>
    [Serializable]
    public class AirChannelCountZeroException : Exception
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public AirChannelCountZeroException() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Message">A message</param>
        public AirChannelCountZeroException(string Message) : base(Message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AirChannelCountZeroException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor for this exception type - required by Exceptions.
        /// </summary>
        protected AirChannelCountZeroException(SerializationInfo info, StreamingContext context) : base (info, context)
        {
        }
        #endregion
    }
}
