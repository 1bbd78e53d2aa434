/*
 * Connects COM and .NET callers to a fingerprint-reader service on the same machine over a WCF
 * duplex named-pipe channel. The subscriber opens the channel when it is constructed and sends
 * reader requests (install check, enroll, delete, commit, rollback, template work items, end
 * session) through the publisher proxy. The service calls back into the same subscriber object,
 * which logs each notification and raises the matching event. CheckSoftwareInstallation must
 * succeed first, because it stores the session id that the later calls pass along. Until then they
 * send the field's default value. Dispose ends the session and closes the channel, or aborts it if
 * that fails.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml;
using log4net;
using Zalleren.Net2.TelbenorReaderInterfaces;
// ReSharper disable RedundantAssignment

namespace Zalleren.Net2.TelbenorReaderClientLib
{
    /// <summary>
    /// Thin proxy that hands every publisher call straight to the duplex channel and returns the
    /// service's out values unchanged. It keeps no state of its own.
    /// </summary>
    [CLSCompliant(true)]
    [ComVisible(false)]
    public class TelbenorReaderPublisherClient : DuplexClientBase<ITelbenorReaderPublisher>, ITelbenorReaderPublisher
    {
        /// <summary>
        /// The callback instance context is where the service's notify calls are delivered.
        /// </summary>
        public TelbenorReaderPublisherClient(InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(callbackInstance, binding, remoteAddress)
        {
        }

        public void IsSoftwareInstalled(out bool isInstalled, out Guid clientId, out int wiegandNo)
        {
            Channel.IsSoftwareInstalled(out isInstalled, out clientId, out wiegandNo);
        }

        public void EnrollUser(Guid clientId, uint userId, int readerTimeout, string dbCnn, out bool startedOk)
        {
            Channel.EnrollUser(clientId, userId, readerTimeout, dbCnn, out startedOk);
        }

        public void DeleteUser(Guid clientId, int userId, string dbCnn, out bool startedOk)
        {
            Channel.DeleteUser(clientId, userId, dbCnn, out startedOk);
        }

        public void CommitEnrollment(Guid clientId, int userId, string dbCnn, out bool committedOk)
        {
            Channel.CommitEnrollment(clientId, userId, dbCnn, out committedOk);
        }

        public void RollbackEnrolment(Guid clientId, int userId, out bool rolledBackOk)
        {
            Channel.RollbackEnrolment(clientId, userId, out rolledBackOk);
        }

        public void EnrollTemplate(TelbenorReaderWorkItem workItem, out bool committedOk)
        {
            Channel.EnrollTemplate(workItem, out committedOk);
        }

        public void DeleteTemplate(TelbenorReaderWorkItem workItem, out bool committedOk)
        {
            Channel.DeleteTemplate(workItem, out committedOk);
        }

        public void EndSession(Guid clientId)
        {
            Channel.EndSession(clientId);
        }

    }

    /// <summary>
    /// Registered for COM under this ProgId. ComSourceInterfaces exposes the three events to COM
    /// sinks through ITelbenorReaderEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("A6422BC1-88F8-4D27-A8CE-E1B25493CB18")]
    [ProgId("ZallerenNet2TelbenorReaderClientLib.TelbenorReaderSubscriber")]
    [ComSourceInterfaces(typeof(ITelbenorReaderEvents))]
    public class TelbenorReaderSubscriber : ITelbenorReaderSubscriber, ITelbenorReaderClient, IDisposable
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TelbenorReaderPublisherClient _publisherClient;
        /// <summary>
        /// Set only when the install check reports the software as installed, then sent with every
        /// later session call.
        /// </summary>
        private Guid _sessionId;

        [ComVisible(false)]
        public delegate void TelbenorDeletionEventHandler(int userId, TelbenorReaderStatus outcome);

        [method: ComVisible(false)]
        public event TelbenorDeletionEventHandler DeletionEnded;

        [ComVisible(false)]
        public delegate void TelbenorEnrollmentEventHandler(int userId, TelbenorReaderStatus outcome);

        [method: ComVisible(false)]
        public event TelbenorEnrollmentEventHandler EnrollmentEnded;

        [ComVisible(false)]
        public delegate void TelbenorFingerprintImageAvailableEventHandler(Bitmap fingerprintImage);

        [method: ComVisible(false)]
        public event TelbenorFingerprintImageAvailableEventHandler FingerprintImageAvailable;

        public TelbenorReaderSubscriber()
        {
            // The endpoint address is fixed to a local named pipe, so the service must run on the
            // same machine.
            var address = new EndpointAddress("net.pipe://localhost/TelbenorService");          
            // A maximum ReceiveTimeout keeps the idle duplex channel open while it waits for
            // callbacks. The maximum size limits stop large messages, such as Bitmap callbacks,
            // from being rejected for size.
            var binding = new NetNamedPipeBinding
                {
                    ReceiveTimeout = TimeSpan.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue,
                    MaxBufferPoolSize = 1,
                    MaxBufferSize = Int32.MaxValue
                };
            binding.ReaderQuotas = new XmlDictionaryReaderQuotas
                    {
                        MaxArrayLength = Int32.MaxValue,
                        MaxBytesPerRead = Int32.MaxValue
                    };
            // Passing this object in the InstanceContext makes it the callback target. Opening
            // here means the constructor throws if the pipe cannot be reached.
            _publisherClient = new TelbenorReaderPublisherClient(new InstanceContext(this), binding, address);
            _publisherClient.Open();
        }

        /// <summary>
        /// The wiegand number is filled from the service whether or not the software is reported
        /// installed. Only the session id depends on the flag.
        /// </summary>
        public bool CheckSoftwareInstallation(out int wiegandId)
        {
            bool isInstalled;
            Guid clientId;

            _publisherClient.IsSoftwareInstalled(out isInstalled, out clientId, out wiegandId);

            if (isInstalled)
            {
                _sessionId = clientId;
                _logger.InfoFormat("Telbenor Reader software is installed. Reader wiegand={0}, SessionId={1}", wiegandId, _sessionId);
            }

            return isInstalled;
        }

        /// <summary>
        /// Returns the service's out flag as is and sends the stored session id.
        /// </summary>
        public bool EnrollUser(uint userId, int readerTimeout, string dbCnn)
        {
            bool isEnrolling;
            _publisherClient.EnrollUser(_sessionId, userId, readerTimeout, dbCnn, out isEnrolling);
            return isEnrolling;
        }

        [ComVisible(false)]
        public void NotifyFingerprintEnrollment(uint userId, TelbenorReaderInterfaces.TelbenorReaderStatus outcome)
        {
            _logger.InfoFormat("Telbenor Reader notifying enrollment progress. Outcome={0}, UserId={1}", outcome, userId);
            if (EnrollmentEnded != null)
            {
                // Converting through the integer value hands COM event sinks an TelbenorReaderStatus
                // even when the service sends a number that no member names.
                var Outcome = (TelbenorReaderStatus)Enum.ToObject(typeof(TelbenorReaderStatus), (int)outcome);
                // The uint id is cast to int unchecked, so values above Int32.MaxValue wrap to
                // negative numbers. For example, 4294967295 becomes -1.
                EnrollmentEnded((int)userId, Outcome);
            }
        }

        [ComVisible(false)]
        public void NotifyFingerprintDeleted(uint userId, TelbenorReaderInterfaces.TelbenorReaderStatus outcome)
        {
            _logger.InfoFormat("Telbenor Reader notifying deletion progress. Outcome={0}, UserId={1}", outcome, userId);
            if (DeletionEnded != null)
            {
                // Uses the same integer conversion and id cast as the enrollment notification.
                var Outcome = (TelbenorReaderStatus)Enum.ToObject(typeof(TelbenorReaderStatus), (int)outcome);
                DeletionEnded((int)userId, Outcome);
            }
        }

        /// <summary>
        /// Does nothing; the call completing normally is the only response the service gets.
        /// </summary>
        [ComVisible(false)]
        public void NotifyClientPresenceCheck()
        {            
        }

        [ComVisible(false)]
        public void NotifyFingerprintImageAvailable(Bitmap fingerprintImage)
        {
            // Nothing is logged when no handler is attached, and the log line is written only
            // after every handler has returned.
            if (FingerprintImageAvailable != null)
            {
                FingerprintImageAvailable(fingerprintImage);
                _logger.Info("Telbenor Reader notifying image ready");
            }
        }

        [ComVisible(false)]
        public void Dispose()
        {
            _logger.Info("Telbenor Reader subscriber disposing");
            try
            {
                // A client that is not Opened, including a faulted one, skips both EndSession and
                // Close.
                if (_publisherClient.State == CommunicationState.Opened)
                {
                    _publisherClient.EndSession(_sessionId);
                    _publisherClient.Close();
                }
            }
            catch (CommunicationObjectFaultedException)
            {
                _logger.Warn("TelbenorReader Service seems to be down or something else causing a problem");
                _publisherClient.Abort();
            }
            catch (Exception ex)
            {
                 _logger.Error(ex);
                _publisherClient.Abort();
            }
        }

        #region Common methods

        public int GetWiegandNumberIfInstalled()
        {
            var wiegandNo = 1;
            // The installed flag is discarded, so this returns whatever number the service
            // reports, installed or not.
            CheckSoftwareInstallation(out wiegandNo);
            return wiegandNo;
        }

        public void EnrollUser(int userId, int readerTimeout, string dbCnn)
        {
            // Only ids greater than 1 are enrolled; 1, 0 and negative ids return silently. For
            // example, EnrollUser(1, ...) sends nothing, while 2 is cast to uint 2 and sent.
            if (userId > 1)
                EnrollUser((uint)userId, readerTimeout, dbCnn);
        }

        public void DeleteUser(int userId, string dbCnn)
        {
            bool isDeleted;
            // The deletion flag is discarded, so COM callers learn nothing from this call itself.
            // DeletionEnded is the only status they receive.
            _publisherClient.DeleteUser(_sessionId, userId, dbCnn, out isDeleted);
        }

        public void CommitUser(int userId, string dbCnn)
        {
            bool isCommitted;
            // The commit result is dropped in the same way as the deletion flag.
            _publisherClient.CommitEnrollment(_sessionId, userId, dbCnn, out isCommitted);
        }

        public void RollbackUser(int userId)
        {
            bool isRolledBack;
            _publisherClient.RollbackEnrolment(_sessionId, userId, out isRolledBack);
        }

        /// <summary>
        /// The work item is passed through unchanged; no session id is added here.
        /// </summary>
        public void EnrollTemplate(TelbenorReaderWorkItem workItem)
        {
            bool isCommitted;
            _publisherClient.EnrollTemplate(workItem, out isCommitted);
        }

        public void DeleteTemplate(TelbenorReaderWorkItem workItem)
        {
            bool isComitted;
            _publisherClient.DeleteTemplate(workItem, out isComitted);
        }

        public void CloseSession()
        {
            // Ends the session but leaves the channel open. A later Dispose on an Opened client
            // sends EndSession again before closing.
            _publisherClient.EndSession(_sessionId);
        }

        #endregion
    }
}
