/*
 * Holds a first-in, first-out queue of pending notifications per session ticket. The distributor
 * fills these queues, and a caller drains the queue for its own ticket. A queue is created on the
 * first store for a ticket and is removed only by ClearPostBoxForUser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.OccurrenceController
{
    public class OccurrencePostBox
    {
        private readonly Dictionary<Guid, Queue<INet2Notify>> _postBox;

        public OccurrencePostBox()
        {
            _postBox = new Dictionary<Guid, Queue<INet2Notify>>();
        }

        public void StoreIncomingEvent(Guid userTicket, INet2Notify incomingEvt)
        {
            // A ticket with no queue gets a new one, which is added to the dictionary only after
            // the event is enqueued.
            var mailBox = (_postBox.ContainsKey(userTicket)) ? _postBox[userTicket] : new Queue<INet2Notify>();
            mailBox.Enqueue(incomingEvt);

            if (!_postBox.ContainsKey(userTicket))
            {
                _postBox.Add(userTicket, mailBox);
            }
        }

        public void StoreIncomingEvent(IEnumerable<Guid> userTickets, INet2Notify incomingEvt)
        {
            foreach (var userTicket in userTickets)
            {
                StoreIncomingEvent(userTicket, incomingEvt);
            }
        }

        public IEnumerable<INet2Notify> CollectPostBoxContent(Guid userTicket)
        {
            // Unknown tickets and empty queues both yield an empty sequence rather than null.
            if (!_postBox.ContainsKey(userTicket))
            {
                return Enumerable.Empty<INet2Notify>();
            }

            var mailBox = _postBox[userTicket];
            if (mailBox.Count <= 0)
            {
                return Enumerable.Empty<INet2Notify>();
            }

            // Copying to an array before clearing returns the events in arrival order and empties
            // the queue, while the queue itself stays registered for the ticket.
            var evts = mailBox.ToArray();
            mailBox.Clear();

            return evts;
        }

        public void ClearPostBoxForUser(Guid userTicket)
        {
            if (!_postBox.ContainsKey(userTicket))
            {
                return;
            }

            _postBox[userTicket].Clear();
            _postBox.Remove(userTicket);
        }
    }
}
