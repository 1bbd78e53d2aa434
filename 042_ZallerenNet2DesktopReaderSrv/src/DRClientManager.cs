/*
 * Keeps a static registry of desktop reader subscribers keyed by generated Guids, plus a separate
 * list of the subscribers that also take token read events. Callers register with AddClient and
 * then opt into token events by id. The two list methods return copies made under lock, so callers
 * can iterate without holding it. Faulted subscribers are queued and removed from both collections
 * by a background thread, which raises FinalPollingClientFaulted when the token list goes from
 * non-empty to empty across that cleanup.
 */
using System;
using System.Collections.Generic;
using log4net;
using Zalleren.Net2.DesktopReaderInterfaces;
using System.Linq;
using System.Threading;
using System.Reflection;

namespace Zalleren.Net2.DesktopReaderSrv
{
    public static class DRClientManager
    {
        #region Vars

        private static readonly ILog _logger;
        /// <summary>
        /// Every registered callback channel, guarded by locking the dictionary itself.
        /// </summary>
        private static readonly Dictionary<Guid, IDesktopReaderSubscriber> _consumers;
        /// <summary>
        /// Ids opted into token events; AddClientToTokenEventList only accepts ids that are keys in
        /// _consumers.
        /// </summary>
        private static readonly List<Guid> _readerPollers;
        /// <summary>
        /// Ids queued by HandleFaultingClient and drained by the pruner thread.
        /// </summary>
        private static readonly Queue<Guid> _faultingClients;
        private static Thread _deadClientPruner;

        #endregion Vars

        #region Events

        /// <summary>
        /// Raised with a null sender and empty EventArgs.
        /// </summary>
        public static event EventHandler<EventArgs> FinalPollingClientFaulted;

        #endregion Events

        #region Properties

        public static int ConsumerCount
        {
            get
            {
                lock (_consumers)
                {
                    return _consumers.Count;
                }
            }
        }

        public static int PollingClientCount
        {
            get
            {
                lock (_readerPollers)
                {
                    return _readerPollers.Count;
                }
            }
        }

        #endregion Properties

        #region Public methods

        public static Guid AddClient(IDesktopReaderSubscriber callbackChannel)
        {
            lock (_consumers)
            {
                Guid key = Guid.NewGuid();
                // On a key collision, Guid.Empty is returned instead of overwriting the existing
                // entry, so callers can treat Guid.Empty as failure.
                if (_consumers.ContainsKey(key)) return Guid.Empty;

                _consumers.Add(key, callbackChannel);
                return key;
            }
        }

        public static void RemoveClient(Guid subscriberId)
        {
            lock (_consumers)
            {
                if (_consumers.ContainsKey(subscriberId))
                    _consumers.Remove(subscriberId);
            }
        }

        public static bool AddClientToTokenEventList(Guid subscriberId)
        {
            // Returns false for an unknown id or one already listed, so the same id is never added
            // twice.
            if (!_consumers.ContainsKey(subscriberId)) return false;

            lock (_readerPollers)
            {
                if (_readerPollers.Contains(subscriberId)) return false;
                _readerPollers.Add(subscriberId);
            }
            return true;
        }

        public static bool RemoveClientFromTokenEventList(Guid subscriberId)
        {
            // Returns false when the id is unknown or not in the token list.
            if (!_consumers.ContainsKey(subscriberId)) return false;

            lock (_readerPollers)
            {
                if (!_readerPollers.Contains(subscriberId)) return false;
                _readerPollers.Remove(subscriberId);
            }
            return true;
        }

        public static List<KeyValuePair<Guid, IDesktopReaderSubscriber>> ObtainSubscriberList()
        {
            lock (_consumers)
            {
                // ToList copies the pairs, so the result is a snapshot that later adds and removes
                // do not change.
                return _consumers.ToList();
            }
        }

        public static List<KeyValuePair<Guid, IDesktopReaderSubscriber>> ObtainTokenReadSubscriberList()
        {
            lock (_consumers)
            {
                lock (_readerPollers)
                {
                    // Only subscribers whose key is also in _readerPollers are returned; both
                    // locks are held so the filter sees both collections together.
                    return _consumers.Where(c => _readerPollers.Contains(c.Key)).ToList();
                }
            }
        }

        /// <summary>
        /// Any clients that have faulted are passed to thread to be removed, the thread is started if its not running!
        /// </summary>
        /// <param name="subscriberId"></param>
        public static void HandleFaultingClient(Guid subscriberId)
        {
            lock (_faultingClients)
            {
                _faultingClients.Enqueue(subscriberId);
            }

            // A new thread starts only when none exists or the last one has finished; otherwise
            // the running pruner picks up this id, because it loops until the queue is empty.
            if (_deadClientPruner == null || !_deadClientPruner.IsAlive)
            {
                _deadClientPruner = new Thread(RemoveFaultingClients);
                _deadClientPruner.Start();
            }
        }

        #endregion Public methods

        #region Private methods

        static DRClientManager()
        {
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            _consumers = new Dictionary<Guid, IDesktopReaderSubscriber>();
            _readerPollers = new List<Guid>();
            _faultingClients = new Queue<Guid>();
        }

        private static void RemoveFaultingClients()
        {
            try
            {
                // Faults queued during this 500 ms pause are removed by this same run.
                Thread.Sleep(500);
                // The count is taken before removal to detect the transition: with one polling
                // client that faults, 1 becomes 0 and the event fires; with two, 1 remains and it
                // does not.
                var pollingClients = PollingClientCount;
                while (_faultingClients.Count > 0)
                {
                    Guid subscriber;
                    lock (_faultingClients)
                    {
                        subscriber = _faultingClients.Dequeue();
                    }
                    _logger.InfoFormat("Dead client detected [{0}]...", subscriber);

                    // This must run before RemoveClient, because RemoveClientFromTokenEventList
                    // returns early once the id is gone from _consumers.
                    RemoveClientFromTokenEventList(subscriber);
                    RemoveClient(subscriber);
                    _logger.Info("Removing dead client.");
                }

                if (pollingClients > 0 && PollingClientCount == 0)
                    FinalPollingClientFaulted?.Invoke(null, new EventArgs());

            }
            catch (Exception ex)
            {
                // After an error this thread ends, and the next HandleFaultingClient call starts a
                // new one.
                _logger.Error(ex);
            }
        }

        #endregion Private methods
    }
}
