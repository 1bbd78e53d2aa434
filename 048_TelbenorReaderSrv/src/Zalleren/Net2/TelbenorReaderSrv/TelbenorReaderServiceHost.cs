using log4net;
using Zalleren.Net2.TelbenorReaderInterfaces;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    /// <summary>
    /// WCF Host service for the Telbenor Reader.
    /// </summary>
    public static class TelbenorReaderServiceHost
    {
        /// <summary>
        /// All members are static: one host and at most one state machine per process.
        /// </summary>
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // WCF Host
        private static ServiceHost _readerHost;
        private static TelbenorReaderStateMachine _readerStateMachine;

        /// <summary>
        /// Create new WCF host service
        /// </summary>
        public static void CreateWcfService()
        {
            try
            {
                NetNamedPipeBinding ietBinding = new NetNamedPipeBinding();
                // Sessions stay open indefinitely, since clients may sit idle between reader
                // operations.
                ietBinding.ReceiveTimeout = TimeSpan.MaxValue;
                // Quotas are raised to the int maximum so large fingerprint images and templates
                // fit in a single message.
                ietBinding.ReaderQuotas = new XmlDictionaryReaderQuotas() { MaxArrayLength = 2147483647, MaxBytesPerRead = 2147483647 };
                ietBinding.MaxReceivedMessageSize = 2147483647;
                ietBinding.MaxBufferPoolSize = 0;
                ietBinding.MaxBufferSize = 2147483647;

                // open the host service for comms
                _logger.InfoFormat("ZallerenReader WCF Host - Binding for {0}", TelbenorReaderInterfaces.Settings.Default.SrvPipeUrl);

                // create hosst
                _readerHost = new ServiceHost(typeof(TelbenorReaderPublisher));
                // Pipe address comes from settings; clients must use the same value.
                ServiceEndpoint ep = _readerHost.AddServiceEndpoint(typeof(ITelbenorReaderPublisher), ietBinding, Settings.Default.SrvPipeUrl);
                _readerHost.Open();
                _logger.Info("ZallerenReader WCF Host - service opened");

                // notify client
                _logger.Info("Zalleren WCF Service - resource management reference");
            }
            catch (Exception e)
            {
                // A half-built host is torn down so a later start begins from nothing.
                CloseWcfService();
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Close WCF service host, clients and state machine
        /// </summary>
        public static void CloseWcfService()
        {
            try
            {
                // _readerHost may be open or closed or already been closed
                TelbenorReaderSubscriberManager.RemoveAllClients();
                // The host may be null, faulted or closed already; Close is only tried when it is
                // not closed.
                if ( (_readerHost != null) && (_readerHost.State != CommunicationState.Closed))
                {
                    _readerHost.Close();
                    _logger.Info("ZallerenReader WCF Host - channel closed");
                }
                _readerHost = null;

                // _stateMachine may be machine running or machine stopped
                if (_readerStateMachine != null)
                {
                    // Handlers are detached before stopping so clients that were just removed get
                    // no further events.
                    _readerStateMachine.EnrollmentCompleteEvent -= TelbenorReaderSubscriberManager.NotifyEnrollmentCompleteHandler;
                    _readerStateMachine.DeleteUserCompleteEvent -= TelbenorReaderSubscriberManager.NotifyDeleteUserHandler;
                    _readerStateMachine.StopMachine();
                    _readerStateMachine.FingerprintImageAvailableEvent -= TelbenorReaderSubscriberManager.NotifyFingerprintImageAvailableHandler;

                    // The field is cleared after disposal so a new client builds a new machine.
                    _readerStateMachine.Dispose();
                    _readerStateMachine = null;
                }
            }
            catch (Exception e)
            {
                // Close errors go to debug level only, so shutdown always completes quietly.
                _logger.DebugFormat("Error: CloseWcfService - {0}", e.Message);
            }
        }

        /// <summary>
        /// Accept .Net2 software client as an Telbenor Reade client.
        /// </summary>
        /// <param name="callbackClient"></param>
        /// <returns></returns>
        public static Guid AcceptNewTelbenorReaderClient(ITelbenorReaderSubscriber callbackClient)
        {
            // Clients are refused before registering when the reader software is missing.
            bool installed = TelbenorReaderStateMachine.IsTelbenorInstalled();
            if (installed == false)
                return Guid.Empty;           // Telbenor reader or software is not installed so quit
            
            _logger.Info("TelbenorReaderServiceHost - AcceptNewTelbenorReaderClient");
            Guid id = TelbenorReaderSubscriberManager.AddClient(callbackClient);
            // The state machine is built once, on the first accepted client, and its events are
            // wired to the subscriber manager once.
            if (_readerStateMachine == null)
            {
                _logger.Info("TelbenorReaderServiceHost - AcceptNewTelbenorReaderClient - Create state machine");
                _readerStateMachine = new TelbenorReaderStateMachine();
                _readerStateMachine.EnrollmentCompleteEvent += TelbenorReaderSubscriberManager.NotifyEnrollmentCompleteHandler;
                _readerStateMachine.DeleteUserCompleteEvent += TelbenorReaderSubscriberManager.NotifyDeleteUserHandler;
                _readerStateMachine.FingerprintImageAvailableEvent += TelbenorReaderSubscriberManager.NotifyFingerprintImageAvailableHandler;
            }
            // StartMachine runs for every new client, not just the first.
            _readerStateMachine.StartMachine();

            return id;
        }

        /// <summary>
        /// End client session and log the number of remaining clients
        /// </summary>
        /// <param name="clientId"></param>
        public static void EndClientSession(Guid clientId)
        {
            int count;
            TelbenorReaderSubscriberManager.DeleteClient(clientId);
            // The last client leaving does not stop the state machine; it runs until the service
            // closes.
            count = TelbenorReaderSubscriberManager.GetClientcount();
            if (count > 0)
            {
                string msg = string.Format((count > 1) ? "EndClientSession - {0} clients remaining" : "EndClientSession - {0} client remaining", count);
                _logger.InfoFormat("TelbenorReaderPublisher - {0}", msg);
            }
        }

        internal static TelbenorReaderStateMachine GetStateMachine()
        {
            return _readerStateMachine;
        }
    }
}
