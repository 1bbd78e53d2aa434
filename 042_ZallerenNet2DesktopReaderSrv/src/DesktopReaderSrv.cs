using System;
using System.ServiceModel;
using System.Collections.Generic;

using Zalleren.Net2.Utils.UsbReaderSupport;   // For Net2TokenReadEventArgs deregistration.
using log4net;

// Reader DLLs
using Zalleren.Net2.DesktopReaderInterfaces;

namespace Zalleren.Net2.DesktopReaderSrv
{
	// Deals with StartService, StopService... 
	// No special constructor required.
	public class DesktopReaderServer : ILoadableServer
	{
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region ILoadableServer implementation...
        // If a Windows service, this is called when the service starts. If a COM+ object applies, this is
        // called when the server is loaded by activation. Only called once.
        public void OnStart(string[] args)
		{
			// Exceptions are logged and swallowed so a failed pipe setup does not stop the hosting
			// service from starting.
			try
			{
				_logger.InfoFormat("OnStart");
				DesktopReaderSupport.CreateWCFService();
			}
			catch (Exception ex)
			{
                _logger.Error(ex);
			}
		}

        // If a Windows service, this is called when the service stops. If a COM+ object applies, this is
        // called when the server is shutdown. Only called once.
        public void OnStop()
		{
			// Exceptions are logged and swallowed so shutdown continues even if the host fails to
			// close.
			try
			{
				_logger.InfoFormat("OnStop");
				_logger.InfoFormat("Closing the desktop reader service.");
				DesktopReaderSupport.CloseWCFService();
			}
			catch (Exception ex)
			{
                _logger.Error(ex);
			}
		}
        #endregion
	}

    /// <summary>
    /// Global settings (modified remotely).
    /// </summary>
    internal static class DesktopReaderSettings
    {
        // 4.3.0.29.
        /// <summary>
        /// Sound the buzzer after an unknown token is read? (See WPNET-1087.)
        /// </summary>
        public static bool ShouldSoundBuzzer { get; set; }
    }

	///<summary>
	/// Handles the support for the DesktopReader service. This is not a singleton.
	///</summary>
	public static class DesktopReaderSupport
	{
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object DtrControlLock = new Object();   // To hold to during (un)registering for tokens.
        private static ServiceHost _desktopReaderHost = null;
        private static DtrServerStateMachine _pollingReader = null;

        /// <summary>
        /// Notify all subscribers about connection to a desktop reader.
        /// </summary>
        /// <param name="connected"></param>
        /// <param name="dtrSerialNumber"></param>
        public static void ReplyConnectionToSubscribers(bool connected, Int32 dtrSerialNumber)
        {
            try
            {
                _logger.Info("ReplyConnectionToSubscribers...");
                // Reply to the subscribers (calling back)...
                foreach (var sub in DRClientManager.ObtainSubscriberList())
				{
					// Failures are collected per subscriber instead of thrown, so every connected
					// client is still told even when one callback fails.
					if (!NotifyConnectionToSubscriber(connected, dtrSerialNumber, sub))
					{
						DRClientManager.HandleFaultingClient(sub.Key);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

        /// <summary>
        /// Notify the given subscriber (of type KeyValue<Guid, IDesktopReaderSubscriber>) about connection.
        /// </summary>
        /// <param name="connected"></param>
        /// <param name="dtrSerialNumber"></param>
        /// <param name="pair"></param>
        private static bool NotifyConnectionToSubscriber(bool connected, Int32 dtrSerialNumber,
															KeyValuePair<Guid, IDesktopReaderSubscriber> pair)
		{
			try
			{
				if (connected)
				{
					_logger.InfoFormat("Client {0}, #{1} is being notified of connection.", pair.Key, dtrSerialNumber);
					pair.Value.NotifyDesktopReaderConnection(dtrSerialNumber);
				}
				else
				{
					pair.Value.NotifyDesktopReaderDisconnection(dtrSerialNumber);
					_logger.InfoFormat("Client {0}, #{1} has disconnected.", pair.Key, dtrSerialNumber);
				}
				return true;
			}

            catch (CommunicationObjectAbortedException ce)
            {
                _logger.Warn(ce.Message);
                _logger.Warn("A client probably die unexpectedly, or the client has not been unregistered.");
			}
			catch (Exception ex)
			{
                _logger.Error(ex);
				_logger.Warn("The client probably die unexpectedly, or the client has not been unregistered.");
			}
			// Reached only when the callback threw; the caller treats false as a faulting client.
			return false;
		}

		// ws.host.DesktopReader
		public static void CreateWCFService()
		{
            try
            {
                string serviceEndPoint = "net.pipe://localhost/DesktopReaderPublisher";
                _logger.InfoFormat("Setting up service at named pipe end point {0}", serviceEndPoint);
                _logger.Info("Setting up service at named pipe end point.");
                _desktopReaderHost = new ServiceHost(typeof(DesktopReaderPublisher));

                // ReceiveTimeout is MaxValue so an idle subscriber channel is never closed by the
                // service for inactivity; timeout handling is left to the client side.
                NetNamedPipeBinding namedPipeBinding = new NetNamedPipeBinding()
                {
                    // 4.3.0.8. ClientLib local timeout handling.
                    ReceiveTimeout = TimeSpan.MaxValue
                };

                _desktopReaderHost.AddServiceEndpoint(typeof(IDesktopReaderPublisher), namedPipeBinding, serviceEndPoint);
                // The FaultedEvent handler is attached only after Open succeeds; if setup throws,
                // CloseWCFService runs and removes the handler, which is harmless when it was
                // never added.
                _desktopReaderHost.Open();
                _logger.Info("Desktop Reader Service is up to start!");

                // Setup for CheckClient on DtrClient.
                DRClientManager.FinalPollingClientFaulted += DRClientManager_FinalPollingClientFaulted;
            }
            catch (Exception ex)
            {
                // Clear up in case of error...
                CloseWCFService();
                _logger.Error(ex);
            }
        }

        private static void DRClientManager_FinalPollingClientFaulted(object sender, EventArgs e)
        {
            // Stops the shared reader when the last polling subscriber has faulted, so a reader is
            // not left polling for nobody.
            StopReaderPoll();   // Clean up on the last client on polling faulted.
            _logger.Warn("Last polling client got faulted!");
        }

		public static void CloseWCFService()
		{
			if (_desktopReaderHost != null)
			{
				// Close on an already closed host is skipped; the field is cleared either way so
				// this method can be called more than once.
				if (_desktopReaderHost.State != CommunicationState.Closed)
					_desktopReaderHost.Close();	// Close gracefully.
				else
					_logger.Info("Desktop reader services account already been closed.");
				_desktopReaderHost = null;
			}

            // Handling it cleanly...
            DRClientManager.FinalPollingClientFaulted -= DRClientManager_FinalPollingClientFaulted;
        }

        #region Desktop reader subscriber management...
		public static Guid AddConsumer(IDesktopReaderSubscriber callbackChannel)
        {
            return DRClientManager.AddClient(callbackChannel);
        }

        public static void RemoveConsumer(Guid subscriberId)
        {
            // Runs before RemoveClient so the subscriber leaves the token event list first and
            // polling can stop if it was the last one; a false result for a non-polling subscriber
            // is ignored.
            RemoveReaderPoller(subscriberId);   // Just in case.
            DRClientManager.RemoveClient(subscriberId);
        }

        // 4.3.0.11. [deprecated with Net2UsbSRV110009GA] Check on this notion of backward compatability...
        public static bool AddReaderPoller(System.Guid subscriberId)
        {
            // A false return means the subscriber was not added to the token event list, and
            // polling is left as it is.
            if (!DRClientManager.AddClientToTokenEventList(subscriberId))
                return false;

            // The check-and-create runs under DtrControlLock so two first subscribers racing here
            // start only one DtrServerStateMachine; StopReaderPoll takes the same lock, so
            // creation and teardown never interleave.
            lock (DtrControlLock)
            {
                // Create on the first occurrence...
                if (_pollingReader == null)
                {
                    _pollingReader = new DtrServerStateMachine();
                    _pollingReader.Net2TokenReadEvent += NotifyTokenReadEvent;
                    _pollingReader.Start();
                    // 4.3.0.16. Checks on who is present.
                    _pollingReader.Net2ClientConnectionCheckEvent += NotifyClientConnectionCheck;
                    return true;
                }
            }

            // Polling reader already running...
            return true;
        }

        public static bool RemoveReaderPoller(System.Guid subscriberId)
        {
            if (!DRClientManager.RemoveClientFromTokenEventList(subscriberId))
                return false;

            // All polling clients removed...
            if (DRClientManager.PollingClientCount == 0)
            {
                StopReaderPoll();
            }

            return true;
        }

        private static void StopReaderPoll()
        {
            lock (DtrControlLock)
            {
                if (_pollingReader != null)
                {
                    // Stop is called before the handlers are detached, so events raised while
                    // stopping can still reach subscribers; the field is cleared last so the next
                    // AddReaderPoller builds a fresh reader.
                    _pollingReader.Stop();
                    // 4.3.0.16. Checks on who is present.
                    _pollingReader.Net2ClientConnectionCheckEvent -= NotifyClientConnectionCheck;
                    _pollingReader.Net2TokenReadEvent -= NotifyTokenReadEvent;
                    _pollingReader = null;
                }
            }
        }

        private static void NotifyTokenReadEvent(object state, Net2TokenReadEventArgs e)
        {
            foreach (var sub in DRClientManager.ObtainTokenReadSubscriberList())
            {
                // A failed callback hands the subscriber to HandleFaultingClient; the loop goes
                // on, so one dead client does not stop delivery to the others.
                if (!ReplyTokenReadToSubscriber(e, sub.Key, sub.Value))
                {
                    DRClientManager.HandleFaultingClient(sub.Key);
                }
            }
        }

        private static bool ReplyTokenReadToSubscriber(Net2TokenReadEventArgs e, Guid subKey, IDesktopReaderSubscriber sub)
        {
            try
            {
                _logger.InfoFormat("Notifying {0} on token 0x{1:X}.", subKey, e.TokenId);
                _logger.InfoFormat("Will InfoFormat wiegandId {0}.", e.WiegandId != null ? "*true*" : "*false*");
                if (e.WiegandId != null)
                {
                    _logger.InfoFormat("Will InfoFormat wiegandId {0}.", e.WiegandId.Value);
                }
                // A missing Wiegand id is sent as 0, so a subscriber cannot tell a null id from a
                // real 0; the token type is narrowed to Int16 for the callback.
                sub.NotifyTokenRead(e.TokenId, e.WiegandId ?? 0, (Int16)e.TypeOfToken);
                _logger.InfoFormat("Notified {0} on token reception of 0x{1:X}, type {2}.", subKey, e.TokenId, e.TypeOfToken);
                return true;
            }
            catch (CommunicationObjectAbortedException ce)
            {
                _logger.WarnFormat(ce.Message);
                _logger.WarnFormat("The client probably die unexpectedly, or the client has not been unregistered.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Check subscriber connections.
        /// </summary>
        private static void NotifyClientConnectionCheck(object sender, EventArgs e)
        {
            // Check on token read client...
            foreach (var sub in DRClientManager.ObtainTokenReadSubscriberList())
            {
                // Each token read subscriber is called back once; any exception marks it as
                // faulting so a client that has gone away is dropped.
                if (!CheckSubscriberConnection(sub.Key, sub.Value))
                {
                    DRClientManager.HandleFaultingClient(sub.Key);
                }
            }
        }

        /// <summary>
        /// Check subscriber connection (wiring).
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="sub"></param>
        private static bool CheckSubscriberConnection(Guid subKey, IDesktopReaderSubscriber sub)
        {
            try
            {
                // Only whether the callback throws matters here; nothing else about the
                // subscriber's state is checked.
                sub.NotifyClientPresenceCheck();
                return true;
            }
            catch (CommunicationObjectAbortedException ce)
            {
                _logger.WarnFormat(ce.Message);
                _logger.WarnFormat("The client {0} has not registered for callback events.", subKey);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return false;
        }
	#endregion
	}
}
