using System;

namespace Zalleren.Net2.CommsServerUtils
{

    /// <summary>
    /// Thrown when an comand is encoded that will result in an encryption exception
    /// </summary>
    public class InvalidEncryptionException : System.Exception
    {
        /// <summary>
        /// Creates a new InvalidEncryptionException object
        /// </summary>
        public InvalidEncryptionException():base("Invalid encryption testing command ecountered")
        {
        }
    }


    /// <summary>
    /// Thrown when a command that must be encrypted is received in an unencrypted form
    /// </summary>
    public class CommandNotEncryptedException : System.Exception
    {
        /// <summary>
        /// Creates a new CommandNotEncryptedException object
        /// </summary>
        public CommandNotEncryptedException()
            : base("Expected encrypted command not found - possible intrusion attempt.")
        {
        }

    }

    /// <summary>
    /// Thrown when a message that must be encrypted fails
    /// </summary>
    public class MessageEncryptionFailedException : System.Exception
    {
        /// <summary>
        /// Creates a new MessageEncryptionFailedException object
        /// </summary>
        public MessageEncryptionFailedException()
            : base("Message encryption failed - cannot send message")
        {
        }
    }


    /// <summary>
    /// Thrown when a command that must be decrpted fails
    /// </summary>
    public class MessageDecryptionFailedException : System.Exception
    {
        /// <summary>
        /// Creates a new MessageDecryptionFailedException object
        /// </summary>
        public MessageDecryptionFailedException()
            : base("Message decryption failed - Command cannot be processed")
        {
        }
    }

    /// <summary>
    /// Thrown when encryption is asked for where it is not supported. It carries a fixed message
    /// and no inner exception.
    /// </summary>
    public class MessageEncryptionNotSupportedException : System.Exception
    {
        /// <summary>
        /// Every exception here has only a parameterless constructor, so callers cannot attach
        /// details or an inner exception.
        /// </summary>
        public MessageEncryptionNotSupportedException()
            : base("Encryption not supported")
        {
        }
    }
}
