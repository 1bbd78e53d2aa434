// Stands in for the messaging exceptions of Microsoft.ServiceBus.dll (not served here): the types callers catch.
using System;

namespace Microsoft.ServiceBus.Messaging
{
    public sealed class MessagingExceptionDetail
    {
        public MessagingExceptionDetail(int errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public int ErrorCode { get; }
        public string Message { get; }
    }

    public class MessagingException : Exception
    {
        public MessagingException(string message) : this(message, false, null) { }
        public MessagingException(string message, Exception innerException) : this(message, false, innerException) { }

        public MessagingException(string message, bool isTransient, Exception innerException)
            : base(message, innerException)
        {
            IsTransient = isTransient;
            Detail = new MessagingExceptionDetail(0, message);
        }

        public bool IsTransient { get; protected set; }
        public MessagingExceptionDetail Detail { get; protected set; }
    }

    public class MessagingEntityNotFoundException : MessagingException
    {
        public MessagingEntityNotFoundException(string entityName) : base(entityName) { }
    }

    public class MessageSizeExceededException : MessagingException
    {
        public MessageSizeExceededException(string message) : base(message) { }
    }

    public class QuotaExceededException : MessagingException
    {
        public QuotaExceededException(string message) : base(message) { }
    }

    public class SessionLockLostException : MessagingException
    {
        public SessionLockLostException(string message) : base(message) { }
    }

    public class ServerBusyException : MessagingException
    {
        public ServerBusyException(string message) : base(message, true, null) { }
    }

    public class MessagingCommunicationException : MessagingException
    {
        public MessagingCommunicationException(string communicationPath) : base(communicationPath, true, null) { }

        public MessagingCommunicationException(string message, int errorCode, bool isTransient)
            : base(message, isTransient, null)
        {
            Detail = new MessagingExceptionDetail(errorCode, message);
        }
    }
}
