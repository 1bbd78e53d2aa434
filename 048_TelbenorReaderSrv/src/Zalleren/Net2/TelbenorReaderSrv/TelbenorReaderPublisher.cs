/*
 * Exposes the reader service's operations to clients over WCF, as one shared service instance that
 * can run calls concurrently, and passes each call to the static TelbenorReaderServiceHost and the
 * single state machine it holds. IsSoftwareInstalled must come first: it registers the caller's
 * callback channel and is the only path here that creates and starts the state machine. Until
 * then, or after the host is closed, every operation finds no machine, logs an error and reports
 * false. Results go back through out parameters, and EndSession removes the caller from the
 * subscriber list.
 */
using Zalleren.Net2.TelbenorReaderInterfaces;
using log4net;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    /// <summary>
    /// TelbenorReadePublisher
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TelbenorReaderPublisher : ITelbenorReaderPublisher
    {
        /// <summary>
        /// One logger serves the whole class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A Guid.Empty client id marks the reader or its software as absent; in that case
        /// isInstalled is false and wiegandNo stays 0.
        /// </summary>
        public void IsSoftwareInstalled(out bool isInstalled, out Guid clientId, out int wiegandNo)
        {
            bool installed = false;
            int readerWiegandNo = 0;
            // Reading the callback channel only works inside a duplex call. The host returns
            // Guid.Empty before registering anything when the reader is not installed; otherwise
            // it adds the client, creates the shared state machine if none exists, and starts it.
            Guid acceptedClientId = TelbenorReaderServiceHost.AcceptNewTelbenorReaderClient(OperationContext.Current.GetCallbackChannel<ITelbenorReaderSubscriber>());

            if (acceptedClientId != Guid.Empty)
            {
                installed = true;
            }
            if (installed)
            {
                // Check to see if the reader already has Wiegand. If so, the Client App can't change the Wiegand string
                readerWiegandNo = TelbenorReaderStateMachine.GetWiegandNo();
            }
            isInstalled = installed;
            clientId = acceptedClientId;
            wiegandNo = readerWiegandNo;
        }


        /// <summary>
        /// startedOk only says the state machine accepted the request; completion is reported later
        /// through the subscriber callbacks that the host wires to the machine's events.
        /// </summary>
        public void EnrollUser(Guid clientId, uint userId, int readerTimeout, string dbCnn, out bool startedOk)
        {
            _logger.InfoFormat("TelbenorReaderPublisher.EnrollUser for userId:{0}", userId);

            // The result is null before any client has been accepted, and again after
            // CloseWcfService has disposed the machine.
            TelbenorReaderStateMachine stateMachine = TelbenorReaderServiceHost.GetStateMachine();
            if (stateMachine == null)
            {
                _logger.ErrorFormat("TelbenorReaderPublisher.EnrollUser - no state machine for userId:{0} / clientId:{1}", userId, clientId);
                startedOk = false;
                return;
            }
            bool startOk = false;
            // This is the only operation that passes readerTimeout in the ClientContext; the other
            // operations leave EthernetReaderTimeout unset.
            if (stateMachine.EnrollUser(userId, new ClientContext() { ClientId = clientId, DatabaseConnection = dbCnn, EthernetReaderTimeout = readerTimeout }))
            {
                startOk = true;
            }

            startedOk = startOk;
        }

        public void DeleteUser(Guid clientId, int userId, string dbCnn, out bool startedOk)
        {
            _logger.InfoFormat("TelbenorReaderPublisher.DeleteUser for userId:{0}", userId);

            TelbenorReaderStateMachine stateMachine = TelbenorReaderServiceHost.GetStateMachine();
            if (stateMachine == null)
            {
                _logger.ErrorFormat("TelbenorReaderPublisher.DeleteUser - no state machine for userId:{0} / clientId:{1}", userId, clientId);
                startedOk = false;
                return;
            }
            bool startOk = false;
            // The cast runs unchecked by default, so a negative userId wraps, for example -1
            // becomes 4294967295.
            if (stateMachine.DeleteUser((uint)userId, new ClientContext() { ClientId = clientId, DatabaseConnection = dbCnn }))
            {
                startOk = true;
            }

            startedOk = startOk;
        }
        public void CommitEnrollment(Guid clientId, int userId, string dbCnn, out bool committedOk)
        {
            _logger.InfoFormat("TelbenorReaderPublisher.CommitEnrollment for userId:{0}", userId);

            TelbenorReaderStateMachine stateMachine = TelbenorReaderServiceHost.GetStateMachine();
            if (stateMachine == null)
            {
                _logger.ErrorFormat("TelbenorReaderPublisher.CommitEnrollment - no state machine for userId:{0} / clientId:{1}", userId, clientId);
                committedOk = false;
                return;
            }
            bool commitOk = false;
            if (stateMachine.CommitUser((uint)userId, new ClientContext() { ClientId = clientId, DatabaseConnection = dbCnn }))
            {
                commitOk = true;
            }

            committedOk = commitOk;
        }

        /// <summary>
        /// The work item carries its own user, Telbenor id and client context, so it is handed to
        /// the state machine unchanged.
        /// </summary>
        public void DeleteTemplate(TelbenorReaderWorkItem workItem, out bool committedOk)
        {
            _logger.InfoFormat("TelbenorReaderPublisher.DeleteTemplater for userId:{0} / TelbenorId:{1}", workItem.UserId, workItem.TelbenorId);

            TelbenorReaderStateMachine stateMachine = TelbenorReaderServiceHost.GetStateMachine();
            if (stateMachine == null)
            {
                _logger.ErrorFormat("TelbenorReaderPublisher.DeleteTemplate - no state machine for userId:{0} / clientId:{1}", workItem.UserId, workItem.ClientContext.ClientId);
                committedOk = false;
                return;
            }
            bool commitOk = false;
            if (stateMachine.DeleteTemplate(workItem))
            {
                commitOk = true;
            }

            committedOk = commitOk;
        }

        public void EnrollTemplate(TelbenorReaderWorkItem workItem, out bool committedOk)
        {
            _logger.InfoFormat("TelbenorReaderPublisher.EnrollMergeTemplates for userId:{0} / TelbenorId:{1}", workItem.UserId, workItem.TelbenorId);

            TelbenorReaderStateMachine stateMachine = TelbenorReaderServiceHost.GetStateMachine();
            if (stateMachine == null)
            {
                _logger.ErrorFormat("TelbenorReaderPublisher.EnrollTemplate - no state machine for userId:{0} / clientId:{1}", workItem.UserId, workItem.ClientContext.ClientId);
                committedOk = false;
                return;
            }
            bool commitOk = false;
            if (stateMachine.EnrollTemplate(workItem))
            {
                commitOk = true;
            }

            committedOk = commitOk;
        }


        public void RollbackEnrolment(Guid clientId, int userId, out bool rolledBackOk)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ending a session only removes this client and logs how many remain; the state machine
        /// keeps running until the host is closed.
        /// </summary>
        public void EndSession(Guid clientId)
        {
            TelbenorReaderServiceHost.EndClientSession(clientId);
        }
    }
}
