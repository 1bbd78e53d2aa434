/*
 * Routes incoming device notifications to the client sessions whose registered interests match
 * them. Two dictionaries keyed by interest id hold the interest itself and the owning session
 * ticket, and writes to both are kept together under one lock. On construction the distributor
 * subscribes to the shared OccurrenceThrottle, so each notification the throttle passes on is
 * matched against every stored interest. The tickets of all matching owners go to the post box in
 * a single call. Removing a client drops each of its interests and then clears that client's post
 * box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.OccurrenceController
{
    public class OccurrenceDistributor
    {
        /// <summary>
        /// Interest id to interest object; always updated together with _clientInterest, so both
        /// hold the same key set.
        /// </summary>
        private readonly Dictionary<Guid, Net2NotifyInterest> _currentInterest;
        /// <summary>
        /// Interest id to the session ticket that owns it; one ticket may own many interests.
        /// </summary>
        private readonly Dictionary<Guid, Guid> _clientInterest;
        private readonly OccurrencePostBox _clientPostBox;
        private readonly object _interestLock = new object();
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public OccurrenceDistributor(OccurrencePostBox pBox)
        {
            _currentInterest = new Dictionary<Guid, Net2NotifyInterest>();
            _clientInterest = new Dictionary<Guid, Guid>();
            _logger.Info("Created occurrence distributor");
            _clientPostBox = pBox;
            // Subscribing here means every constructed distributor receives the throttle's events;
            // the throttle raises at most one event per notification.
            OccurrenceThrottle.Instance.EventOfInterestHandler += OccurrenceThrottle_HasIncoming;
        }

        public void AddInterest(Net2NotifyInterest n2Interest, Guid userTicket)
        {
            lock (_interestLock)
            {
                // A repeated id is ignored, so the first owner ticket and interest object are
                // kept.
                if (_clientInterest.ContainsKey(n2Interest.InterestId))
                {
                    return;
                }

                _currentInterest.Add(n2Interest.InterestId, n2Interest);
                _clientInterest.Add(n2Interest.InterestId, userTicket);
            }
        }

        public bool InterestWasRegistered(Guid interstId)
        {
            return _currentInterest.ContainsKey(interstId);
        }

        public Net2NotifyInterest InterestWithIdentifier(Guid interestId)
        {
            return (!InterestWasRegistered(interestId)) ? null : _currentInterest[interestId];
        }

        private void DistributeIncomingEvent(INet2Notify incomingEvt)
        {
            List<Guid> recipients;
            lock (_interestLock)
            {
                // Each matching interest yields its owner ticket and Distinct collapses repeats;
                // e.g. two interests of ticket T both matching gives recipients [T]. No match
                // gives an empty list, which is still passed on.
                recipients = _currentInterest.Values
                                             .Where(i => i.OccurrenceExists(incomingEvt))
                                             .Select(u => _clientInterest[u.InterestId])
                                             .Distinct()
                                             .ToList();
            }

            // The post box call is made outside the lock, so it does not block adding or removing
            // interests.
            _clientPostBox.StoreIncomingEvent(recipients, incomingEvt);
        }

        public bool RemoveInterest(Guid interestId)
        {
            if (!InterestWasRegistered(interestId))
            {
                return false;
            }

            lock (_interestLock)
            {
                _currentInterest.Remove(interestId);
                _clientInterest.Remove(interestId);
            }

            return true;
        }

        public bool RemoveClientInterest(Guid sessionTicket)
        {
            int i;
            // Keys are copied to an array first because RemoveInterest changes the dictionary
            // being searched.
            var myInterests = _clientInterest.Where(ci => ci.Value == sessionTicket).Select(ci => ci.Key).ToArray();
            for (i = 0; i < myInterests.Length; i++)
            {
                var interest = myInterests[i];
                if (!RemoveInterest(interest))
                {
                    // A failed removal returns false at once, leaving any later interests and the
                    // post box untouched.
                    return false;
                }
            }

            _clientPostBox.ClearPostBoxForUser(sessionTicket);

            return true;
        }

        private void OccurrenceThrottle_HasIncoming(object sender, Net2NotifyInterestEventArgs e)
        {
            DistributeIncomingEvent(e.DeviceNotify);
        }
    }
}
