using System.ServiceModel;

namespace Zalleren.Net2.DesktopReaderInterfaces
{
    /// <summary>
    /// Callback contract of <see cref="IDesktopReaderPublisher"/>.
    /// </summary>
    public interface IDesktopReaderSubscriber
    {
        [OperationContract(IsOneWay = true)]
        void NotifyDesktopReaderConnection(int serialNo);

        [OperationContract(IsOneWay = true)]
        void NotifyDesktopReaderDisconnection(int serialNo);

        [OperationContract(IsOneWay = true)]
        void NotifyTokenRead(int tokenNo, int wiegandNo, short tokenType);

        /// <summary>
        /// Two-way, so a subscriber that has gone away makes the call throw.
        /// </summary>
        [OperationContract]
        void NotifyClientPresenceCheck();
    }
}
