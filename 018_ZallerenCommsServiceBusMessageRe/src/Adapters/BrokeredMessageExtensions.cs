/*
 * Converts a library BrokeredMessage into its adapter and returns null for a null message, so a
 * missing message stays missing.
 */
using Microsoft.ServiceBus.Messaging;

namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    internal static class BrokeredMessageExtensions
    {
        public static IBrokeredMessage AsAdapter(this BrokeredMessage brokeredMessage)
            => brokeredMessage != null ? new BrokeredMessageAdapter(brokeredMessage) : null;
    }
}
