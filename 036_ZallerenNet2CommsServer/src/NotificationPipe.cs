namespace Zalleren.Net2.CommsServer
{
    using Zalleren.Net2.CommsServer.DataAccess;
    using Zalleren.Net2.CommsServerUtils;
    using Zalleren.Net2.OccurrenceController;
    using Zalleren.Net2.Utils;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Class NotificationPipe.
    /// Implements the <see cref="IDisposable" />
    /// </summary>
    /// <seealso cref="IDisposable" />
    public class NotificationPipe : IDisposable
    {
        /// <summary>
        /// Queue 
        /// </summary>
        private readonly Queue<Net2Notification> _notificationQueue;

        /// <summary>
        /// Used to indicate that a notification from net2 has arrived. This is a boolean type.
        /// When false, any triggers from the database for events from net2 will be discarded by FireNotificationAction
        /// </summary>
        private volatile bool _newNet2Event;

        /// <summary>
        /// Used to indicate that a TA notification has arrived. This is a boolean type.
        /// When false, any triggers from the database for events from TA will be discarded by FireNotificationAction
        /// </summary>
        private volatile bool _newTAEvent;

        /// <summary>
        /// Used to keep callback calls serialised.
        /// </summary>
        private readonly object _callbackLock;

        /// <summary>
        /// Used to keep callback calls serialised.
        /// </summary>
        private readonly object _throttleCallbackLock;

        /// <summary>
        /// Wiat Handle for callback methods  
        /// </summary>
        public RegisteredWaitHandle _waitHandle;

        /// <summary>
        /// Used to trigger the consumption of the notifications
        /// </summary>
        private readonly AutoResetEvent _triggerConsumption;

        /// <summary>
        /// Wiat Handle for callback methods newNet2Event
        /// </summary>
        public RegisteredWaitHandle _throttleWaitHandle;

        /// <summary>
        /// Used to trigger the consumption of the notifications newNet2Event
        /// </summary>
        private readonly AutoResetEvent _triggerThrottle;

        /// <summary>
        /// Wait Handle for callback methods NewTAEvent
        /// </summary>
        public RegisteredWaitHandle _throttletimeattendanceHandle;

        /// <summary>
        /// Used to trigger the consumption of the notifications NewTAEvent
        /// </summary>
        private readonly AutoResetEvent _timeattendancethrottle;

        /// <summary>
        /// If set to false then the notification consumer system will cease to function
        /// Set to true to enable notifications to call NewNet2EventPresent
        /// </summary>
        private bool _runConsumeCallback;

        /// <summary>
        /// RasieEvent Handlers
        /// </summary>
        private Net2NotificationEventHandler _newNet2NotificationEventHandler;

        /// <summary>
        /// RasieEvent Handlers
        /// </summary>
        private Net2NotificationEventHandler _newNet2TANotificationEventHandler;

        /// <summary>
        /// The Logger    
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Occurs when [new net2 notification event].S61 Notification - POLL comms
        /// </summary>
        public event Net2NotificationEventHandler NewNet2NotificationEvent
        {
             add
            {
                Net2NotificationEventHandler previous, updated, expected;
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the value it was built from, otherwise the loop retries with the newer
                // value. This way no concurrent add or remove is lost.
                previous = _newNet2NotificationEventHandler;
                do
                {
                    expected = previous;
                    updated = (Net2NotificationEventHandler)Delegate.Combine(expected, value);
                    previous = System.Threading.Interlocked.CompareExchange<Net2NotificationEventHandler>(ref _newNet2NotificationEventHandler, updated, expected);
                } while ((object)previous != (object)expected);
            }

            remove
            {
                Net2NotificationEventHandler previous, updated, expected;
                // Same compare-and-swap loop as add; removing a handler that was never added
                // leaves the list unchanged and the loop ends after one pass.
                previous = _newNet2NotificationEventHandler;
                do
                {
                    expected = previous;
                    updated = (Net2NotificationEventHandler)Delegate.Remove(expected, value);
                    previous = System.Threading.Interlocked.CompareExchange<Net2NotificationEventHandler>(ref _newNet2NotificationEventHandler, updated, expected);
                } while ((object)previous != (object)expected);
            }

        }

        /// <summary>
        /// Occurs when [new time attendance notification event]. TA Notification 
        /// </summary>
        public event Net2NotificationEventHandler NewNet2TANotificationEvent
        {
             add
            {
                Net2NotificationEventHandler previous, updated, expected;
                previous = _newNet2TANotificationEventHandler;
                do
                {
                    expected = previous;
                    updated = (Net2NotificationEventHandler)Delegate.Combine(expected, value);
                    previous = System.Threading.Interlocked.CompareExchange<Net2NotificationEventHandler>(ref _newNet2TANotificationEventHandler, updated, expected);
                } while ((object)previous != (object)expected);
            }

            remove
            {
                Net2NotificationEventHandler previous, updated, expected;
                // Same compare-and-swap loop as the time-and-attendance add.
                previous = _newNet2TANotificationEventHandler;
                do
                {
                    expected = previous;
                    updated = (Net2NotificationEventHandler)Delegate.Remove(expected, value);
                    previous = System.Threading.Interlocked.CompareExchange<Net2NotificationEventHandler>(ref _newNet2TANotificationEventHandler, updated, expected);
                } while ((object)previous != (object)expected);
            }

        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.S61 Notification R POLL 
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            this.Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged
        /// resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            // A second Dispose call does nothing, so the events are signalled at most once.
            if (!this._disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Cleared before signalling so each woken callback sees the stop request and
                    // unregisters its handle instead of consuming.
                    this._runConsumeCallback = false;
                    this._triggerConsumption.Set();
                    // The time-and-attendance throttle is not signalled here; it stops at its next
                    // 30-second timeout, when it sees the cleared flag.
                    this._triggerThrottle.Set();
                }

                // Note disposing has been done.
                this._disposed = true;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="NotificationPipe"/> class,purpose:S61
        /// </summary>
        public NotificationPipe()
        {
            this._notificationQueue = new Queue<Net2Notification>();

            this._callbackLock = new object();
            this._throttleCallbackLock = new object();
            this._triggerConsumption = new AutoResetEvent(false); ;
            this._triggerThrottle = new AutoResetEvent(false);
            this._timeattendancethrottle = new AutoResetEvent(false);
            _logger.Debug($"Purpose: NotificationPipe to the App Server is now started.");

            //throttle for event generation notification firing only fire an event notification once every x seconds so the accumulated events are sent in one
            //batch.
            this._throttletimeattendanceHandle = ThreadPool.RegisterWaitForSingleObject(this._timeattendancethrottle, this.ThrottleNewTAEventCallback, this, 30 * 1000, false);
            // The consumer wakes every 60 seconds even without a signal, so a shutdown request is
            // noticed and any queued notifications are drained on that timeout.
            this._waitHandle = ThreadPool.RegisterWaitForSingleObject(this._triggerConsumption, this.NotificationConsumerCallback, this, 60 * 1000, false);
            // Poll notifications are coalesced: AddNotification only sets a flag, and this
            // callback sends one FIRE_POLL at most every 5 seconds, however many poll events
            // arrived in between.
            this._throttleWaitHandle = ThreadPool.RegisterWaitForSingleObject(this._triggerThrottle, this.ThrottleNewNet2EventCallback, this, 5 * 1000, false);
            // Set last, so callbacks that fire before this point see false and unregister their
            // own wait handle.
            this._runConsumeCallback = true;
        }

        /// <summary>
        /// Clears the notifications.S61 Clear Notification
        /// </summary>
        public void ClearNotifications()
        {
            // Queue access always goes through the collection's SyncRoot, the same lock used by
            // the enqueue and dequeue paths.
            lock (((System.Collections.ICollection)this._notificationQueue).SyncRoot)
            {
                this._notificationQueue.Clear();
            }
        }

        /// <summary>
        /// Callbacks to throttle the event generation .S61
        /// If set to false then the notification consumer system will cease to function
        /// </summary>
        /// <param name="state">Only fire an event notification once every x seconds so the accumulated events are sent in one batch.</param>
        /// <param name="timedOut">If true trigger the event for net2 event.</param>
        private void ThrottleNewNet2EventCallback(object state, bool timedOut)
        {
            var notificationPipe = (NotificationPipe)state;

            // Serialises poll throttle runs, so at most one batched poll notification is raised at
            // a time.
            lock (this._throttleCallbackLock)
            {
                if (!notificationPipe._runConsumeCallback)
                {
                    if (notificationPipe._throttleWaitHandle != null)
                    {
                        // Stop the thread callback. Notification Pipe is shutting down...
                        notificationPipe._throttleWaitHandle.Unregister(null);
                        // The return sits inside the null check; with a null handle the callback
                        // falls through and ends without raising anything.
                        return;
                    }
                }
                else
                {
                    // Start.. New Net2EventPresent.
                    if (notificationPipe._newNet2Event)
                    {
                        // Set back to false to avoid any race conditions with FireNotificationAction
                        notificationPipe._newNet2Event = false;

                        // The batched notification carries only its type and the current time; the
                        // subscriber is expected to read the stored events itself.
                        notificationPipe.RaiseNet2EventPresentEvent(new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_FIRE_POLL) { EventDateTime = DateTime.Now });
                    }
                }
            }

        }

        /// <summary>
        /// Callbacks to throttle the event generation.S61 
        /// If set to false then the notification consumer system will cease to function
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="timedOut">If true trigger the event for TA event.</param>
        private void ThrottleNewTAEventCallback(object state, bool timedOut)
        {
            var notificationPipe = (NotificationPipe)state;
            // This callback locks on its registered wait handle, not on a dedicated lock object
            // like the other two callbacks.
            lock (this._throttletimeattendanceHandle)
            {
                if (!notificationPipe._runConsumeCallback)
                {
                    if (notificationPipe._throttletimeattendanceHandle != null)
                    {
                        // Stop the thread callback. Notification Pipe is shutting down...
                        notificationPipe._throttletimeattendanceHandle.Unregister(null);
                        return;
                    }
                }
                else
                {
                    // Start.. New  NewNet2EventPresent.
                    if (notificationPipe._newTAEvent)
                    {
                        // Set back to false to avoid any race conditions with FireNotificationAction
                        notificationPipe._newTAEvent = false;

                        notificationPipe.RaiseNet2TAEventPresentEvent(new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA) { EventDateTime = DateTime.Now });
                    }
                }
            }

        }

        /// <summary>
        /// Notification Consumer Thread Callback
        /// The other part of the producer consumer pattern.S61,Executes events from the queue until a shutdown signal is received or the queue is empty
        /// </summary>
        /// <param name="state">The state of the callback object being this NotificationPipe.</param>
        /// <param name="timedOut">If set to <c>true</c> [timed out]. Only used for periodic wakes not real notifications</param>
        private void NotificationConsumerCallback(object state, bool timedOut)
        {
            // Serialises consumer runs: a signal and a timeout can overlap, and only one pass may
            // drain the queue so notifications keep their order.
            lock (this._callbackLock)
            {
                var notificationPipe = (NotificationPipe)state;

                if (!notificationPipe._runConsumeCallback)
                {
                    if (notificationPipe._waitHandle != null)
                    {
                        // Stop the thread callback. Notification Pipe is shutting down...
                        notificationPipe._waitHandle.Unregister(null);
                        return;
                    }
                }
                else if (notificationPipe._notificationQueue.Count > 0)
                {
                    try
                    {
                        // Count is read outside the queue lock; only the Dequeue itself is locked,
                        // so a concurrent Clear can empty the queue between the check and the
                        // dequeue.
                        while ((notificationPipe._notificationQueue.Count > 0) && notificationPipe._runConsumeCallback)
                        {
                            Net2Notification net2Notification;
                            lock (((System.Collections.ICollection)notificationPipe._notificationQueue).SyncRoot)
                            {
                                // Dequeue throws InvalidOperationException on an empty queue,
                                // which is caught below and ends this pass; the remaining items
                                // wait for the next signal or timeout.
                                net2Notification = notificationPipe._notificationQueue.Dequeue();
                            }

                            // Consume the notification
                            notificationPipe.RaiseNet2EventPresentEvent(net2Notification);
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        _logger.Warn("NotificationPipe.NotificationConsumerCallback: i.e. the consumer thread has crashed", exception);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error("NotificationPipe.NotificationConsumerCallback", exception);
                    }
                }
            }
        }

        /// <summary>
        /// Http notification   
        /// </summary>
        /// <param name="net2Event">The net2 event.</param>
        /// <param name="channelID">The channel identifier.</param>
        /// <param name="NotificationAdded">Out Notification Added Success Parameter.S61 net2 riase event to application server</param>
        public void AddNotification(Net2Event net2Event, uint channelID, out bool NotificationAdded)
        {
            _logger.Debug($"AddNotification is called");
            // Attempts to write the Net2Event to DB, responds with true on success.
            if (Net2EventDAO.WriteEventToDB(net2Event))
            {
                Net2Notification net2Notification = CreateNotification(net2Event);
                var m_type = net2Notification.NotificationType;
                // Poll and time-and-attendance events only set a flag for their throttle callback,
                // so many events become one notification. All other types are queued and sent one
                // by one.
                if (m_type == NOTIFICATION_TYPE.NOTIFICATION_TYPE_FIRE_POLL)
                {
                    this._newNet2Event = true;
                }
                else if (m_type == NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA)
                {
                    this._newTAEvent = true;
                }
                else
                {
                    net2Notification.CommsChannelID = channelID;
                    _logger.Debug($"Notification is Being added and will be processed by the pipe, command {m_type} is now being added to the notification pipe queue, firing a notification when pipe is processed");

                    // Add the Net2Notification to the queue
                    lock (((System.Collections.ICollection)this._notificationQueue).SyncRoot)
                    {
                        this._notificationQueue.Enqueue(net2Notification);
                        _logger.Debug($"Notification is In a queue, command {m_type} is now being added to the notification pipe queue, firing a notification when pipe is processed");
                        this._triggerConsumption.Set();
                    }
                }

                // True whenever the database write succeeded, including when the event was only
                // flagged for a later batch.
                NotificationAdded = true;
                return;
            }

            NotificationAdded = false;
        }

        /// <summary>
        /// Http notification
        /// </summary>
        /// <param name="net2Event">The net2 event.</param>
        /// <param name="channelID">The channel identifier.S61 ,purpose: its an notification from POLL device to application sever if new event data is present on confirming channel</param>
        public void AddNotification(Net2Event net2Event, uint channelID)
        {
            _logger.Debug($"AddNotification is called");
            // Attempts to write the Net2Event to DB, responds with true on success.
            if (Net2EventDAO.WriteEventToDB(net2Event))
            {
                Net2Notification net2Notification = CreateNotification(net2Event);

                // As in the overload above, a TA notification is flagged for the TA throttle
                // rather than queued, so it is raised through the TA event.
                if (net2Notification.NotificationType != NOTIFICATION_TYPE.NOTIFICATION_TYPE_FIRE_POLL && net2Notification.NotificationType != NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA)
                {
                    net2Notification.CommsChannelID = channelID;
                    _logger.Debug("Notification is being added and will be processed by the pipe");
                    // Add the Net2Notification to the queue
                    lock (((System.Collections.ICollection)this._notificationQueue).SyncRoot)
                    {
                        _logger.Debug($"Notification is In a queue, command ({net2Notification.EventSubType}) is now being added to the notification pipe queue, firing a notification when pipe is processed");
                        this._notificationQueue.Enqueue(net2Notification);
                        this._triggerConsumption.Set();
                    }
                }
                else if (net2Notification.NotificationType == NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA)
                {
                    this._newTAEvent = true;
                }
                else
                {
                    this._newNet2Event = true;
                }
            }
        }

        /// <summary>
        /// Adds a Net2Notification to the queue.  Internal use only for after calling the OccurrenceController
        /// </summary>
        /// <param name="net2Notification">The Net2 notification.</param>S61, notification is collected in QEvent from  OccurrenceControllerEvents and gets stored in database and it inturn
        /// calls Addnotification for app server
        /// <exception cref="ArgumentNullException" accessor="set">net2Notification is null.</exception>
        public void AddNotification(Net2Notification net2Notification)
        {
            if (net2Notification == null)
            {
                throw new ArgumentNullException("net2Notification");
            }

            //Performs Transaction AntiPassBack and Location AntiPassBack Functions before enqueueing the notification
            OccurrenceControllerSingleton.Instance.AddNotification(net2Notification);

            _logger.Debug($"AddNotification is called");
            _logger.Debug("Notification is being added and will be processed by the pipe");

            // Add the Net2Notification to the queue
            lock (((System.Collections.ICollection)this._notificationQueue).SyncRoot)
            {
                _logger.Debug($"Notification is In a queue, command ({net2Notification.EventSubType}) is now being added to the notification pipe queue, firing a notification when pipe is processed");
                this._notificationQueue.Enqueue(net2Notification);
                this._triggerConsumption.Set();
            }
        }

        /// <summary>
        /// Raises the occurrence present on TCP.
        /// </summary>S61,call backs event and serice interface implemanted commsservice get triggered
        /// <param name="net2Notification">The net2 notification.</param>
        /// <exception cref="ArgumentNullException" accessor="set">net2Notification is null.</exception>
        private void RaiseNet2EventPresentEvent(Net2Notification net2Notification)
        {
            if (net2Notification == null)
            {
                throw new ArgumentNullException("net2Notification");
            }

            // The handler is copied to a local first, so a concurrent unsubscribe between the null
            // check and the call cannot cause a null invocation.
            Net2NotificationEventHandler eventHandler = this._newNet2NotificationEventHandler;
            if (eventHandler != null)
            {
                eventHandler(this, new Net2NotificationEventArgs(net2Notification));
            }
            else
            {
                _logger.Info($"NotificationPipe->RaiseNet2EventPresentEvent: Notification Triggered But Not Consumed In Any Way:(i.e. no web, sql, sharing and polling server is running.)Web Server is Not Subscribed For Event updates");
            }
        }

        /// <summary>
        /// Raises the occurrence present on time and attendance.
        /// </summary>
        /// <param name="net2Notification">The net2 notification.</param>
        /// <exception cref="ArgumentNullException" accessor="set">net2Notification is null.</exception>
        private void RaiseNet2TAEventPresentEvent(Net2Notification net2Notification)
        {
            if (net2Notification == null)
            {
                throw new ArgumentNullException("net2Notification");
            }

            Net2NotificationEventHandler eventHandler = this._newNet2TANotificationEventHandler;
            if (eventHandler != null)
            {
                // This invokes the field again rather than the local copy taken above, so a
                // concurrent unsubscribe between the check and the call can leave it null.
                this._newNet2TANotificationEventHandler(this, new Net2NotificationEventArgs(net2Notification));
            }
            else
            {
                _logger.Info($"TA Notification Triggered But Not Consumed In Any Way:(i.e. no Web and middle tier Server is running.)");
            }
        }

        /// <summary>
        ///  If triggers are set on way of database for a notification to come to App server,S61 notification type is set and it is collected in queue
        /// </summary>
        /// <param name="net2Event">The net2 event.</param>
        /// <returns>Net2Notification.</returns>
        /// <exception cref="ArgumentNullException" accessor="set">net2Event is null.</exception>
        private static Net2Notification CreateNotification(Net2Event net2Event)
        {
            if (net2Event == null)
            {
                throw new ArgumentNullException("net2Event");
            }

            // Default for event types matched by no case or range below; such events leave as
            // FIRE_POLL and are batched by the poll throttle.
            var net2Notification = new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_FIRE_POLL);

            _logger.InfoFormat("NotificationPipe->new Net2EventPresent: Net2EventTypes.N_SETTINGS_CHANGED:  {0}", net2Event.EventType);

            // Wanted to keep this fast (even if its a pain) due to the rate things could eventually come in at....
            switch (net2Event.EventType)
            {
                case Net2EventTypes.NET2_EVTYP_N_SETTINGS_CHANGED:
                    // Settings and user changes are sent as POLL with the COMMS_ event type in
                    // place of the N_ one and the card number forced to 0.
                    return new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_POLL) { EventType = (int)Net2EventTypes.NET2_EVTYP_COMMS_SETTINGS_CHANGED, EventSubType = net2Event.EventSubType, CardNumber = 0, Addrs = net2Event.Addrs, SubAddrs = net2Event.SubAddrs };
                case Net2EventTypes.NET2_EVTYP_N_USERS_CHANGED:
                    return new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_POLL) { EventType = (int)Net2EventTypes.NET2_EVTYP_COMMS_USERS_CHANGED, EventSubType = net2Event.EventSubType, CardNumber = 0, Addrs = net2Event.Addrs, SubAddrs = net2Event.SubAddrs };
                case Net2EventTypes.NET2_EVTYP_COMMS_EVENT_COLLECTED:
                    // A collected event is sent with event type 0; its subtype, card and addresses
                    // are kept.
                    return new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_POLL) { EventType = 0, EventSubType = net2Event.EventSubType, CardNumber = net2Event.CardNumber, Addrs = net2Event.Addrs, SubAddrs = net2Event.SubAddrs };
                case Net2EventTypes.NET2_EVTYP_TIMEATTENDANCE:
                    // A TA notification carries no event data, only its type, so AddNotification
                    // will route it to the TA batch.
                    return new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA);
                case Net2EventTypes.NET2_EVTYP_AW_ENTER:
                case Net2EventTypes.NET2_EVTYP_AW_EXIT:
                case Net2EventTypes.NET2_EVTYP_AW_ENTER_DENIED:
                case Net2EventTypes.NET2_EVTYP_AW_EXIT_DENIED:
                    return new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_TA_AW);
            }

            // Device status requires both an event type in the device range (or DEVICE_EVENT) and
            // a subtype between PENDINGCONFIGURE and QUARANTINED. Subtypes outside that range fall
            // through to the door check.
            if (((net2Event.EventType >= Net2EventTypes.NET2_EVTYP_DEVICE_GENERAL_INFORMATION && net2Event.EventType <= Net2EventTypes.NET2_EVTYP_OTHER) ||
                 net2Event.EventType == Net2EventTypes.NET2_EVTYP_DEVICE_EVENT) &&
                (int)net2Event.EventSubType >= (int)Net2EventTypes.NET2_EVTYP_SUP_PENDINGCONFIGURE && (int)net2Event.EventSubType <= (int)Net2EventTypes.NET2_EVTYP_SUP_QUARANTINED)
            {
                // Device status event
                net2Notification = new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_DEVICE_EVENT);
            }
            else if ((net2Event.EventType >= Net2EventTypes.NET2_EVTYP_NONE && net2Event.EventType <= Net2EventTypes.NET2_EVTYP_COMMS_END_GRANTED) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_DOOR_ALARM_EVENT) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_LATCH_CHANGE) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_LOGGER) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_EACTL_EXIT) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_REQUEST_TO_EXIT) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_IPD_CARD_READ) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_IPU_CARD_READ) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_COMMS_WHITE_METAL_READ) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_ORIGIN) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_ALARM) ||
                (net2Event.EventType == Net2EventTypes.NET2_EVTYP_ALARM_CLOSED))
            {
                // Door event i.e. accept or reject
                net2Notification = new Net2Notification(NOTIFICATION_TYPE.NOTIFICATION_TYPE_DOOR_EVENT) { EventDateTime = net2Event.EventDateTime };
            }

            // The fields are copied after the type is chosen, so device, door and default
            // notifications all carry the event's type, subtype, card and addresses. Only door
            // events also get the event's own timestamp.
            net2Notification.EventType = (int)net2Event.EventType;
            net2Notification.EventSubType = net2Event.EventSubType;
            net2Notification.CardNumber = net2Event.CardNumber;
            net2Notification.Addrs = net2Event.Addrs;
            net2Notification.SubAddrs = net2Event.SubAddrs;

            return net2Notification;
        }

        private bool _disposed;

    }
}
