/*
 * Carries the connection on which a message operation failed, alongside the usual IOException
 * message and inner exception, so a handler can tell which connection failed.
 */
using Zalleren.Remoting.RemotingLayerInterfaces;
using System;
using System.IO;

namespace Zalleren.Remoting.Channel
{
    internal class MessageException : IOException
    {
        private PaxConnection connection;

        public MessageException(string msg, Exception innerException, PaxConnection connection) :
            base(msg, innerException)
        {
            this.connection = connection;
        }

        public PaxConnection Connection
        {
            get
            {
                return connection;
            }
        }
    }
}
