/*
 * A connection-failure exception whose Message returns its own stored text, or a fixed default
 * when it is built without any text.
 */
using System;

namespace Zalleren.Login.Exceptions
{
    public class Net2ServerConnectionException : Exception
    {
        private readonly string _message;

        public Net2ServerConnectionException()
        {
            _message = "Could not connect to remote server";
        }

        public Net2ServerConnectionException(string message)
        {
            _message = message;
        }

        /// <summary>
        /// The base constructor is given no text, so this override supplies it.
        /// </summary>
        public override string Message
        {
            get
            {
                return _message;
            }
        }
    }
}
