/*
 * Holds the process-wide list of active interests and screens incoming notifications against it
 * before anything is distributed. A single lazily created instance is shared through Instance, and
 * callers add or remove interests under a lock. ThrottleNotifyQueue drains the pending
 * notifications and matches each one against a snapshot of the list. At most one event is raised
 * for a notification, however many interests match it.
 */
using System;
using System.Collections.Generic;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.OccurrenceController
{
    public class OccurrenceThrottle
    {
        /// <summary>
        /// Subscribers receive each notification that matches at least one interest; the subscriber
        /// is expected to work out all the recipients itself.
        /// </summary>
        public EventHandler<Net2NotifyInterestEventArgs> EventOfInterestHandler;

        private readonly List<Net2NotifyInterest> _iNet2EventInterest = new List<Net2NotifyInterest>();
        private readonly object _interestLock = new object();

        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private static OccurrenceThrottle instance;
        private static readonly object _instanceCreationLock = new object();

        public static OccurrenceThrottle Instance
        {
            get
            {
                // The lock makes the null check and creation atomic, so concurrent first calls
                // share one instance.
                lock (_instanceCreationLock)
                {
                    if (instance == null)
                    {
                        instance = new OccurrenceThrottle();
                    }
                    return instance;
                }
            }
        }

        public void AddInterest(Net2NotifyInterest newInterest)
        {
            try
            {
                lock (_interestLock)
                {
                    _iNet2EventInterest.Add(newInterest);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public void RemoveInterest(Net2NotifyInterest oldInterest)
        {
            try
            {
                lock (_interestLock)
                {
                    // List.Remove drops only the first equal entry, so an interest added twice
                    // stays listed once more.
                    _iNet2EventInterest.Remove(oldInterest);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public OccurrenceThrottle()
        {
        }

        public void ThrottleNotifyQueue()
        {
            try
            {
                foreach (var notify in OccurrenceControllerSingleton.ConsumeINotify())
                {
                    List<Net2NotifyInterest> interests;
                    lock (_interestLock)
                    {
                        // Matching runs on a copy, so interests can be added or removed while
                        // handlers run.
                        interests = new List<Net2NotifyInterest>(_iNet2EventInterest);
                    }
                    foreach (var interest in interests)
                    {
                        if (!interest.OccurrenceExists(notify))
                        {
                            continue;
                        }

                        if (EventOfInterestHandler != null)
                        {
                            // Break after the first match keeps each notification to one event. If
                            // no handler is attached, nothing is raised and every interest is
                            // still checked.
                            EventOfInterestHandler(this, new Net2NotifyInterestEventArgs(notify));
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the whole drain, so notifications not yet reached wait until
                // the next call.
                _logger.Error(ex);
            }
        }
    }
}
