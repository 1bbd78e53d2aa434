/*
 * Checks card events against the database, sets up a new channel's state, and carries the
 * fire-alarm and anti-passback events. For a card event, CheckHealerMessagesRequired calls
 * IsUserPermittedThroughDoor, which runs two stored procedures in turn; when that returns true, a
 * healer work item is queued on the thread pool. Invalid-PIN events are written through a further
 * stored procedure. The protected constructor leaves the channel not active with detection
 * requested, and builds the regexes, message collections, buffer and error state machine that
 * derived channels share. Both events use lock-free subscription and raise methods that log when
 * no one is subscribed, and static helpers classify events and function codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using System.Data.SqlClient;
using System.Threading;
using log4net;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.Language;
using Zalleren.Net2.Telemetry;
using Zalleren.Services.Notifications;
using Zalleren.Net2.BusinessFunctionality;
using Zalleren.Net2.TelbenorReaderComms;


namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Abstract base class implementing all the common functionality across IChannel types
    /// </summary>
    public abstract partial class CommsChannel : ICommsChannel, IDisposable
    {
        /// <summary>
        /// Command-confirmed subtypes return at once. For any other event, the card is checked
        /// through IsUserPermittedThroughDoor, and only a true result leads to the warning and the
        /// queued work item. Queuing on the thread pool keeps the database fix off the calling
        /// thread.
        /// </summary>
        private void CheckHealerMessagesRequired(Net2Event net2Event)
        {
            string message = default;
            if (net2Event.EventSubType == CommsServerUtils.EventSubTypes.CommandConfirmed)
            {
                // not interested in command confirmed events
                return;
            }

            // A database error inside the check is logged there and yields false, so no work item
            // is queued in that case.
            bool permitted = IsUserPermittedThroughDoor(net2Event.EventTypeAsInt, net2Event.CardNumber, net2Event.Addrs, net2Event.SubAddrs, net2Event.EventDateTime);

            if (permitted)
            {
                message = $"Card no {net2Event.CardNumber} is not allowed access through the door";
                _logger.Warn($"{message}. Not sending healer message.");
                ThreadPool.QueueUserWorkItem(SendACUHealerMessagesThreadWorker, net2Event);
            }
        }

        /// <summary>
        /// Works in two steps. p_NET2_GetGroupMask maps card, ACU, sub-address and event type to a
        /// group id, then p_NET2_GetAccessAllowed checks that group against the ACU, sub-address
        /// and timestamp. Any exception is logged and swallowed, so the caller sees false for both
        /// a denial and a failure.
        /// </summary>
        public bool IsUserPermittedThroughDoor(int eventType, uint cardNo, uint acuSerialNumber, uint acuSubAddress, DateTime dateTime)
        {
            bool result = false;
            int groupId = 0;

            try
            {
                const string getGroupMask = "p_NET2_GetGroupMask";
                // The uint arguments are cast to int in an unchecked context by default, so a
                // value above int.MaxValue arrives as negative; for example 3000000000 becomes
                // -1294967296.
                var getGroupMaskParams = new SqlParameter[]
                {
                   new SqlParameter("@PrmACUID", (int)acuSerialNumber),
                   new SqlParameter("@PrmSubAddr", (int)acuSubAddress),
                   new SqlParameter("@PrmCardNo", (int)cardNo),
                   new SqlParameter("@PrmEventType", eventType)
                };

                DataSet userData = DataProvider.GetDataSet(getGroupMask, getGroupMaskParams);

                // Only exactly one row yields a group id. Zero or several rows leave groupId at 0,
                // which skips the second query and returns false.
                if (userData.Tables[0].Rows.Count == 1)
                {
                    groupId = Convert.ToInt32(userData.Tables[0].Rows[0][Constants.GroupIdColumn]);
                }

                // The first data set is released before the second query runs; the group id has
                // already been copied out of it.
                userData.Clear();
                userData.Dispose();

                if (groupId != 0)
                {
                    const string getAccessAllowed = "p_NET2_GetAccessAllowed";
                    var accessAllowedParams = new SqlParameter[]
                    {
                        new SqlParameter("@PrmGroupID",  SqlDbType.Int)
                        {
                            Value = (uint)groupId
                        },
                        new SqlParameter("@PrmACUID",  SqlDbType.Int)
                        {
                            Value = acuSerialNumber
                        },
                        new SqlParameter("@PrmSubAddr",  SqlDbType.Int)
                        {
                            Value = acuSubAddress
                        },
                        new SqlParameter("@PrmTimeStamp",  SqlDbType.DateTime)
                        {
                            Value = dateTime
                        },
                    };

                    DataSet accessAllowed = DataProvider.GetDataSet(getAccessAllowed, accessAllowedParams);

                    // Reads the flag from the first row only. If the procedure returns no rows,
                    // Rows[0] throws, the catch below logs it, and result stays false.
                    result = Convert.ToBoolean(accessAllowed.Tables[0].Rows[0][Constants.AccessAllowedColumn]);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Thread-pool callback whose state object is the Net2Event queued by
        /// CheckHealerMessagesRequired, which is why the cast holds for that caller. The event's
        /// ACU address and card number go to the healer data access.
        /// </summary>
        private void SendACUHealerMessagesThreadWorker(object net2Event)
        {
            Net2Event evt = (Net2Event)net2Event;
            DataAccess.ACUHealerDAO.FixUserRecord(evt.Addrs, evt.CardNumber);
        }

        /// <summary>
        /// Record for the card whether this event is an invalid pin entry
        /// </summary>
        private static void CheckInvalidPINEntries(Net2Event net2event)
        {
            const string sprocName = "p_NET2_ValidPIN_ProcessInSequence";

            // @Entering is 1 only for InvalidPinEntered and 0 for every other event passed in, so
            // the same procedure receives each of the card's events with a marker saying which
            // ones are invalid PIN entries.
            SqlParameter[] parameters = new SqlParameter[]
                    {
                        new SqlParameter("@CardNumber", SqlDbType.Int)
                        {
                            Value = net2event.CardNumber
                        },
                        new SqlParameter("@Entering", SqlDbType.Int)
                        {
                            Value = (net2event.EventType == Net2EventTypes.InvalidPinEntered) ? 1 : 0
                        }
                    };
            
            DataProvider.ExecuteNonQuery(sprocName, parameters);
        }

        /// <summary>
        /// Stops the channel on a background thread
        /// </summary>
        protected void RequestWorkerThreadStop()
        {
            // Closing runs on its own thread so the caller does not block, and IsBackground means
            // this thread will not keep the process alive. A second call replaces the stored
            // reference with a new thread.
            _closeChannelThread = new Thread(StopChannelWorker) { IsBackground = true };
            _closeChannelThread.Start();
        }
        
        /// <summary>
        /// Name property common to all port types (Com Port or TCP Port regardless of ACU
        /// type)
        /// </summary>
        public string Name
        {
            get { return _portSettings.Name; }
        }

        #region Constructors

        /// <summary>
        /// Constructor to be called from inheriting class constructors (initialises stuff
        /// independent of the specific physical channel type)
        /// </summary>
        protected CommsChannel()
        {
            // A new channel starts not active, with the detect flag already set.
            _status = CommsChannelStatus.NotActive;
            _detectRequested = true;
            // Both patterns are compiled once per channel instance, trading construction time for
            // faster repeated matching.
            _eventEnvelopeRegex = new Regex(Constants.EventEnvelopePattern, RegexOptions.Compiled);
            _eventsRegex = new Regex(Constants.EventsPattern, RegexOptions.Compiled);
            _pendingMessages = new Net2Messages();
            _urgentMessages = new Net2Messages();
            _eventNotificationPipe = new NotificationPipe();
            _associatedACUs = new ACUs();
            // Ticks are 100-nanosecond units, so the poll due time starts at the current moment in
            // those units.
            _nextPollDueAtTickCount = DateTime.Now.Ticks;
            _pollingInterleavePeriod = Settings.PollingInterleavePeriod;
            // StrictParse is turned on only for the poll message collection; the pending, urgent
            // and received collections keep their defaults.
            _pollMessages = new Net2Messages { StrictParse = true };
            _net2ReceievedMessages = new Net2Messages();
            // The encoded poll message is built once here and kept for reuse instead of being
            // rebuilt for each poll.
            POLL_MESSAGE_ARRAY = new Net2Message(FunctionCodes.Poll).Message;
            _inBuffer = new byte[Constants.InBufferSize];
            _errorStateMachine = new ChannelErrorStateMachine();
        }

        #endregion // Constructors

        #region Firmware update files
        /// <summary>Logger instance</summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>List of firmware update file information</summary>
        protected static readonly IDictionary<DeviceSignatureEnum, FirmwareUpdateFile> FirmwareFiles =
            new Dictionary<DeviceSignatureEnum, FirmwareUpdateFile>
            {
                { DeviceSignatureEnum.Lift, new FirmwareUpdateFile(DeviceSignatureEnum.Lift) },
                { DeviceSignatureEnum.Plus, new FirmwareUpdateFile(DeviceSignatureEnum.Plus) },
                { DeviceSignatureEnum.Minus, new FirmwareUpdateFile(DeviceSignatureEnum.Minus) },
                { DeviceSignatureEnum.Gateway, new FirmwareUpdateFile(DeviceSignatureEnum.Gateway) },
                { DeviceSignatureEnum.Rosslare, new FirmwareUpdateFile(DeviceSignatureEnum.Rosslare) },
            };
        #endregion Firmware update files

        #region Nested Types 

        /// <summary>
        /// Simple struct used in Firmware Update
        /// </summary>
        public struct AcuInDownloadMode
        {
            public uint serialNumber;
            public DeviceType acuType;
        }

        #endregion // Nested Types

        #region >>>>>>>>>>>>>>>>>>>>>>>>>> Events

        // Backing fields of FireAlarmEvent and AntiPassbackEvent.
        private Net2EventHandler _fireAlarmEvent;
        private Net2EventHandler _antiPassbackEvent;

        /// <summary>
        /// Event fire when a fire alarm is detected
        /// </summary>
        public event Net2EventHandler FireAlarmEvent
        {
            // Lock-free add: read the delegate, combine it with the new handler, and let
            // CompareExchange store the result only if the field still holds the value read.
            // Otherwise the loop retries with the value CompareExchange returned. For example, if
            // two threads subscribe at once, the loser's exchange fails, it recombines onto the
            // winner's delegate, and neither subscriber is lost.
            add
            {
                Net2EventHandler oldHandler;
                Net2EventHandler currentHandler = _fireAlarmEvent;
                do
                {
                    oldHandler = currentHandler;
                    Net2EventHandler newHandler = (Net2EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _fireAlarmEvent, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
            // Same retry loop for removal. Removing a handler that is not subscribed leaves the
            // list unchanged, and removing the last one stores null in the field.
            remove
            {
                Net2EventHandler oldHandler;
                Net2EventHandler currentHandler = _fireAlarmEvent;
                do
                {
                    oldHandler = currentHandler;
                    Net2EventHandler newHandler = (Net2EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _fireAlarmEvent, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
        }

        private void RaiseFireAlarmEvent(Net2Event n2Event)
        {
            // Copying the field to a local first means a concurrent unsubscribe that nulls the
            // field cannot cause a null call between the check and the invoke.
            Net2EventHandler handler = _fireAlarmEvent;
            if (handler != null)
            {
                handler(this, new Net2EventArgs(n2Event));
            }
            else
            {
                // With no subscribers this method only writes an info log line; it does not queue
                // or retry the event itself.
                _logger.Info("!! - RaiseFireAlarmEvent, no subscribers, storing but not broadcasting event");
            }
        }

        /// <summary>
        /// Event fired when an anti-passback is generated on a door
        /// </summary>
        public event Net2EventHandler AntiPassbackEvent
        {
            // Same compare-exchange pattern as FireAlarmEvent, applied to _antiPassbackEvent.
            add
            {
                Net2EventHandler oldHandler;
                Net2EventHandler currentHandler = _antiPassbackEvent;
                do
                {
                    oldHandler = currentHandler;
                    Net2EventHandler newHandler = (Net2EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _antiPassbackEvent, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
            remove
            {
                Net2EventHandler oldHandler;
                Net2EventHandler currentHandler = _antiPassbackEvent;
                do
                {
                    oldHandler = currentHandler;
                    Net2EventHandler newHandler = (Net2EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _antiPassbackEvent, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
        }

        private void RaiseAntiPassbackEvent(Net2Event n2Event)
        {
            // Local copy for the same reason as in RaiseFireAlarmEvent.
            Net2EventHandler handler = _antiPassbackEvent;
            if (handler != null)
            {
                handler(this, new Net2EventArgs(n2Event));
            }
            else
            {
                _logger.Info("!! - RaiseAntiPassbackEvent, no subscribers, storing but not broadcasting event");
            }
        }

        /// <summary>
        /// After the excluded types, the result is true for DeniedAccessForPassback. It is also
        /// true for a type from AccessDeniedInvalidToken to AccessDeniedInvalidTime, or
        /// FirePassDenied, whose subtype lies from AntiPassbackBarredForReaderZoning to
        /// OutOfAntiPassbackArea. These range checks depend on the numeric order of both enums. For
        /// example, AccessDeniedInvalidToken with subtype OutOfAntiPassbackArea gives true, while
        /// the same type with a subtype outside that range gives false.
        /// </summary>
        private static bool IsAntiPassback(Net2Event net2Event)
        {
            bool result = false;
            Net2EventTypes eventType = net2Event.EventType;

            // Listed types return false before the range test below is reached.
            switch (eventType)
            {
                // These events never describe an anti-passback
                case Net2EventTypes.AccessViaDoor:
                case Net2EventTypes.RequestToExitFromApbMaster:
                case Net2EventTypes.RequestToExitNoAPBGranted:
                case Net2EventTypes.DoorOpened:
                case Net2EventTypes.DoorClosed:
                    return false;
            }

            if (net2Event.EventType == Net2EventTypes.DeniedAccessForPassback ||
                (((net2Event.EventType >= Net2EventTypes.AccessDeniedInvalidToken && net2Event.EventType <= Net2EventTypes.AccessDeniedInvalidTime) || net2Event.EventType == Net2EventTypes.FirePassDenied) &&
                 (net2Event.EventSubType >= CommsServerUtils.EventSubTypes.AntiPassbackBarredForReaderZoning && net2Event.EventSubType <= CommsServerUtils.EventSubTypes.OutOfAntiPassbackArea)))
            {
                result = true;
            }

            return result;
        }

        #endregion // Events

        #region Functions


        /// <summary>
        /// The listed codes return false and every other code returns true, so a newly added
        /// function code counts as encrypted unless it is added to this list.
        /// </summary>
        private bool IsEncryptedFunctionCode(FunctionCodes function)
        {
            switch (function)
            {
                case FunctionCodes.Poll:
                case FunctionCodes.Acknowledge:
                case FunctionCodes.NotAcknowledge:
                case FunctionCodes.PollEvent:
                case FunctionCodes.EventPollRequestHasTrafficToSend:
                case FunctionCodes.EventPollRequestHasNoTrafficToSend:
                case FunctionCodes.RemotePasswordChallenge:
                case FunctionCodes.RemotePasswordAccepted:
                case FunctionCodes.RemotePasswordDenied:
                case FunctionCodes.RemoteFirmwareDownloadTransferRecovery:
                case FunctionCodes.AlarmNonContiguousDateTime:
                case FunctionCodes.AlarmNonContiguous:
                case FunctionCodes.FirmwareUpdateResponseStart:
                case FunctionCodes.FirmwareUpdateResponseEnd:
                case FunctionCodes.FirmwareNackOutOfStepSetDownloadBlock:
                case FunctionCodes.FirmwareNackInvalidFirmwareVersion:
                case FunctionCodes.Detect:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// The base class returns false for every ACU; derived channel types can override it per
        /// device.
        /// </summary>
        protected virtual bool IsEncryptionRequiredByDevice(ACU acu)
        {
            return false;
        }


        #endregion // Functions
    }
}
