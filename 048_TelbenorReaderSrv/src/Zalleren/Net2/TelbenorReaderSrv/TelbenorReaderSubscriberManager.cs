/*
 * Keeps a process-wide registry of subscriber callback channels, keyed by generated Guids, and
 * forwards reader results to them: enrollment outcomes, user deletions and fingerprint images.
 * Each public handler has the (sender, args) event-handler shape. It walks Consumers, picks the
 * target subscribers and calls each one inside its own try/catch. A subscriber that throws
 * CommunicationObjectAbortedException is recorded in FaultingConsumers, and HandleFaultingClients
 * removes it from both dictionaries once the dispatch loop ends. All state is static, so every
 * caller and thread shares the same subscribers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Zalleren.Net2.TelbenorReaderInterfaces;

namespace Zalleren.Net2.TelbenorReaderSrv
{
    public static class TelbenorReaderSubscriberManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Enumerating a ConcurrentDictionary does not throw when entries are added or removed
        /// mid-loop, so clients can join or leave while a handler is dispatching.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, ITelbenorReaderSubscriber> Consumers = new ConcurrentDictionary<Guid, ITelbenorReaderSubscriber>();
        /// <summary>
        /// Serializes only the cleanup in HandleFaultingClients. The notify methods add to
        /// FaultingConsumers without taking this lock.
        /// </summary>
        private static readonly object FaultingConsumerLock = new object();
        private static readonly ConcurrentDictionary<Guid, ITelbenorReaderSubscriber> FaultingConsumers = new ConcurrentDictionary<Guid, ITelbenorReaderSubscriber>();

        /// <summary>
        /// Returns the new id the subscriber must later pass to DeleteClient. Guid.Empty is
        /// returned only if the freshly generated id is already a key in Consumers.
        /// </summary>
        public static Guid AddClient(ITelbenorReaderSubscriber callbackChannel)
        {
            var consumerGuid = Guid.NewGuid();

            if (!Consumers.ContainsKey(consumerGuid))
            {
                Logger.InfoFormat("Adding new client with Client Id = {0}", consumerGuid);
                Consumers.TryAdd(consumerGuid, callbackChannel);
                return consumerGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Removes the id from both dictionaries. Ids that are absent are ignored, so repeated
        /// calls are harmless; HandleFaultingClients relies on this.
        /// </summary>
        public static void DeleteClient(Guid clientId)
        {
            if (Consumers.ContainsKey(clientId))
            {
                ITelbenorReaderSubscriber client;

                Consumers.TryRemove(clientId, out client);
                Logger.InfoFormat("Removing client with Client Id = {0}", clientId);
            }

            if (FaultingConsumers.ContainsKey(clientId))
            {
                ITelbenorReaderSubscriber client;
                FaultingConsumers.TryRemove(clientId, out client);
            }
        }

        public static int GetClientcount()
        {
            return Consumers.Count;
        }

        /// <summary>
        /// Clears both maps, so faulting entries waiting for cleanup are discarded along with the
        /// active ones.
        /// </summary>
        public static void RemoveAllClients()
        {
            Consumers.Clear();
            FaultingConsumers.Clear();
            Logger.InfoFormat("Removing All Clients");
        }

        #region Notify delegates


        public static void NotifyEnrollmentCompleteHandler(object sender, TelbenorActionCompleteStatusEventArgs e)
        {
            foreach (var notificationEvent in Consumers)
            {
                // A TerminalIdInvalidForLicence outcome goes to every subscriber; any other
                // outcome goes only to the subscriber whose id matches e.ClientId. For example,
                // with three subscribers, a licence failure makes three calls, while a normal
                // outcome for one client makes one.
                if (e.Outcome == TelbenorReaderStatus.TerminalIdInvalidForLicence ||
                    e.ClientId == notificationEvent.Key)
                {
                    NotifyEnrollmentStatusToSubscriber(notificationEvent.Key, e.Outcome, e.UserId, notificationEvent.Value);
                }
            }
            // Faulted subscribers found during the loop are removed only after it finishes, so the
            // current dispatch still visits every entry.
            HandleFaultingClients();
        }

        /// <summary>
        /// DeleteClient already removes each faulting id from both maps. The second loop repeats
        /// that removal for the recorded ids. Any exception is logged and swallowed, so cleanup
        /// never reaches the code that raised the event.
        /// </summary>
        private static void HandleFaultingClients()
        {
            lock (FaultingConsumerLock)
            {
                var removedClients = new List<Guid>();
                try
                {
                    foreach (var client in FaultingConsumers)
                    {
                        DeleteClient(client.Key);
                        removedClients.Add(client.Key);
                    }

                    foreach (var removedClient in removedClients)
                    {
                        if (FaultingConsumers.ContainsKey(removedClient))
                        {
                            ITelbenorReaderSubscriber client;
                            FaultingConsumers.TryRemove(removedClient, out client);
                        }

                        if (Consumers.ContainsKey(removedClient))
                        {
                            ITelbenorReaderSubscriber client;
                            Consumers.TryRemove(removedClient, out client);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.Warn("An exception was thrown cleaning up faulting notification clients", ex);
                }
            }
        }

        private static void NotifyEnrollmentStatusToSubscriber(Guid clientId, TelbenorReaderStatus status, uint userId, ITelbenorReaderSubscriber subscriber)
        {
            try
            {
                subscriber.NotifyFingerprintEnrollment(userId, status);
            }
            catch (System.ServiceModel.CommunicationObjectAbortedException e)
            {
                Logger.WarnFormat(e.Message);
                FaultingConsumers.TryAdd(clientId, subscriber);
                Logger.WarnFormat("The enrollment notification client has faulted and will be removed.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Uses the same targeting rule as enrollment: licence failures are broadcast to all
        /// subscribers, and other outcomes go only to the requesting client.
        /// </summary>
        public static void NotifyDeleteUserHandler(object sender, TelbenorActionCompleteStatusEventArgs e)
        {
            foreach (var notificationEvent in Consumers)
            {
                if (e.Outcome == TelbenorReaderStatus.TerminalIdInvalidForLicence ||
                    e.ClientId == notificationEvent.Key)
                {
                    NotifyDeleteUserStatusToSubscriber(notificationEvent.Key, e.Outcome, e.UserId, notificationEvent.Value);
                }
            }
            HandleFaultingClients();
        }

        private static void NotifyDeleteUserStatusToSubscriber(Guid clientId, TelbenorReaderStatus status, uint userId, ITelbenorReaderSubscriber subscriber)
        {
            try
            {
                subscriber.NotifyFingerprintDeleted(userId, status);
            }
            catch (System.ServiceModel.CommunicationObjectAbortedException e)
            {
                Logger.WarnFormat(e.Message);
                Logger.WarnFormat("The delete user notification client has faulted and will be removed.");
                FaultingConsumers.TryAdd(clientId, subscriber);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static void NotifyFingerprintImageAvailableHandler(object sender, TelbenorFingerprintImageArgs e)
        {
            Logger.Debug("Notifying all clients of the fingerprint image.");
            foreach (var notificationEvent in Consumers)
            {
                // Unlike the status handlers, there is no broadcast case. The image reaches only
                // the subscriber whose id matches e.ClientId, even though the debug message
                // mentions all clients.
                if (e.ClientId == notificationEvent.Key)
                {
                    NotifyFingerprintImageAvailableToSubscriber(notificationEvent.Key, e.FingerprintBitmap, notificationEvent.Value);
                }
            }

            HandleFaultingClients();
        }

        /// <summary>
        /// Uses the same fault handling as the status notifications: an aborted channel is queued
        /// in FaultingConsumers, and other errors are only logged.
        /// </summary>
        private static void NotifyFingerprintImageAvailableToSubscriber(Guid clientId, System.Drawing.Bitmap fingerprintImage, ITelbenorReaderSubscriber subscriber)
        {
            try
            {
                Logger.DebugFormat("Notifying client {0} of the fingerprint image.", clientId);
                subscriber.NotifyFingerprintImageAvailable(fingerprintImage);
            }
            catch (System.ServiceModel.CommunicationObjectAbortedException e)
            {
                Logger.WarnFormat(e.Message);
                FaultingConsumers.TryAdd(clientId, subscriber);
                Logger.WarnFormat("Client {0} has faulted and will be removed.", clientId);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion
    }
}
