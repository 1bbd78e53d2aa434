/*
 * Wraps a library MessageSession in its adapter. Unlike the message extension, a null session
 * still yields an adapter that holds null.
 */
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    internal static class MessageSessionExtensions
    {
        public static IMessageSession AsAdapter(this MessageSession messageSession)
            => new MessageSessionAdapter(messageSession);
    }
}
