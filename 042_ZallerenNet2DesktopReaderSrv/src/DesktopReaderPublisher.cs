/*
 * Exposes a duplex WCF service where a client subscribes with its callback channel, receives an
 * ID, and then uses that ID to start or stop reader polling. Subscriber and poller bookkeeping
 * lives in DesktopReaderSupport.
 */
using log4net;
using Zalleren.Net2.DesktopReaderInterfaces;
using System;
using System.Reflection;
using System.ServiceModel;

namespace Zalleren.Net2.DesktopReaderSrv
{
    /// <summary>
    /// A single shared instance serves every client, and calls may run in parallel.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DesktopReaderPublisher : IDesktopReaderPublisher
    {
        private static readonly ILog _logger = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        void IDesktopReaderPublisher.Subscribe(out Guid clientId)
        {
            // The callback channel comes from the current duplex call's context.
            Guid subscriberId = DesktopReaderSupport.AddConsumer(
                OperationContext.Current.GetCallbackChannel<IDesktopReaderSubscriber>());
            _logger.InfoFormat($"Subscriber ID : {subscriberId}");
            clientId = subscriberId;
        }

        void IDesktopReaderPublisher.Unsubscribe(Guid clientId)
        {
            DesktopReaderSupport.RemoveConsumer(clientId);
            _logger.InfoFormat("Subscriber ID : {0} has unsubscribed.", clientId);
        }

        public void PollReader(Guid clientId, bool soundBuzzer, out bool requestAccepted)
        {
            // This static setting is shared, so the latest caller's choice replaces any earlier
            // client's.
            DesktopReaderSettings.ShouldSoundBuzzer = soundBuzzer;
            requestAccepted = DesktopReaderSupport.AddReaderPoller(clientId);
        }

        public void StopPollingReader(Guid clientId, out bool requestAccepted)
        {
            requestAccepted = DesktopReaderSupport.RemoveReaderPoller(clientId);
        }
    }
}
