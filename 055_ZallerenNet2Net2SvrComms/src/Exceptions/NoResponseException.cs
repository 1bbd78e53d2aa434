/*
 * An exception type with the usual four constructors: no arguments, a message, a message with an
 * inner exception, and a protected one for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Zalleren.Net2.Net2SvrComms.Exceptions
{
    [Serializable]
    public class NoResponseException : Exception
    {
        public NoResponseException()
        {
        }

        public NoResponseException(string message) : base(message)
        {
        }

        public NoResponseException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the [Serializable] type be rebuilt from serialized data.
        /// </summary>
        protected NoResponseException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
