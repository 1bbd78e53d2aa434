using System;
using System.ServiceModel;

namespace Zalleren.Net2.DesktopReaderInterfaces
{
    /// <summary>
    /// The desktop reader service; subscribers get reader and token events back through
    /// <see cref="IDesktopReaderSubscriber"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IDesktopReaderSubscriber), SessionMode = SessionMode.Required)]
    public interface IDesktopReaderPublisher
    {
        [OperationContract]
        void Subscribe(out Guid clientId);

        [OperationContract]
        void Unsubscribe(Guid clientId);

        [OperationContract]
        void PollReader(Guid clientId, bool soundBuzzer, out bool requestAccepted);

        [OperationContract]
        void StopPollingReader(Guid clientId, out bool requestAccepted);
    }
}
