/*
 * Part of the Nanos collection, a dictionary from 64-bit MAC address to INano, together with part
 * of its nested Nano class. The collection side reacts to unusual Net2 events with log entries,
 * stored-procedure calls, notifications or bank-erase flags, and deletes cards on a reader. It
 * also has two worker callbacks: one asks every reader to update its real-time clock, the other
 * turns database battery rows into events. The Nano side holds per-reader state: constructors that
 * need a 13-byte system ID, and firmware flags read lazily from the database. It also keeps
 * device-type sleep settings, air channel binding and a status-change event whose handlers can be
 * added and removed without a lock.
 */
namespace Zalleren.Net2.AirCommsServer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Threading;

    using log4net;

    using Zalleren.Net2.CommsServer;
    using Zalleren.Net2.CommsServer.Exceptions;
    using Zalleren.Net2.CommsServerUtils;
    using Zalleren.Net2.Utils;

    public sealed partial class Nanos : Dictionary<UInt64, INano>, INanos
    {
        #region Constructors
        static Nanos()
        {
            // Scales the registry wake interval by 15 to get the asleep countdown limit; for
            // example, an interval of 60 gives 900.
            EasyproxNanoAsleepCountdownMaximum = (uint)(Nano.GetScheduledWakeIntervalFromRegistry() * 15);
        }
        #endregion

        /// <summary>
        /// Event types not listed in the switch fall through with no action, so only these cases
        /// have side effects beyond normal event handling.
        /// </summary>
        private void ProcessAnyUnusualEvents(Net2Event net2Event)
        {
            switch (net2Event.EventType)
            {
                case Utils.Net2EventTypes.UNAUTHORISED_NODE_DETECTED:
                    _logger.InfoFormat("A new reader is installed with serial number {0}.  A system administrator can now bind it to a system.", net2Event.Addrs);
                    // Puts the reader's serial number into the installer table, so an
                    // administrator can then bind the newly seen reader.
                    DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, @"usp_AddReaderToInstallerTable {0}", net2Event.Addrs));
                    break;
                case Utils.Net2EventTypes.UNAUTHORISED_NODE_CHANGED_SERIAL_NUMBER:
                    _logger.InfoFormat("An authorised reader had it's serial number changed (probably replaced).  {0} is a new reader installed in a system.", net2Event.Addrs);
                    DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, @"usp_AddReaderToInstallerTable {0}", net2Event.Addrs));
                    break;
                case Utils.Net2EventTypes.UNAUTHORIZED_CARD_FOUND:
                    _logger.InfoFormat("Card {0} presented at an unauthorised door.", net2Event.CardNumber);
                    // Builds a STATUS notification rather than an event notification, with
                    // EventType forced to 0 and the subtype, card number, address and sub-address
                    // copied from the incoming event.
                    Net2Notification notification = new Net2Notification(NOTIFICATION_TYPE.STATUS)
                    {
                        EventType = 0,
                        EventSubType = net2Event.EventSubType,
                        CardNumber = net2Event.CardNumber,
                        Addrs = net2Event.Addrs,
                        SubAddrs = net2Event.SubAddrs
                    };
                    RaiseNet2EventNotificationEvent(notification);
                    break;
                case Utils.Net2EventTypes.COMMUNICATION_STOPPED:
                    Console.WriteLine("Communications stopped : " + net2Event.Addrs);
                    // Subtype 3 is logged as communications starting and any other subtype as
                    // stopping, but both paths run the same logged-table procedure.
                    _logger.InfoFormat((int)net2Event.EventSubType == 3 ? "Communications started with {0}" : "Communications stopped with {0}", net2Event.Addrs);
                    DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, @"usp_AddReaderToLoggedTable {0}", net2Event.Addrs));
                    break;
                case Utils.Net2EventTypes.INVALID_PIN_ATTEMPTS:
                case Utils.Net2EventTypes.INVALID_PIN:
                case Utils.Net2EventTypes.VALID_FIRST_CARD:
                    // A card number of 0 skips the PIN sequence update, so events without a card
                    // never touch the counts.
                    if (net2Event.CardNumber != 0)
                    {
                        // Asks for the reader's operating mode at the event's own timestamp, not
                        // the current time, so late-processed events use the mode that was in
                        // effect then.
                        int query = NanoDAO.CurrentReaderOperatingMode((int)net2Event.Addrs, net2Event.SubAddrs, net2Event.EventDateTime);

                        // PIN sequence counts are updated only when the PIN retry check setting is
                        // on and the reader's operating mode at the event time is 2.
                        if (Settings.IsPINRetryCheckEnabled && query == 2)
                        {
                            // @PinBadEntry is 1 for INVALID_PIN and INVALID_PIN_ATTEMPTS and 0 for
                            // VALID_FIRST_CARD, so one procedure serves both failed entries and
                            // successful first cards.
                            SqlParameter[] parameters =
                                {
                                    new SqlParameter("@NetworkCardNo", SqlDbType.Int)
                                                    {
                                                        Value = net2Event.CardNumber
                                                    },
                                    new SqlParameter("@PinBadEntry", SqlDbType.Int)
                                                    {
                                                        Value = net2Event.EventType == Net2EventTypes.INVALID_PIN || net2Event.EventType == Net2EventTypes.INVALID_PIN_ATTEMPTS ? 1 : 0
                                                    }
                                };
                            DataProvider.ExecuteNonQuery(@"usp_UpdatePinSequenceCounts", parameters);
                        }
                    }
                    break;
                case Utils.Net2EventTypes.NODE_REBOOTED:
                    // Records the bank erase in signal-strength statistics using the raw serial
                    // number, before the MAC lookup below.
                    SignalStrengthStats.SubmitNanoBankErased(net2Event.Addrs, net2Event.EventDateTime);

                    // The dictionary is keyed by MAC address, so the serial number in Addrs must
                    // be converted before the indexer can find the reader.
                    ulong bridgeSerialNumber = EUI64MAC.SerialNumberToMacAddress(net2Event.Addrs);

                    // Uses the Dictionary indexer, which needs the converted MAC to be present as
                    // a key.
                    this[bridgeSerialNumber].SetBankErasedFlag(net2Event.EventDateTime);
                    break;
            }
        }

        /// <summary>
        /// Returns the success flag from whichever path handled the card, and logs it in both
        /// cases.
        /// </summary>
        public bool DeleteCard(uint cardNumber, ulong nanoMacAddress)
        {
            bool result;

            // Card numbers at or above the 32-bit card base are handled through the user record
            // instead of a direct card delete. With a base of B, card B+5 becomes record 5.
            if (cardNumber >= AppDaoFactory.Instance.VmMifareCardBaseNumber)
            {
                result = SetUserRecordFromDatabase(true, (Int32)cardNumber - AppDaoFactory.Instance.VmMifareCardBaseNumber, nanoMacAddress);
                _logger.Info("Deleted 32bit format card from reader.");
            }
            else
            {
                // Cards below the base are deleted directly on the reader found by MAC through the
                // dictionary indexer.
                result = this[nanoMacAddress].DeleteCard(true, cardNumber);
            }

            _logger.InfoFormat("Deleted card {0} from {1}, success = {2}", cardNumber, nanoMacAddress, result);

            return result;
        }

        /// <summary>
        /// The object parameter fits a timer or thread-pool callback signature and is not read.
        /// </summary>
        private void PeriodicRealTimeClockUpdateWorker(object stateinfo)
        {
            try
            {
                // Enumerates the live Values; a change to the dictionary during the loop makes the
                // enumerator throw, and the outer catch logs that.
                foreach (INano nano in Values)
                {
                    // The per-reader catch makes one failing reader log and be skipped, so the
                    // remaining readers still get their clock update request.
                    try
                    {
                        nano.RequestUpdateTime();
                    }
                    catch (Exception)
                    {
                        _logger.InfoFormat("Nano {0} On  Schedule to update real time clock. Unable to find Nano.", nano.Eui64Mac.SerialNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error updating time for real time clocks", ex);
            }
        }

        /// <summary>
        /// Reads rows from usp_PeriodicBatteryLevelCheck. Column 2 is used as the reader address
        /// and column 3 as the battery level. Level 2 becomes a minutes-remaining event and levels
        /// 1 or below become a healthy event. Other values write nothing.
        /// </summary>
        private void CheckAndWriteBatteryLevelEvents()
        {
            _logger.Info("Battery level check items being written.");
            int totalCount = 0;

            DataTable authNanosTable = DataProvider.GetDataSet(@"usp_PeriodicBatteryLevelCheck").Tables[0];

            if (authNanosTable.Rows.Count > 0)
            {
                foreach (DataRow row in authNanosTable.Rows)
                {
                    // Column 3 is converted on each comparison, so a null or non-numeric value
                    // throws here and ends the whole check through the caller's catch.
                    if (Convert.ToInt32(row.ItemArray[3]) == 2)
                    {
                        var batteryLevelEvent = new Net2Event(Convert.ToUInt32(row.ItemArray[2]))
                        {
                            EventType = Net2EventTypes.BATTERY_LEVEL_MINUTES_REMAINING
                        };

                        _logger.InfoFormat(@"Battery level has changed to {0} for the reader with serial number {1}", row.ItemArray[3], batteryLevelEvent.Addrs);
                        // Each event is stored in the database first and then raised as an EVENT
                        // notification, so listeners only see events that were already written.
                        NanoDAO.WriteNanoEventToDb(batteryLevelEvent);

                        // Counts only rows that produced an event, so the logged total can be
                        // lower than the row count.
                        totalCount += 1;

                        var notification = new Net2Notification(batteryLevelEvent)
                        {
                            NotificationType = NOTIFICATION_TYPE.EVENT
                        };
                  
                        RaiseNet2EventNotificationEvent(notification);
                    }
                    else if (Convert.ToInt32(row.ItemArray[3]) <= 1)
                    {
                        var batteryLevelEvent = new Net2Event(Convert.ToUInt32(row.ItemArray[2]))
                        {
                            EventType = Net2EventTypes.BATTERY_LEVEL_HEALTHY
                        };

                        NanoDAO.WriteNanoEventToDb(batteryLevelEvent);

                        totalCount += 1;

                        var notification = new Net2Notification(batteryLevelEvent)
                        {
                            NotificationType = NOTIFICATION_TYPE.EVENT
                        };

                        RaiseNet2EventNotificationEvent(notification);
                        _logger.InfoFormat(@"Battery level has changed to {0} for the reader with serial number {1}", row.ItemArray[3], batteryLevelEvent.Addrs);
                    }
                }
            }

            _logger.InfoFormat(@"Battery level change events: {0}", totalCount);
        }

        /// <summary>
        /// Timer-style wrapper that catches and logs any failure of the battery check, so the
        /// callback never throws.
        /// </summary>
        private void PeriodicBatteryLevelCheck(object stateinfo)
        {
            try
            {
                CheckAndWriteBatteryLevelEvents();
            }
            catch (Exception ex)
            {
                _logger.Error(@"Error CheckAndWriteBatteryLevelEvents", ex);
            }
        }

        private partial class Nano : INano
        {
            #region Constructors

            /// <summary>
            /// Uses the first air channel found while holding the modification lock. This
            /// constructor throws if no channel exists. The system ID must be exactly 13 bytes.
            /// </summary>
            public Nano(EUI64MAC macAddrIn, byte[] systemId)
            {
                this._completedReinstateTime = DateTime.MinValue;
                this._systemId = new byte[13];
                this._recentSignalStrengths = new Dictionary<ulong, byte>();

                // Logs before validation, so a creation attempt is recorded even when one of the
                // checks below throws.
                _logger.InfoFormat("Creating new UnitInstance for MAC {0}, serial number {1}", macAddrIn.FormattedValue, macAddrIn.SerialNumber);

                if (systemId.Length != 13)
                {
                    throw new ArgumentOutOfRangeException("systemId", "System ID must be 13 bytes");
                }

                if (AirChannels.Instance.Count < 1)
                {
                    throw new AirChannelCountZeroException("AirChannel Count Zero");
                }

                this._encryptionKey = 0;

                // The lock stops the channel set from changing while it is enumerated. The break
                // means only the first enumerated channel is passed to Init.
                lock (AirChannels.InstanceModificationLock)
                {
                    foreach (var airChannel in AirChannels.Instance)
                    {
                        Init(macAddrIn, airChannel.Value.Eui64MacAddress, systemId);
                        break;
                    }
                }
            }
            #endregion

            #region Public Properties
            #region AirChannelOperating

            /// <summary>
            /// Takes the channel MAC from the caller, so unlike the other constructor it does not
            /// check that any air channel exists.
            /// </summary>
            public Nano(EUI64MAC nanoMacAddress, EUI64MAC channelMacAddress, byte[] systemId)
            {
                if (systemId.Length != 13)
                {
                    throw new ArgumentOutOfRangeException("systemId", "System ID must be 13 bytes");
                }

                this._encryptionKey = 0;

                Init(nanoMacAddress, channelMacAddress, systemId);
            }

            /// <summary>
            /// Read once from the database on first get and cached. The stored boolean maps to
            /// REQUEST_ENABLED or REQUEST_DISABLED.
            /// </summary>
            public FirmwareUpdateRequiredMode FirmwareUpdateRequired
            {
                get
                {
                    if (!this._firmwareUpdateRequiredReadFromDb)
                    {
                        this._firmwareUpdateRequired = NanoDAO.GetUpdateFirmwareRequiredMode(this._eui64Mac.SerialNumber) ? FirmwareUpdateRequiredMode.REQUEST_ENABLED : FirmwareUpdateRequiredMode.REQUEST_DISABLED;
                        this._firmwareUpdateRequiredReadFromDb = true;
                    }

                    return this._firmwareUpdateRequired;
                }

                set
                {
                    this._firmwareUpdateRequired = value;
                    // PENDING is kept only in memory. Any other value is also written to the
                    // database as a boolean.
                    if (value != FirmwareUpdateRequiredMode.PENDING)
                    {
                        NanoDAO.UpdateFirmwareRequiredMode(this._eui64Mac.SerialNumber, value == FirmwareUpdateRequiredMode.REQUEST_ENABLED);
                    }

                    // Marking the value as read after a set stops a later get from overwriting it,
                    // including a PENDING value, with the stored value.
                    this._firmwareUpdateRequiredReadFromDb = true;
                }
            }

            /// <summary>
            /// Lazily loaded like FirmwareUpdateRequired, but every set is written straight to the
            /// database with no exception for any value.
            /// </summary>
            public FirmwareUpdateMode FirmwareUpdateMode
            {
                get
                {
                    if (!this._firmwareUpdateModeReadFromDb)
                    {
                        this._firmwareUpdateMode = NanoDAO.GetFirmwareUpdateModeFromDb(this._eui64Mac.SerialNumber);
                        this._firmwareUpdateModeReadFromDb = true;
                    }

                    return this._firmwareUpdateMode;
                }

                set
                {
                    this._firmwareUpdateMode = value;
                    NanoDAO.UpdateFirmwareUpdateMode(this._eui64Mac.SerialNumber, value);
                    this._firmwareUpdateModeReadFromDb = true;
                }
            }

            private DateTime _lastHeartbeat;
            private DateTime _lastCorrelated;
            private bool _canSleep;

            private uint _sleepSeconds;
            private Memory _eeprom;
            private EUI64MAC _eui64Mac;
            private uint _firmwareVersion;
            private uint _bootVersion;
            private Memory _flash;
            private DecodeMemory _imageinfo;
            private bool _isBound;
            private UInt64 _lastEventId;
            private byte[] _macAddress;
            private int _encryptionKey;
            private uint _onlineStatusCountdown;
            private uint _asleepStatusCountdown;

            /// <summary>
            /// The device type decides whether the reader can sleep. An unsupported type throws
            /// before _type is assigned, so the previous type stays.
            /// </summary>
            public DeviceType Type
            {
                set
                {
                    switch (value)
                    {
                        case DeviceType.EasyEntranceKit:
                            // Only _canSleep is cleared here; _sleepSeconds keeps whatever value
                            // it already had.
                            this._canSleep = false;
                            break;
                        case DeviceType.NT1:
                        case DeviceType.NT2:
                        case DeviceType.NT3:
                        case DeviceType.TablePro:
                        case DeviceType.NTk:
                        case DeviceType.NT4:
                        case DeviceType.NX4:
                        case DeviceType.NX4S:
                        case DeviceType.NX8W8R:
                        case DeviceType.Uno2:
                        case DeviceType.Uno2S:
                        case DeviceType.Artemis:
                        case DeviceType.Artemis2:
                        case DeviceType.Ares:
                        case DeviceType.Ares2:
                            this._canSleep = true;
                            // Uses LowPowerMode as it is when Type is set: 300 seconds if true, 10
                            // if false. Changing LowPowerMode afterwards does not recompute this.
                            this._sleepSeconds = (uint)(this.LowPowerMode ? 300 : 10);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("value", "Invalid device type for Nano.");
                    }

                    this._type = value;
                }

                get
                {
                    return this._type;
                }
            }

            public ExDeviceType ExType
            {
                get
                {
                    return this._exType;
                }

                set
                {
                    this._exType = value;
                }
            }

            #endregion

            public ulong ActualBoundBridge { get; set; }

            public bool InactiveBankErased { get; private set; }

            public bool LowPowerMode { get; set; }

            public byte PrivacyMode { get; set; }

            public bool PrivacyModeState { get; set; }
            #endregion
            #region Public Methods
            private DateTime _completedReinstateTime = DateTime.MinValue;
            private SearchConfig _accessLevelAlloc;
            private IAirChannel _airChannel;
            private SearchConfig _cardSearch;
            private bool _checkedVersion;
            private Object _checkVersionLock = new Object();
            private SearchConfig _codeSearch;
            private DateTime _lastMessageIn;
            private bool _reinstating;
            private bool _processingBss;
            private bool _processingCommand;
            private DateTime _lastBankEraseReq;
            private bool _reinstatePending;
            private bool _requestedReinstate;

            /// <summary>
            /// Setting the channel also updates the flash and EEPROM memory objects, the stored
            /// bridge in the database and the rebind failure count.
            /// </summary>
            public IAirChannel UsingAirChannel
            {
                get
                {
                    return this._airChannel;
                }

                set
                {
                    // The pending rebind source is cleared only when the channel object actually
                    // changes, compared by reference.
                    if (!ReferenceEquals(this._airChannel, value))
                    {
                        this._pendingRebindSourceBridge = 0;
                    }

                    this._airChannel = value;

                    // The memory objects can be null before they are created; when present, they
                    // must read and write through the same channel as the reader.
                    if (this._flash != null)
                    {
                        this._flash.UseAirChannel = this._airChannel;
                    }

                    if (this._eeprom != null)
                    {
                        this._eeprom.UseAirChannel = this._airChannel;
                    }

                    this.UpdateAirBridgeInDb();
                    // Every set clears the failure count, even when the same channel is assigned
                    // again.
                    this.RebindFailureCount = 0;
                }
            }

            /// <summary>
            /// Returns false without sending when the reader has no channel; otherwise it returns
            /// the result of SendCommand.
            /// </summary>
            public bool OpenDoor(uint duration)
            {
                if (this._airChannel == null)
                {
                    _logger.WarnFormat(@"Cannot open door for Nano {0}, not bound to a bridge.", this.Eui64Mac.SerialNumber);
                    return false;
                }

                // The duration is converted by ConvertUtil into the command's byte payload.
                return this.SendCommand(Commands.OpenDoor, ConvertUtil.ToByteArray(duration));
            }

            private SearchConfig _pinSearch;
            private ulong _pendingRebindSourceBridge;
            private SearchConfig _timeSlotSearch;
            private bool _setInitialStatus;
            private byte _status;
            private SearchConfig _userSearch;
            private DeviceType _type;
            private ExDeviceType _exType;
            private FirmwareUpdateRequiredMode _firmwareUpdateRequired;
            private bool _firmwareUpdateRequiredReadFromDb;
            private FirmwareUpdateMode _firmwareUpdateMode;
            private bool _firmwareUpdateModeReadFromDb;

            #endregion
            #region Public Events

            /// <summary>
            /// The custom add and remove accessors change the handler list without a lock by using
            /// a compare-and-swap loop.
            /// </summary>
            public event EventHandler<Net2NotificationEventArgs> StatusChangeNotificationEvent
            {
                add
                {
                    var initial = this._statusChangeNotificationHandler;
                    while (true)
                    {
                        var comparand = initial;
                        var combined = Delegate.Combine(comparand, value);
                        // CompareExchange stores the combined delegate only if the field still
                        // holds the value read before. It always returns what was in the field.
                        initial = Interlocked.CompareExchange(ref this._statusChangeNotificationHandler, (EventHandler<Net2NotificationEventArgs>)combined, comparand);

                        // If another thread changed the handler in the meantime, the returned
                        // value differs. The loop then retries with that newer value so no
                        // subscription is lost.
                        if (ReferenceEquals(initial, comparand))
                        {
                            break;
                        }
                    }
                }

                // ReSharper disable once DelegateSubtraction
                remove
                {
                    var initial = this._statusChangeNotificationHandler;
                    while (true)
                    {
                        var comparand = initial;
                        // Delegate.Remove returns the list without the last occurrence of the
                        // handler, or the same list if the handler was not subscribed.
                        var removed = Delegate.Remove(comparand, value);
                        initial = Interlocked.CompareExchange(ref this._statusChangeNotificationHandler, (EventHandler<Net2NotificationEventArgs>)removed, comparand);

                        if (ReferenceEquals(initial, comparand))
                        {
                            break;
                        }
                    }
                }
            }
            #endregion
            #region Non Public Methods
            private byte[] _systemId = new byte[13];
            private Dictionary<UInt64, byte> _recentSignalStrengths = new Dictionary<UInt64, byte>();
            /// <summary>
            /// Readonly lock object used to serialise rebinding for this reader.
            /// </summary>
            private readonly object _rebindLock = new object();
            private readonly Random _rnd = new Random(DateTime.Now.Millisecond);
            private EventHandler<Net2NotificationEventArgs> _statusChangeNotificationHandler;
            private bool _requestClearSignalStrengthsHistoryQueue;
            /// <summary>
            /// Readonly lock object paired with the _processingCommand flag.
            /// </summary>
            private readonly object _processingCommandLock = new object();
            private readonly Queue<Dictionary<ulong, byte>> _signalStrengthsHistoryQueue = new Queue<Dictionary<ulong, byte>>();
            #endregion
        }
    }
}
