/*
 * Gives a fluent way to wrap a Service Bus QueueClient in a new QueueClientAdapter exposed as
 * IQueueClient.
 */
namespace Zalleren.Comms.ServiceBusMessageResponse.Adapters
{
    public static class QueueClientExtensions
    {
        public static IQueueClient AsAdapter(this Microsoft.ServiceBus.Messaging.QueueClient queueClient)
        {
            return new QueueClientAdapter(queueClient);
        }
    }
}
