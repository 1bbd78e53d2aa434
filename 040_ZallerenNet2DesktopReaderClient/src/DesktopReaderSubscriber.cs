/*
 * Wraps a duplex named-pipe WCF channel to a local reader publisher and exposes it to both .NET
 * and COM callers. The constructor opens the channel and registers this object as the callback
 * target. The expected call order is: SubscribeToReaderService to obtain a session id, then
 * AcceptTokenReadEvents or StopTokenReadEvents, then UnsubscribeFromReaderService, and finally
 * Dispose. Each of those calls sends the stored _subscriberSessionId. The publisher calls back
 * into the IDesktopReaderClient methods, and each of those fans the notification out to an
 * EventHandler field for .NET listeners and to a delegate event that COM clients receive through
 * IDesktopReaderEvents.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using log4net;
using Zalleren.Net2.DesktopReaderInterfaces;

namespace Zalleren.Net2.DesktopReaderClient
{
    /// <summary>
    /// The fixed Guid is the COM class id, and ClassInterfaceType.None exposes only the implemented
    /// interfaces. ComSourceInterfaces makes COM sinks bind to the events whose names match
    /// IDesktopReaderEvents, so renaming DeviceConnectedEvent or TokenReadEvent changes what COM
    /// clients see.
    /// </summary>
    [Guid("5BC08D98-8ED2-4D8E-A3CF-EBF4C8C8931A")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1010:OpeningSquareBracketsMustBeSpacedCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.OrderingRules", "SA1206:DeclarationKeywordsMustFollowOrder", Justification = "Reviewed. Suppression is OK here.")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("ZallerenNet2DesktopClient.DesktopReaderSubscriber")]
    [ComSourceInterfaces(typeof(IDesktopReaderEvents))]
    public class DesktopReaderSubscriber : IDesktopReaderClient, IDesktopReaderSubscriber, IDisposable
    {
        #region Fields

        /// <summary>
        /// One logger for the whole type, resolved from the declaring type at class load.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created and opened once in the constructor and never replaced; Dispose closes it.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        private readonly DesktopReaderPublisherClient _publisherClient;

        /// <summary>
        /// Stays Guid.Empty until a subscribe returns a non-empty id; the unsubscribe and polling
        /// calls send whatever value is stored here.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        private Guid _subscriberSessionId;

        #endregion Fields

        #region Constructors

        public DesktopReaderSubscriber()
        {
            // An unbounded receive timeout keeps the session open through long idle gaps between
            // callbacks, rather than letting the channel time out when no message arrives.
            var publisherBinding = new NetNamedPipeBinding
            {
                ReceiveTimeout = TimeSpan.MaxValue
            };

            // Wrapping this object in an InstanceContext makes it the callback target of the
            // duplex contract, so publisher callbacks arrive in the Notify methods below.
            _publisherClient = new DesktopReaderPublisherClient(new InstanceContext(this), publisherBinding, new EndpointAddress("net.pipe://localhost/DesktopReaderPublisher"));
            // The channel is opened here, so any failure to open surfaces as an exception from the
            // constructor.
            _publisherClient.Open();
        }

        #endregion Constructors

        #region Delegates and Events

        /// <summary>
        ///     Event/Callback to indicate that a device/reader has been connected/disconnected
        /// </summary>
        /// <param name="readerSerialNo">The device/reader serial number</param>
        /// <param name="deviceWasConnected">True if the device has been connected, false if it has been disconnected</param>
        // ReSharper disable once InconsistentNaming
        [ComVisible(false)]
        // ReSharper disable once InconsistentNaming
        public delegate void DeviceConnectedEventHandler(int readerSerialNo, bool deviceWasConnected);

        /// <summary>
        ///     The device connected event callback
        /// </summary>
        [CLSCompliant(false)]
        [ComVisible(false)]
        public EventHandler<DeviceConnectionEventArgs> _deviceConnectedEevt;

        /// <summary>
        ///     Event/Callback to indicate that a token has been read
        /// </summary>
        /// <param name="clockAndDataNo">The reader's clock and data number</param>
        /// <param name="wiegandNo">The reader's wiegand number</param>
        /// <param name="tokenType">The type of token that was read</param>
        // ReSharper disable once InconsistentNaming
        [ComVisible(false)]
        // ReSharper disable once InconsistentNaming
        public delegate void TokenReadEventHandler(int clockAndDataNo, int wiegandNo, short tokenType);

        /// <summary>
        ///     The token read event callback
        /// </summary>
        [CLSCompliant(false)]
        [ComVisible(false)]
        public EventHandler<TokenReadEventargs> _tokenReadEvent;

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        public event DeviceConnectedEventHandler DeviceConnectedEvent;

        [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Reviewed. Suppression is OK here.")]
        public event TokenReadEventHandler TokenReadEvent;

        #endregion Delegates and Events

        #region Methods

        public void SubscribeToReaderService()
        {
            _logger.Info("Requesting Subscribe to Zalleren Net2 Desktop Reader Publisher.");
            // The publisher reports its result only through the out parameter.
            _publisherClient.Subscribe(out Guid sessionId);

            // An empty id means the publisher did not grant a session; in that case the stored id
            // is left unchanged and only an error is logged, with no exception.
            if (sessionId != Guid.Empty)
            {
                _subscriberSessionId = sessionId;
                _logger.InfoFormat("Subscribed to the Zalleren Net2 Desktop Reader Publisher. SessionId = '{0}'.", _subscriberSessionId);
                return;
            }

            _logger.Error("Unable to Subscribe to Zalleren Net2 Desktop Reader Publisher.");
        }

        public void UnsubscribeFromReaderService()
        {
            // If no subscribe ever succeeded, this sends Guid.Empty.
            _publisherClient.Unsubscribe(_subscriberSessionId);
        }

        public void AcceptTokenReadEvents(bool shouldSoundBuzzer)
        {
            // The buzzer flag is passed through to the publisher unchanged. A refused request
            // (requestAccepted false) is only logged, so callers cannot detect it from the return
            // value.
            _publisherClient.PollReader(_subscriberSessionId, shouldSoundBuzzer, out bool requestAccepted);

            if (requestAccepted)
            {
                _logger.Info("Requested to accept tokens read. Zalleren Net2 Desktop Reader Publisher is polling the readers.");
                return;
            }

            _logger.Error("Unable to request to accept tokens read. Please try again.");
        }

        public void StopTokenReadEvents()
        {
            // As with PollReader, refusal is reported only through the out flag and the log.
            _publisherClient.StopPollingReader(_subscriberSessionId, out bool requestAccepted);

            if (requestAccepted)
            {
                _logger.Info("Requested to stop polling the readers. Zalleren Net2 Desktop Reader Publisher has stopped polling the readers.");
                return;
            }

            _logger.Error("Unable to request to stop polling the readers. Please try again.");
        }
        #region Implementation of IDesktopReaderClient

        /// <summary>
        ///     Notifies this subscriber that a card reader has been powered on
        /// </summary>
        /// <param name="serialNo">The card reader's serial number</param>
        [ComVisible(false)]
        public void NotifyDesktopReaderConnection(int serialNo)
        {
            _logger.InfoFormat("About to notify a Desktop Reader connection: {0}.", serialNo);

            // The two listener sets are checked separately, so either, both or neither may be
            // attached; the .NET handler always runs before the COM event. For example, a
            // connection of reader 1234 yields DeviceConnectionEventArgs(1234, true) followed by
            // DeviceConnectedEvent(1234, true).
            if (_deviceConnectedEevt != null)
            {
                _logger.Info("About to raise a 'DeviceConnected_ExternalComCompatible' event.");
                _deviceConnectedEevt(this, new DeviceConnectionEventArgs(serialNo, true));
            }

            // A COM sink is called synchronously on the callback thread, so a slow handler delays
            // this callback's return to the publisher.
            if (DeviceConnectedEvent != null)
            {
                _logger.Info("About to raise a 'DeviceConnected' event.");       
                DeviceConnectedEvent(serialNo, true);
            }
        }

        /// <summary>
        ///     Notifies this subscriber that a card reader has been disconnected
        /// </summary>
        /// <param name="serialNo">The card reader's serial number</param>
        [ComVisible(false)]
        public void NotifyDesktopReaderDisconnection(int serialNo)
        {
            _logger.InfoFormat("About to notify a Desktop Reader disconnection: {0}.", serialNo);

            // Same fan-out as a connection, but with false: disconnecting reader 1234 raises
            // DeviceConnectionEventArgs(1234, false) and then DeviceConnectedEvent(1234, false).
            if (_deviceConnectedEevt != null)
            {
                _logger.Info("About to raise a 'DeviceConnected_ExternalComCompatible' event.");
                _deviceConnectedEevt(this, new DeviceConnectionEventArgs(serialNo, false));
            }

            if (DeviceConnectedEvent != null)
            {
                _logger.Info("About to raise a 'DeviceConnected' event.");
                DeviceConnectedEvent(serialNo, false);
            }
        }

        /// <summary>
        ///     Notifies this subscriber that a token has been read
        /// </summary>
        /// <param name="tokenNo">The token number</param>
        /// <param name="wiegandNo">The wiegand number</param>
        /// <param name="tokenType">The type of token that was read</param>
        [ComVisible(false)]
        public void NotifyTokenRead(int tokenNo, int wiegandNo, short tokenType)
        {
            _logger.InfoFormat("About to notify a read token event: {0}, {1}, {2}.", tokenNo, wiegandNo, tokenType);

            // The token number is passed to the COM event as its clockAndDataNo argument, and all
            // three values are forwarded unchanged to both listener sets.
            if (_tokenReadEvent != null)
            {
                _logger.Info("About to raise a 'TokenRead_ExternalComCompatible' event.");
                _tokenReadEvent(this, new TokenReadEventargs(tokenNo, wiegandNo, tokenType));
            }

            if (TokenReadEvent != null)
            {
                _logger.Info("About to raise a 'TokenRead' event.");
                TokenReadEvent(tokenNo, wiegandNo, tokenType);
            }
        }

        /// <summary>
        ///     Called by the publisher to check that this subscriber is still present
        /// </summary>
        [ComVisible(false)]
        public void NotifyClientPresenceCheck()
        {
        }

        #endregion

        /// <summary>
        /// Dispose only closes the channel; it does not call Unsubscribe, so the session id is not
        /// released unless UnsubscribeFromReaderService ran first.
        /// </summary>
        [ComVisible(false)]
        public void Dispose()
        {
            _logger.Info("Disconnecting..");

            try
            {
                if (_publisherClient != null)
                {
                    // Close is attempted only on a channel that is neither Faulted nor already
                    // Closed, because Close on a faulted channel throws.
                    if (_publisherClient.State != CommunicationState.Faulted)
                    {
                        if (_publisherClient.State != CommunicationState.Closed)
                        {
                            _publisherClient.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from closing is logged and swallowed, so Dispose itself does not
                // throw.
                _logger.Error(ex);
            }
        }

        #endregion
    }
}
