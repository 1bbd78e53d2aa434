/*
 * Gathers notifications from several producers into one shared queue, and turns event-insert SQL
 * text into database event objects on a thread-pool callback. NotifyPersistentDbQueue queues the
 * SQL with its result set and signals a registered wait. That wait calls ConsumePersistentDbQueue,
 * which parses the SQL through ExtractEventFromSql and passes the event to AddNotification. Each
 * AddNotification overload signals ConsumerTrigger, and the waiting consumer then calls
 * ConsumeINotify to take the whole batch. The wait is registered only when Instance is first read,
 * so the SQL path needs that call first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;

using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.OccurrenceController
{
    public class OccurrenceControllerSingleton
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string SQL_PARSE_REGEXP =
            @"@EventTime\s*=\s*'(?<EventTime>[\d-:T]*)'|" +
            @"@EventType\s*=\s*(?<EventType>\d*)|" +
            @"@EventSubType\s*=\s*(?<EventSubType>\d*)|" +
            @"@Address\s*=\s*(?<Address>\d*)|" +
            @"@SubAddr\s*=\s*(?<SubAddr>\d*)|" +
            @"@CardNo\s*=\s*(?<CardNo>\d*)|" +
            @"@UserID\s*=\s*(?<UserID>[\d-]*)|" +
            @"@Details\s*=\s*N'(?<Details>.*)'";

        private static OccurrenceControllerSingleton instance;
        private static readonly object _instanceCreationLock = new object();
        private static readonly Queue<INet2Notify> _notificationQueue = new Queue<INet2Notify>();
        private static readonly Queue<EventDbEntry> _persistentDbQueue = new Queue<EventDbEntry>();
        private static readonly Regex _eventSqlMatch = new Regex(SQL_PARSE_REGEXP, RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Names come back in group-number order with "0", the whole match, first. So position i
        /// here names Groups[i] of every match, and ExtractEventFromSql relies on that pairing.
        /// </summary>
        private static readonly string[] _eventSqlCaptGroups = _eventSqlMatch.GetGroupNames();

        /// <summary>
        /// Auto-reset, so several Sets before the consumer waits wake it only once. Nothing is
        /// lost, because ConsumeINotify takes the whole queue.
        /// </summary>
        public static readonly AutoResetEvent ConsumerTrigger = new AutoResetEvent(false);
        private static readonly AutoResetEvent PersistentConsumerTrigger = new AutoResetEvent(false);
        public static RegisteredWaitHandle _persistentConsumerHandle;

        private OccurrenceControllerSingleton()
        {
            // executeOnlyOnce is false, so ConsumePersistentDbQueue runs on every signal and again
            // after each 500 ms that passes without one.
            _persistentConsumerHandle = ThreadPool.RegisterWaitForSingleObject(PersistentConsumerTrigger, ConsumePersistentDbQueue, this, TimeSpan.FromMilliseconds(500), false);

            _logger.Info("OccurrenceController Object Created");
        }

        public static OccurrenceControllerSingleton Instance
        {
            get
            {
                // Every read takes the lock, so concurrent first calls create a single instance.
                lock (_instanceCreationLock)
                {
                    if (instance == null)
                    {
                        instance = new OccurrenceControllerSingleton();
                    }

                    return instance;
                }
            }
        }

        public static IEnumerable<INet2Notify> ConsumeINotify()
        {
            // Stays null when the queue is empty or copying fails, so callers get null rather than
            // an empty sequence.
            IEnumerable<INet2Notify> notifyArray = null;
            try
            {
                lock (((System.Collections.ICollection)_notificationQueue).SyncRoot)
                {
                    if (_notificationQueue.Count > 0)
                    {
                        // Copy and clear happen under the same lock the AddNotification overloads
                        // take, so no item added in between is dropped.
                        notifyArray = _notificationQueue.ToArray();
                        _notificationQueue.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            return notifyArray;
        }

        public void NotifyPersistentDbQueue(string evtSql, DataSet resultDs)
        {
            // Locks the queue object itself, which is a separate lock from the notification
            // queue's SyncRoot.
            lock (_persistentDbQueue)
            {
                _persistentDbQueue.Enqueue(new EventDbEntry(evtSql, resultDs));
                PersistentConsumerTrigger.Set();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when triggered or every 500 ms. Only one entry is taken per
        /// call; the trigger is set again while entries remain, so a burst of inserts, whose
        /// signals the auto-reset event collapses, drains without waiting for the timeout.
        /// </summary>
        private static void ConsumePersistentDbQueue(object state, bool timedOut)
        {
            EventDbEntry msg;
            lock (_persistentDbQueue)
            {
                if (_persistentDbQueue.Count <= 0)
                {   // this should not happen, handglind it just in case
                    return;
                }

                msg = _persistentDbQueue.Dequeue();
            }

            if (msg.EventSqlText != null)
            {
                var dbEvent = ExtractEventFromSql(msg);
                // A SQL text with no matches yields null (already logged), and nothing is queued.
                if (dbEvent != null)
                {
                    instance.AddNotification(dbEvent);
                }
            }

            // The entry is disposed once handled, whether or not an event came out of it.
            msg.Dispose();

            if (_persistentDbQueue.Count > 0)
            {
                PersistentConsumerTrigger.Set();
            }
        }

        private static Net2DbEvent ExtractEventFromSql(EventDbEntry sqlMsg)
        {
            MatchCollection matches = _eventSqlMatch.Matches(sqlMsg.EventSqlText);

            if (matches.Count <= 0)
            {
                _logger.ErrorFormat("Unable to parse event SQL: {0}", sqlMsg.EventSqlText);
                return null;
            }

            var net2Event = new Net2DbEvent();
            // Pairs every group of every match with its name by position. It then drops group "0"
            // and the groups of alternatives that took no part, leaving one name and group per
            // parameter found. A parameter that appears twice is applied twice, and the later
            // value wins.
            var matchGroups = matches.Cast<Match>()
                .SelectMany(m => m.Groups.Cast<Group>().Select((g, index) => new { MatchName = OccurrenceControllerSingleton._eventSqlCaptGroups[index], MatchGroup = g }))
                .Where(mg => mg.MatchName != "0")
                .Where(mg => mg.MatchGroup.Success);
            foreach (var mg in matchGroups)
            {
                string value = mg.MatchGroup.Value;
                switch (mg.MatchName)
                {
                    case "EventTime":
                        // DateTime.Parse reads the text with the current culture.
                        net2Event.EventDateTime = DateTime.Parse(value);
                        break;
                    case "EventType":
                        // The number is cast to the enum without a range check, so an unknown code
                        // keeps its raw value.
                        net2Event.EventType = (Net2EventTypes)int.Parse(value);
                        break;
                    case "EventSubType":
                        net2Event.EventSubType = (Net2EventSubTypes)int.Parse(value);
                        break;
                    case "Address":
                        net2Event.Addrs = uint.Parse(value);
                        break;
                    case "SubAddr":
                        // byte.Parse throws for values above 255, and that exception propagates
                        // out of this method.
                        net2Event.SubAddrs = byte.Parse(value);
                        break;
                    case "CardNo":
                        net2Event.CardNumber = uint.Parse(value);
                        break;
                    case "UserID":
                        net2Event.UserId = int.Parse(value);
                        break;
                    case "Details":
                        net2Event.EventDetail = value;
                        break;
                }
            }

            // An id of zero leaves EventId as Net2DbEvent sets it.
            int nextId = sqlMsg.ExtractEventID();
            if (nextId != 0)
            {
                net2Event.EventId = nextId;
            }

            return net2Event;
        }

        /// <summary>
        /// Enqueues under the SyncRoot lock shared with ConsumeINotify and sets ConsumerTrigger
        /// while still holding it, so a consumer woken by the signal finds the item.
        /// </summary>
        public void AddNotification(Net2Event net2Event, uint channelID)
        {
            lock (((System.Collections.ICollection)_notificationQueue).SyncRoot)
            {
                _logger.DebugFormat("Queue Notification, Current size - {0}", _notificationQueue.Count);
                _notificationQueue.Enqueue(net2Event);
                ConsumerTrigger.Set();

            }
        }

        /// <summary>
        /// Same queueing and signalling as the other overloads, for plain notifications.
        /// </summary>
        public void AddNotification(Net2Notification net2Notification)
        {
            lock (((System.Collections.ICollection)_notificationQueue).SyncRoot)
            {
                _logger.DebugFormat("Queue Notification, Current size - {0}", _notificationQueue.Count);
                _notificationQueue.Enqueue(net2Notification);
                ConsumerTrigger.Set();

            }
        }

        /// <summary>
        /// Used by ConsumePersistentDbQueue for events parsed from SQL. It queues them alongside
        /// the other notification kinds in one queue.
        /// </summary>
        public void AddNotification(Net2DbEvent net2DbEvent)
        {
            lock (((System.Collections.ICollection)_notificationQueue).SyncRoot)
            {
                _logger.DebugFormat("Queue Notification, Current size - {0}", _notificationQueue.Count);
                _notificationQueue.Enqueue(net2DbEvent);
                ConsumerTrigger.Set();
            }
        }
    }
}
