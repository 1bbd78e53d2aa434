using System;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// Raised when a connection reaches a channel that is already connected; Guid names that channel.
    /// </summary>
    public class DuplicateConnectionException : Exception
    {
        public DuplicateConnectionException(Guid guid)
            : base("Duplicate connection: " + guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
