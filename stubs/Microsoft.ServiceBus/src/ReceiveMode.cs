// Stands in for Microsoft.ServiceBus.Messaging.ReceiveMode of Microsoft.ServiceBus.dll (not served here).
namespace Microsoft.ServiceBus.Messaging
{
    public enum ReceiveMode
    {
        PeekLock,
        ReceiveAndDelete
    }
}
