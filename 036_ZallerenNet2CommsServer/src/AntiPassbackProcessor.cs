/*
 * Turns access events into anti-passback updates for the door controllers, and runs a background
 * poller for deferred controller writes. GenerateAntiPassbackMessages is the entry point. It
 * resolves the event's card or PIN to token IDs in UserTable and loads the controller's
 * ACUOutputConfig rows. It then records each token's location with AntiPassbackVerification and
 * queues set, clear or open-door messages on the comms channel for that controller. Exit-grant and
 * no-direction rows also insert deferred writes into ACUNonVolatileWrite. A thread started by the
 * constructor polls that table for rows of one function code, sends each as an urgent message and
 * deletes those it sent, until StopAPBConsumptionThread is called or the application shuts down.
 */
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Each instance owns one polling thread, and creating an instance starts that thread at once.
    /// Each instance therefore keeps polling until it is stopped or the application shuts down.
    /// </summary>
    internal class AntiPassbackProcessor
    {
        /// <summary>
        /// Values are explicit and leave gaps between groups, such as 22 to 40, 50 to 100 and 106
        /// to 200. A new member needs its own explicit value, and existing numbers must not shift
        /// if they are stored or sent as integers.
        /// </summary>
        public enum Net2Actions
        {
            actFirmwareUpdate = 0,
            actAddACU = 1,
            actSetTime = 2,
            actArchiveEvents = 3,
            actBackupDatabase = 4,
            actReinstateACU = 5,
            actOpenDoor = 6,
            actDataReset = 7,
            actSendOutlook = 8,
            actCheckFirmware = 9,
            actSilenceAlarm = 10,
            actSoundAlarm = 11,
            actSyncTime = 12,
            actInitialised = 13,
            actShutdown = 14,
            actRestart = 15,
            actAntiPassback = 16,
            actOpenFireDoors = 17,
            actConfigureACUs = 18,
            actResetAntiPassback = 19,
            actInterleavePolling = 20,
            actStartSQLAgent = 21,

            actCloseFireDoors = 22,
            actSendEmail = 40,
            actSendSMS = 41,
            actPlaySound = 42,
            actRunScript = 43,

            actExecuteCommand = 44,
            actStartLockdown = 45,
            actEndLockdown = 46,
            actControlDoor = 47,
            actSetOutputs = 48,
            actPlaySoundOnServer = 49,

            actRaiseCommand = 50,

            actUpdateCard = 100,
            actUpdateTimezone = 101,
            actUpdateAccessLevel = 102,
            actUpdateACUConfig = 103,
            actUpdatePublicHolidays = 104,
            actUpdateLanguage = 105,
            actUpdateAPBConfig = 106,

            actDemoEvents = 200,
            actDial = 300,
            actRemoteSites = 301,

            actDummy = 1000
        }

        /// <summary>
        /// Explicit values are spaced so that levels can be added between apLOW 0, apMEDIUM 10,
        /// apHigh 15 and apSystem 20 without renumbering.
        /// </summary>
        public enum ActionPriority
        {
            apSystem = 20,
            apHigh = 15,
            apMEDIUM = 10,
            apLOW = 0
        }

        /// <summary>
        /// GetAPBAccessPermittedEventType casts the stored procedure's integer output straight to
        /// this enum. Each value must therefore equal the number the procedure returns for that
        /// mode, and numbers with no member fall into that method's default branch.
        /// </summary>
        private enum ReaderMode
        {
            inactive = 0,
            token_only = 1,
            token_plus_pin = 2,
            token_plus_code = 3,
            unknown = 4,
            pin_only = 5,
            code_only = 6,
            token_or_pin = 7,
            token_or_code = 8,
            token_or_pin_or_code = 9
        }

        /// <summary>
        /// One logger for the class, named after the declaring type, shared by the request path and
        /// the polling thread.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handle to the polling thread; StopAPBConsumptionThread sets it to null after joining,
        /// which makes a second stop call a no-op.
        /// </summary>
        private Thread _APBConsumptionThread;

        /// <summary>
        /// These three constants together form the lookup key for the PIN length setting that
        /// GetPinLength reads.
        /// </summary>
        private const string APPLICATION = "Net2Server";
        private const string SETTINGS = "PINLength";
        private const string USERNAME = "System";

        /// <summary>
        /// Every outgoing message, from both the request path and the poller, is routed through
        /// this lookup by controller address.
        /// </summary>
        private readonly CommsChannels _commsChannels;
        /// <summary>
        /// Set true just before the thread starts and false by StopAPBConsumptionThread. The worker
        /// checks it before each pass and before each row read, so a stop can end a pass partway
        /// through.
        /// </summary>
        private bool _runWorker;
        /// <summary>
        /// Copied from Settings once, when the thread is started. GetACUTableIndexList uses it to
        /// select card holders whose UseAPB is '1' or '0', and later changes to the setting are not
        /// seen by this instance.
        /// </summary>
        private bool _userBasedAPB;

        /// <summary>
        /// Construction has a side effect: the polling thread begins running before the constructor
        /// returns.
        /// </summary>
        public AntiPassbackProcessor(CommsChannels commsChannels)
        {
            _commsChannels = commsChannels;
            InitAPBConsumptionThread();
        }

        private void InitAPBConsumptionThread()
        {
            // The setting is captured and _runWorker set before Start, so the worker's first loop
            // test already sees true and the flag is in place for any lookup.
            _userBasedAPB = Settings.UserBasedAPB;
            // Marked as a background thread so it does not keep the process alive on exit.
            _APBConsumptionThread = new Thread(APBConsumptionThreadWorker)
            {
                Name = "APB Actions Monitor",
                IsBackground = true
            };
            _runWorker = true;
            _APBConsumptionThread.Start();
        }

        /// <summary>
        /// Clears the flag and waits at most one second. If the worker is in a database call or its
        /// sleep loop, it may still be running when this returns, and the handle is dropped either
        /// way.
        /// </summary>
        public void StopAPBConsumptionThread()
        {
            _runWorker = false;

            if (_APBConsumptionThread != null)
            {
                _logger.Info("Joining APBConsumptionThread");
                _APBConsumptionThread.Join(1000);
                _APBConsumptionThread = null;
            }
        }

        /// <summary>
        /// Queues a deferred write for a controller by inserting a row into ACUNonVolatileWrite.
        /// Placeholders map func to cmd_APB_ARRAY, address to lAddress, timeout to ltimeout and
        /// data to lData, while changed is stamped with the database server's current time.
        /// Invariant formatting keeps the numbers free of group separators.
        /// </summary>
        private static void AddAPBActionToTable(long lData, long ltimeout, long lAddress)
        {
            DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, @"
INSERT INTO [ACUNonVolatileWrite] ([func], [address], [timeout], [data], [changed]) 
VALUES ({0},{3},{2},{4},GETDATE())",
                Net2ServerConstants.ACUNonVolatileWriteFunctions.cmd_APB_ARRAY, 10, ltimeout, lAddress, lData));
        }

        /// <summary>
        /// Reads the PIN length for the Net2Server application and the System user from the
        /// settings store on every call. When no value is stored, the length defaults to 4.
        /// </summary>
        private static int GetPinLength()
        {
            int pinLength;
            byte[] pinRetrieved = DataProvider.GetApplicationSetting(APPLICATION, SETTINGS, USERNAME);

            if (pinRetrieved != null)
            {
                // The stored bytes hold a big-endian integer, as application settings store
                // ints (6 as 06 or 00 00 00 06).
                pinLength = pinRetrieved.Aggregate(0, (value, b) => (value << 8) | b);
            }
            else
            {
                pinLength = 4;
            }

            return pinLength;
        }

        /// <summary>
        /// Returns true only when an exit-grant or no-direction row in GenerateMessages asks for
        /// the event to be saved. Skipped event types, and branches that write the event to the
        /// database themselves, return false. Exceptions from GenerateMessages,
        /// GetACUTableIndexList and GetAPBDetails are not caught here, so they reach the caller.
        /// </summary>
        public bool GenerateAntiPassbackMessages(
            Net2Event Event,
            Net2EventTypes EventType,
            int EventSubType,
            long Data,
            long Address,
            int SubAddr)
        {
            bool shouldSaveEvent = false;

            _logger.Info($"{nameof(GenerateAntiPassbackMessages)}: {nameof(Data)} = {Data}, {nameof(Address)} = {Address}, {nameof(SubAddr)} = {SubAddr}, {nameof(EventType)} = {Event.EventType}, {nameof(Event.EventDateTime)} = {Event.EventDateTime}");

            switch (EventType)
            {
                // Denials, override grants and code grants skip all anti-passback processing and
                // return false without touching the database.
                case Net2EventTypes.EVENT_TYPE_ACCESS_DENIED:
                case Net2EventTypes.EVENT_TYPE_AUTH_CODE_ACCESS_DENIED:
                case Net2EventTypes.EVENT_TYPE_OVERRIDE_GRANTED:
                case Net2EventTypes.EVENT_TYPE_CODE_ACCESS_GRANTED:
                    break;

                default:
                    {
                        // Holds the single token ID for the event, or -1 when no user matches,
                        // when the event is an auth-code type or when the type is unhandled
                        // (GetACUTableIndex logs its own exception). It is used only for the
                        // outcome prediction; GenerateMessages looks up every matching token
                        // again.
                        int iLen = Convert.ToInt32(GetACUTableIndex(EventType, Data, Address, SubAddr));
                        DataSet apbDataSet;
                        // Loads every ACUOutputConfig row for this controller. Branches below may
                        // load it again, which replaces the set with a fresh copy.
                        GetAPBDetails(Address, SubAddr, out apbDataSet);

                        switch (EventType)
                        {
                            case Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_DENIED:
                                {
                                    // With user-based ANPR anti-passback, a keypad denial is still
                                    // turned into controller messages for every token with that
                                    // PIN. Otherwise only the location tracker is updated and
                                    // nothing is sent to controllers.
                                    if (Settings.IsANPR_APBUserBased)
                                    {
                                        GetAPBDetails(Address, SubAddr, out apbDataSet);
                                        // The prediction's return value is used only to choose the
                                        // log line that follows.
                                        bool isAntiPassbackCritical = AntiPassbackVerification.PredictAPBEventOutcome(Address, SubAddr, apbDataSet, iLen, DateTime.Now);
                                        _logger.Info(isAntiPassbackCritical ? @"ACU IS at AntiPassback way point to change. Generate messages" : @"ACU is NOT at AntiPassback way point to change.");

                                        shouldSaveEvent = GenerateMessages(EventType, Data, Address, SubAddr, apbDataSet);
                                    }
                                    else
                                    {
                                        _logger.Info(@"ACU does not use User Based Anti-Passback, so just log the location in the AntiPassback verification object.");
                                        AddLocationToTracker(EventType, Event, Data, Address, SubAddr, apbDataSet);
                                    }
                                    break;
                                }

                            case Net2EventTypes.EVENT_TYPE_DOOR_CONTROLLER_ERROR:
                                // For a door controller error, the prediction picks one of three
                                // paths. At a way point, the occupancy manager either grants
                                // access or the event becomes a violation; away from a way point,
                                // the door is simply opened.
                                bool IsAntiPassbackCritical = AntiPassbackVerification.PredictAPBEventOutcome(Address, SubAddr, apbDataSet, iLen, DateTime.Now);
                                if (IsAntiPassbackCritical)
                                {
                                    // Granting path: cancel the non-volatile lockdown on the
                                    // event's own controller, rewrite and save the event as a
                                    // permitted access, queue it for occupancy counting, then
                                    // update anti-passback state for all controllers rows.
                                    if (OccupancyManagementSingleton.Instance.ShouldAccessBeGranted(Event))
                                    {
                                        _logger.Info("Occupancy Manager grants access.  Changing to AccessPermitted event");
                                        DeviceLockStatus lockStatus = new DeviceLockStatus(
                                            Convert.ToUInt32(Event.Addrs),
                                            Convert.ToByte(Event.SubAddrs),
                                            DeviceLockActionCode.DeviceLockNonVolatileCancelLockdown,
                                            null);

                                        // The lock-status data is formatted into a fresh 16-byte
                                        // buffer, which becomes the payload of the cmdSetOOLMode
                                        // message.
                                        byte[] setUserArray = new byte[16];
                                        lockStatus.FormatFunctionData(setUserArray);

                                        Net2Message toSend = new Net2Message(
                                            (uint)Address, (byte)Net2Message.MessageDirections.mtReceive,
                                            FunctionCodes.cmdSetOOLMode, setUserArray);

                                        // If no channel serves this controller, only a warning is
                                        // logged, so the lockdown cancel is not sent while the
                                        // event is still rewritten and saved below.
                                        ICommsChannel channel = _commsChannels.GetChannelByAddress(toSend.Address);
                                        if (channel != null)
                                        {
                                            channel.AddVeryUrgentMessage(toSend);
                                        }
                                        else
                                        {
                                            _logger.WarnFormat(Net2ServerConstants.ChannelNotFoundLogError, toSend.Address);
                                        }

                                        // The event type must be replaced before GenerateMessages
                                        // runs, because GetACUTableIndexList throws for
                                        // EVENT_TYPE_DOOR_CONTROLLER_ERROR and would abort message
                                        // generation. The replacement type is taken from the
                                        // reader mode that GetAPBAccessPermittedEventType reports.
                                        Event.EventType = GetAPBAccessPermittedEventType(Event);
                                        Net2EventDAO.WriteEventToDB(Event);

                                        OccupancyManagementSingleton.Instance.AddEventToQueue(Event);

                                        shouldSaveEvent = GenerateMessages(Event.EventType, Data, Address, SubAddr, apbDataSet);
                                    }
                                    else
                                    {
                                        // A refused grant is stored as an operation event with the
                                        // anti-passback violation subtype, and no controller
                                        // messages are sent.
                                        Event.EventType = Net2EventTypes.EVENT_TYPE_OPERATION;
                                        Event.EventSubType = Net2EventSubTypes.SUBEVENT_ANTIPASSBACK_VIOLATION;
                                        Net2EventDAO.WriteEventToDB(Event);
                                    }
                                }
                                else
                                {
                                    // Away from a way point, the door at SubAddr is opened with a
                                    // one-byte cmdOpenDoor payload. The event is then stored as an
                                    // operation event, keeping its original subtype.
                                    _logger.Info("{@net2err 5151} ACU is NOT at AntiPassback way point to change.");

                                    Net2Message openMessage = new Net2Message(
                                        (uint)Address, (byte)Net2Message.MessageDirections.mtReceive,
                                        FunctionCodes.cmdOpenDoor, new byte[] { (byte)SubAddr });

                                    ICommsChannel openChannel = _commsChannels.GetChannelByAddress(openMessage.Address);
                                    if (openChannel != null)
                                    {
                                        openChannel.AddVeryUrgentMessage(openMessage);
                                    }
                                    else
                                    {
                                        _logger.WarnFormat(Net2ServerConstants.ChannelNotFoundLogError, openMessage.Address);
                                    }

                                    Event.EventType = Net2EventTypes.EVENT_TYPE_OPERATION;
                                    Net2EventDAO.WriteEventToDB(Event);
                                }

                                break;

                            default:
                                {
                                    // The details are reloaded here, replacing the set fetched
                                    // above with the same controller's rows.
                                    GetAPBDetails(Address, SubAddr, out apbDataSet);

                                    bool IsAPBcrit = AntiPassbackVerification.PredictAPBEventOutcome(Address, SubAddr, apbDataSet, iLen, DateTime.Now);

                                    _logger.Info(IsAPBcrit ? @"ACU IS at AntiPassback way point to change. Generate messages" : @"ACU is NOT at AntiPassback way point to change.");

                                    shouldSaveEvent = GenerateMessages(EventType, Data, Address, SubAddr, apbDataSet);
                                }
                                break;
                        }
                    }
                    break;
            }

            return shouldSaveEvent;
        }

        /// <summary>
        /// Records where each matching token now is, without sending anything to controllers. Each
        /// token gets one UserLocation per config row of the controller, stamped with the event's
        /// own time. For example, a reader in group 2 on a controller whose rows are in groups 1
        /// and 2 gives each token one non-granting location for group 1 and one granting location
        /// for group 2.
        /// </summary>
        private void AddLocationToTracker(
            Net2EventTypes EventType,
            Net2Event Event,
            long Data,
            long Address,
            int SubAddr,
            DataSet apbDataSet)
        {

            DataView apbDataView = apbDataSet.Tables["ACUOutputConfig"].DefaultView;
            // Card events match on card number and the UseAPB flag, and PIN events match on code.
            // Any other type yields no tokens, so nothing is recorded.
            System.Collections.Generic.IEnumerable<long> apbRows = GetACUTableIndexList(EventType, Data);
            apbDataView.RowFilter = "AddrId = " + Address.ToString() + " AND SubAddrId = " + SubAddr.ToString();
            // The reader's access group comes from the first row with this address and
            // sub-address, or 0 when there is none. The filter is cleared afterwards so that the
            // loop visits every row of the controller.
            int CurrentAccessGroup = apbDataView.Count == 0 ? 0 : (int)apbDataView[0]["AccessGroup"];
            apbDataView.RowFilter = "";

            foreach (long iLen in apbRows)
            {
                foreach (System.Data.DataRowView drv in apbDataView)
                {
                    int AccessGroup = (int)drv["AccessGroup"];
                    // A location counts as granting only for rows in the same access group as the
                    // reader that produced the event.
                    bool GrantsAccess = AccessGroup == CurrentAccessGroup;
                    UserLocation currentCardLocation = new UserLocation(Convert.ToInt32(iLen), AccessGroup, Event.EventDateTime, GrantsAccess);
                    AntiPassbackVerification.Add(currentCardLocation);
                }
            }
        }

        /// <summary>
        /// For every matching token and every config row of the controller, records the token's
        /// location and sends the update that the row's OutputMode requires. ExtendedUserMode
        /// chooses both the function code and the card-number format, so the payload width follows
        /// the command. Returns true once any row is in exit-grant or no-direction mode;
        /// entry-grant rows only send messages.
        /// </summary>
        private bool GenerateMessages(
            Net2EventTypes EventType,
            long Data,
            long Address,
            int SubAddr,
            DataSet apbDataSet)
        {
            bool shouldSaveEvent = false;

            FunctionCodes eAction =
                App.ExtendedUserMode ? FunctionCodes.cmdSetPinAndCard : FunctionCodes.cmdSetOpenList;

            string sCompare =
                App.ExtendedUserMode
                    ? CardNumberConstants.EIGHT_DIGIT_FORMAT_SPECIFIER
                    : CardNumberConstants.SIX_DIGIT_FORMAT_SPECIFIER;

            // The data set holds only rows whose CtrlerAddr equals Address, so every message below
            // goes to this same controller; the rows differ by sub-address and access group.
            DataView apbDataView = apbDataSet.Tables["ACUOutputConfig"].DefaultView;
            System.Collections.Generic.IEnumerable<long> apbRows = GetACUTableIndexList(EventType, Data);
            // Uses the same reader lookup as AddLocationToTracker: the first row for this address
            // and sub-address gives the current group, or 0 when there is none.
            apbDataView.RowFilter = "AddrId = " + Address.ToString() + " AND SubAddrId = " + SubAddr.ToString();
            int CurrentAccessGroup = apbDataView.Count == 0 ? 0 : (int)apbDataView[0]["AccessGroup"];
            apbDataView.RowFilter = "";

            foreach (long iLen in apbRows)
            {
                foreach (DataRowView drv in apbDataView)
                {
                    // OutputMode is cast straight to AntiPassback, so the column must hold a value
                    // of that enum's underlying type; any other boxed type throws
                    // InvalidCastException.
                    AntiPassback apbCurrent = (AntiPassback)drv["OutputMode"];
                    int AccessGroup = (int)drv["AccessGroup"];
                    bool GrantsAccess = AccessGroup == CurrentAccessGroup;
                    // OutputTimeout is read as an int and widened to long. It becomes the timeout
                    // of any deferred write queued for this row.
                    long LockTimeout = (int)drv["OutputTimeout"];

                    // Unlike AddLocationToTracker, locations here are stamped with the current
                    // time rather than the event's time.
                    AntiPassbackVerification.Add(new UserLocation(Convert.ToInt32(iLen), AccessGroup,
                        DateTime.Now,
                        GrantsAccess));

                    short sMintakeover = (short)drv["OutputTakeover"];

                    // For the row that grants access, override applies when its takeover setting
                    // is takeover; for every other row, it applies when the setting is
                    // applyLockdown. The flag chooses between the plain and the non-volatile
                    // status strings below. For example, a row in another group set to
                    // applyLockdown uses the plain strings, while one set to takeover uses the
                    // non-volatile ones.
                    bool override_lockout = GrantsAccess
                        ? sMintakeover == ((int)AntiPassbackTakeOver.takeover)
                        : sMintakeover == ((int)AntiPassbackTakeOver.applyLockdown);

                    switch ((int)apbCurrent)
                    {
                        // Entry grant: sets the token's status on the controller and adds no
                        // deferred write. If no channel is found, only a warning is logged and the
                        // update is not sent.
                        case (int)AntiPassback.apEntryGrant:
                            string statusData;
                            if (override_lockout)
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.EntryGrationSetStatus);
                                _logger.InfoFormat(Net2ServerConstants.GeneratingOpenListMessages, statusData, drv["CtrlerAddr"]);
                            }
                            else
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.EntryGrationNonVolatileSetStatus);
                                _logger.InfoFormat(Net2ServerConstants.GeneratingMessageStatusLock, statusData, drv["CtrlerAddr"]);
                            }
                            // The status text is built from the padded token ID and a status code,
                            // then converted to the byte payload by DecEncStrToByteArray.
                            Net2Message Msg = new Net2Message((uint)((int)drv["CtrlerAddr"]), (byte)Net2Message.MessageDirections.mtSend, eAction, HexFunctions.DecEncStrToByteArray(statusData));

                            ICommsChannel pChannel = _commsChannels.GetChannelByAddress(Msg.Address);
                            if (pChannel != null)
                            {
                                pChannel.AddVeryUrgentMessage(Msg);
                            }
                            else
                            {
                                _logger.WarnFormat(Net2ServerConstants.ChannelNotFoundLogError, Msg.Address);
                            }
                            break;

                        // Exit grant: clears the token's status and also turns the padded token ID
                        // into a number through the reverse-conversion format, which is stored
                        // with the row's timeout as a deferred write. long.Parse throws
                        // FormatException if the formatted text is not a whole number, which ends
                        // processing for all remaining rows.
                        case (int)AntiPassback.apExitGrant:
                            long lData;
                            if (override_lockout)
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.ExitGrantClearStatus);
                                lData = long.Parse(string.Format(CultureInfo.InvariantCulture,
                                    Net2ServerConstants.ReverseConvertCardToACUTableIndexes, (iLen).ToString(sCompare, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.ExitGrantNonVolatileClearStatus);
                                lData = long.Parse(string.Format(CultureInfo.InvariantCulture,
                                    Net2ServerConstants.ReverseConvertCardToACUTableIndexesNonVolatile, (iLen).ToString(sCompare, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                            }

                            Msg = new Net2Message((uint)((int)drv["CtrlerAddr"]), (byte)Net2Message.MessageDirections.mtSend, eAction, HexFunctions.DecEncStrToByteArray(statusData));

                            pChannel = _commsChannels.GetChannelByAddress(Msg.Address);
                            if (pChannel != null)
                            {
                                pChannel.AddVeryUrgentMessage(Msg);
                            }
                            else
                            {
                                _logger.WarnFormat(Net2ServerConstants.ChannelNotFoundLogError, Msg.Address);
                            }

                            // Queued after the message, so the deferred write is recorded even
                            // when no channel was found for the controller.
                            AddAPBActionToTable(lData, LockTimeout, (int)drv["CtrlerAddr"]);
                            shouldSaveEvent = true;
                            break;

                        // No direction: the deferred write is inserted before the message is sent,
                        // using the plain or non-volatile reverse-conversion format to match the
                        // status string.
                        case (int)AntiPassback.apNoDirection:
                            int LockAddress = (int)drv["CtrlerAddr"];

                            if (override_lockout)
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.NoDirectionStatus);

                                AddAPBActionToTable(
                                    long.Parse(string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.ReverseConvertCardToACUTableIndexes, (iLen).ToString(sCompare, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture),
                                    LockTimeout, LockAddress);
                            }
                            else
                            {
                                statusData = string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.OCA_01_FORMATTING, (iLen).ToString(sCompare, CultureInfo.InvariantCulture), Net2ServerConstants.NoDirectionStatusNonVolatileFixed);

                                AddAPBActionToTable(
                                    long.Parse(string.Format(CultureInfo.InvariantCulture, Net2ServerConstants.ReverseConvertCardToACUTableIndexesNonVolatile, (iLen).ToString(sCompare, CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture),
                                    LockTimeout, LockAddress);
                            }
                            // The payload goes to the controller address from the row, which the
                            // earlier query made equal to Address.
                            Msg = new Net2Message((uint)LockAddress, (byte)Net2Message.MessageDirections.mtSend, eAction, HexFunctions.DecEncStrToByteArray(statusData));

                            pChannel = _commsChannels.GetChannelByAddress(Msg.Address);
                            if (pChannel != null)
                            {
                                pChannel.AddVeryUrgentMessage(Msg);
                            }
                            else
                            {
                                _logger.WarnFormat(Net2ServerConstants.ChannelNotFoundLogError, Msg.Address);
                            }
                            shouldSaveEvent = true;
                            break;

                        // Other output modes throw. This stops the remaining rows and tokens and
                        // propagates out of GenerateAntiPassbackMessages, while messages and table
                        // rows already queued stay in place.
                        default:
                            throw new System.ComponentModel.InvalidEnumArgumentException(
                                "Enum was not recognised (radio button 'apStateLock' or 'apzone')!",
                                (int)apbCurrent,
                                typeof(AntiPassback));
                    }
                }
            }

            return shouldSaveEvent;
        }

        /// <summary>
        /// Fills a new data set with every ACUOutputConfig row whose CtrlerAddr equals Address, in
        /// a table named ACUOutputConfig that callers index by that name. Rows for all
        /// sub-addresses are loaded, and callers narrow to one reader with a row filter.
        /// </summary>
        private static void GetAPBDetails(
            long Address,
            int SubAddr,
            out DataSet apbDataSet)
        {
            string sSQL = String.Format(@"
SELECT * 
FROM ACUOutputConfig 
WHERE CtrlerAddr = {0}", Address);

            apbDataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
            using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
            {
                sqlConnection.Open();
                // The adapter fills the set over the already-open connection, which the using
                // block disposes even if Fill throws.
                SqlDataAdapter dataAdapter = new SqlDataAdapter(sSQL, sqlConnection);
                dataAdapter.Fill(apbDataSet, "ACUOutputConfig");
                sqlConnection.Close();
            }
        }

        /// <summary>
        /// Polls until _runWorker is cleared or the application shuts down. Each pass opens a
        /// connection, sends every pending row as a very urgent message, deletes the rows it sent
        /// in a single statement, then waits about half a second.
        /// </summary>
        private void APBConsumptionThreadWorker()
        {
            while (_runWorker && !App.ShuttingDown)
            {
                StringBuilder query;
                SqlCommand command;

                try
                {
                    using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
                    {
                        connection.Open();
                        // The delete statement is built up during the read and run only if at
                        // least one row was sent.
                        query = new StringBuilder("DELETE FROM [ACUNonVolatileWrite] WHERE ");

                        using (command = new SqlCommand())
                        {
                            bool needsDelete;
                            command.Connection = connection;
                            // Pending rows are read oldest first by their changed time, so each
                            // controller receives writes in the order they were queued. Rows with
                            // a null changed time are not picked up.
                            command.CommandText = @"
SELECT [ACUNonVolatileWrite].[ID], [address], [data], (SELECT [Settings] FROM AppSettings WHERE Application='Net2Server' AND Setting='Debug_EventTimeShifting') as debugEventShift  
FROM [ACUNonVolatileWrite] 
WHERE [func] = 128 AND [changed] IS NOT NULL ORDER BY [changed] ASC";

                            needsDelete = false;
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                // _runWorker is rechecked before each row, so a stop ends the pass
                                // mid-read and the unread rows stay for a later pass.
                                while ((_runWorker && reader.Read()))
                                {
                                    // Column 0 is the row ID and column 1 the controller address,
                                    // which is reinterpreted as unsigned.
                                    int dbMsgID = (int)reader.GetSqlInt32(0);
                                    UInt32 address = (UInt32)(int)reader.GetSqlInt32(1);
                                    string str;
                                    // Rows whose data is null are neither sent nor added to the
                                    // delete list, so they stay in the table.
                                    if (!reader.IsDBNull(2))
                                    {
                                        str = (string)reader.GetSqlString(2);
                                        // The stored text is turned into decimal digit pairs. Its
                                        // first character is dropped, two characters are appended
                                        // ("22" when the text starts with "22", otherwise "00"),
                                        // and "00" is prefixed when the length is odd. Example:
                                        // "12345" becomes "2345" plus "00", which gives "234500".
                                        string pad = str.StartsWith("22", StringComparison.InvariantCultureIgnoreCase) ? "22" : "00";
                                        str = str.Substring(1) + pad;
                                        if (str.Length % 2 == 1)
                                        {
                                            str = "00" + str;
                                        }

                                        var encoding = System.Text.Encoding.ASCII;
                                        byte[] encodedBytes = encoding.GetBytes(str);

                                        // Each pair of ASCII digits becomes one byte holding its
                                        // decimal value, so "234500" yields 23, 45 and 0. The text
                                        // must contain only digits for the bytes to carry those
                                        // values.
                                        byte[] data = new Byte[encodedBytes.Length / 2];
                                        for (int i = 0; i < encodedBytes.Length; i += 2)
                                        {
                                            data[i / 2] = (byte)((encodedBytes[i] - '0') * 10);
                                            data[i / 2] += (byte)(encodedBytes[i + 1] - '0');
                                        }

                                        try
                                        {
                                            ICommsChannel pChannel = _commsChannels.GetChannelByAddress(address);

                                            // Same choice of function code as GenerateMessages, so
                                            // the polled rows are sent with the command that
                                            // matches the current user mode.
                                            FunctionCodes command2 =
                                                App.ExtendedUserMode
                                                    ? FunctionCodes.cmdSetPinAndCard
                                                    : FunctionCodes.cmdSetOpenList;

                                            Net2Message msg = new Net2Message(address,
                                                (byte)Net2Message.MessageDirections.mtSend, command2, data);

                                            // The database row ID is carried as the message ID and
                                            // used to build the delete list.
                                            msg.MessageID = dbMsgID;

                                            // When no channel serves the address, pChannel is null
                                            // and this call throws, which sends control to the
                                            // catch below.
                                            pChannel.AddVeryUrgentMessage(msg);

                                            needsDelete = true;
                                            // Each sent ID adds an "[ID] = n OR " clause; the
                                            // trailing "OR " is trimmed before the statement runs.
                                            query.Append(string.Format(CultureInfo.InvariantCulture, @"[ACUNonVolatileWrite].[ID] = {0} OR ", msg.MessageID));
                                        }
                                        catch (Exception e)
                                        {
                                            // A failure while finding the channel or queuing stops
                                            // reading for this pass. Rows already queued are still
                                            // deleted, and the failed row stays in the table for
                                            // the next pass.
                                            _logger.Warn("General Exception in SQL message get ", e);
                                            break;
                                        }
                                    }
                                }
                            }
                            if (needsDelete)
                            {
                                // The delete runs on the same connection after the reader is
                                // disposed. Example: IDs 5 and 9 give "DELETE FROM
                                // [ACUNonVolatileWrite] WHERE [ACUNonVolatileWrite].[ID] = 5 OR
                                // [ACUNonVolatileWrite].[ID] = 9 ".
                                command.CommandText = query.ToString().Remove(query.Length - 3);
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    // Waits about 500 ms between passes, in ten 50 ms steps, and returns at once
                    // if the application starts shutting down. A stop through _runWorker is only
                    // seen after the full wait.
                    for (int sleepCount = 0; sleepCount < 10; sleepCount += 1)
                    {
                        if (App.ShuttingDown)
                        {
                            return;
                        }
                        Thread.Sleep(50);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in a pass, such as a lost database connection, is logged, and
                    // the loop tries again after App.SafeSleep.
                    _logger.Error(ex);
                    App.SafeSleep(100);
                }
            }

            _logger.Debug("Leave : ProcessPollingTable");
        }

        /// <summary>
        /// Returns the TokenID of the first matching UserTable row, or -1. Card-style events match
        /// on address, sub-address and card number, keypad and PIN events match on the padded PIN
        /// alone, and auth-code events run no query. Any other type throws inside the try, so it is
        /// logged and -1 returned, the same as for database errors.
        /// </summary>
        private long GetACUTableIndex(
            Net2EventTypes EventType,
            long Data,
            long Address,
            int SubAddr)
        {
            long Result = -1;
            string sSQL = string.Empty;

            try
            {
                switch (EventType)
                {
                    case Net2EventTypes.EVENT_TYPE_GRANTED:
                    case Net2EventTypes.EVENT_TYPE_EXIT:
                    case Net2EventTypes.EVENT_TYPE_REX:
                    case Net2EventTypes.EVENT_TYPE_KEY_SWITCH_OPEN:
                    case Net2EventTypes.EVENT_TYPE_ENTER_PASSIVE_MODE:
                    case Net2EventTypes.EVENT_TYPE_ENTER_ACTIVE_MODE:
                        sSQL =
                            String.Format(CultureInfo.InvariantCulture,
                                "SELECT TokenID FROM UserTable WHERE AcsAddrId = {0} AND AcsSubAddrId = {1} AND Card = {2}", Address,
                                SubAddr, Data);
                        break;
                    case Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_GRANTED:
                    case Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_DENIED:
                    case Net2EventTypes.EVENT_TYPE_PIN_ACCESS_GRANTED:
                        sSQL = String.Format(
                            CultureInfo.InvariantCulture, "SELECT TokenID FROM UserTable WHERE Code = {0}",
                            PinNumber(Data));
                        break;

                    case Net2EventTypes.EVENT_TYPE_AUTH_CODE_ACCESS_GRANTED:
                    case Net2EventTypes.EVENT_TYPE_AUTH_CODE_ACCESS_DENIED:
                        break;
                    default:
                        _logger.Error("Undefined event!");
                        throw new InvalidEnumArgumentException(
                            "EventType",
                            (int)EventType,
                            typeof(Net2EventTypes));
                }

                // An empty query, which only the auth-code cases leave, skips the database and
                // keeps the result at -1.
                if (!string.IsNullOrEmpty(sSQL))
                {
                    using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
                    {
                        sqlConnection.Open();
                        using (SqlCommand sqlCommand = new SqlCommand(sSQL, sqlConnection))
                        {
                            using (SqlDataReader reader = sqlCommand.ExecuteReader())
                            {
                                // Only the first row is read; other users matching the same values
                                // are ignored here and picked up by GetACUTableIndexList.
                                if (reader.HasRows)
                                {
                                    reader.Read();
                                    Result = Convert.ToInt32(reader[0]);
                                }
                            }
                        }

                        sqlConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error calling GetACUTableIndex: " + sSQL + " Data " + Data.ToString() + " EventType " + EventType.ToString(), ex);
            }

            return Result;
        }

        /// <summary>
        /// Left-pads the number with zeros up to the configured PIN length; for example, with
        /// length 4 the data 42 becomes "0042". Numbers already at that length or longer are
        /// returned unchanged. The setting is read again on every call.
        /// </summary>
        private static string PinNumber(long data)
        {
            string pinPortion = data.ToString();

            int pinLength = GetPinLength();
            if (!pinLength.Equals(pinPortion.Length))
            {
                while (pinPortion.Length < pinLength)
                {
                    pinPortion = "0" + pinPortion;
                }
            }
            return pinPortion;
        }

        /// <summary>
        /// Unlike GetACUTableIndex, this returns every matching TokenId and does not catch database
        /// errors. Card events ignore the address and match only on card number and on UseAPB. Door
        /// controller errors throw, and any other type returns an empty list, so callers' loops do
        /// nothing.
        /// </summary>
        private System.Collections.Generic.IEnumerable<long> GetACUTableIndexList(
            Net2EventTypes EventType,
            long Data)
        {
            // Return a list of TokenIDs that match the appropriate entries in the UsertTable for the given Data
            List<long> Result = new List<long>();

            string sSQL = string.Empty;

            switch (EventType)
            {
                case Net2EventTypes.EVENT_TYPE_GRANTED:
                case Net2EventTypes.EVENT_TYPE_EXIT:
                case Net2EventTypes.EVENT_TYPE_REX:
                case Net2EventTypes.EVENT_TYPE_KEY_SWITCH_OPEN:
                case Net2EventTypes.EVENT_TYPE_ENTER_PASSIVE_MODE:
                case Net2EventTypes.EVENT_TYPE_ENTER_ACTIVE_MODE:

                    // The card number is inserted as a quoted string. With user-based
                    // anti-passback only users flagged UseAPB = '1' are returned, otherwise only
                    // those flagged '0'.
                    sSQL = string.Format(CultureInfo.InvariantCulture,
                        _userBasedAPB
                            ? @"SELECT TokenId FROM UserTable WHERE Card = '{0}' AND UseAPB = '1'"
                            : @"SELECT TokenId FROM UserTable WHERE Card = '{0}' AND UseAPB = '0'",
                        Data);

                    break;
                case Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_GRANTED:
                case Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_DENIED:
                case Net2EventTypes.EVENT_TYPE_PIN_ACCESS_GRANTED:

                    // Keypad and PIN events use the same padded PIN as GetACUTableIndex, with no
                    // address filter.
                    sSQL = string.Format(CultureInfo.InvariantCulture, @"SELECT TokenId FROM UserTable WHERE Code = {0}",
                        PinNumber(Data));

                    break;

                case Net2EventTypes.EVENT_TYPE_DOOR_CONTROLLER_ERROR:
                    _logger.Error("Door controller eror!");
                    throw new InvalidEnumArgumentException("EventType", (int)EventType, typeof(Net2EventTypes));

                default:
                    break;
            }

            if (!string.IsNullOrEmpty(sSQL))
            {
                using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
                {
                    sqlConnection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand(sSQL, sqlConnection))
                    {
                        using (SqlDataReader reader = sqlCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // TokenId is narrowed to int before being stored as long, so a
                                // value outside the int range throws OverflowException.
                                Result.Add(Convert.ToInt32(reader[0]));
                            }
                        }
                    }
                    sqlConnection.Close();
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the correct event type based on the Card Number Token Type.
        /// </summary>
        /// <param name="Event">The event whose reader mode is looked up.</param>
        /// <returns>
        /// The correct event type based on the card number token type.
        /// </returns>
        public static Net2EventTypes GetAPBAccessPermittedEventType(INet2Notify Event)
        {
            Net2EventTypes permittedEventType;

            using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
            {
                sqlConnection.Open();
                SqlParameter[] parameters =
                {
                    new SqlParameter("@AcuId", System.Data.SqlDbType.Int)
                    {
                        Value = Convert.ToInt32(Event.Addrs)
                    },
                    new SqlParameter("@SubUnitId", System.Data.SqlDbType.Int)
                    {
                        Value = Convert.ToInt32(Event.SubAddrs)
                    },
                    new SqlParameter("@networkEventDateTime", System.Data.SqlDbType.DateTime)
                    {
                        Value = Event.EventDateTime
                    },
                    new SqlParameter("@readerMode", System.Data.SqlDbType.Int)
                    {
                        Direction = System.Data.ParameterDirection.Output
                    }
                };

                // Passes the event's controller, sub-unit and time to the stored procedure and
                // maps the reader mode it returns to the type the event is rewritten to.
                using (SqlCommand sqlCommand = new SqlCommand("PCS_SqlGetEventAccessModeForAccessPermitted", sqlConnection))
                {
                    sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddRange(parameters);

                    using (SqlDataReader dr = sqlCommand.ExecuteReader())
                    {
                        // The reader is closed at once because output parameter values are only
                        // filled in after the reader is closed.
                        dr.Close();
                        // The output value is cast directly, so a NULL result throws
                        // InvalidCastException here.
                        ReaderMode readerMode = (ReaderMode)sqlCommand.Parameters["@readerMode"].Value;

                        switch (readerMode)
                        {
                            case ReaderMode.token_only:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_GRANTED;
                                break;
                            case ReaderMode.token_plus_pin:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_AUTH_ACCESS_GRANTED;
                                break;
                            case ReaderMode.token_plus_code:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_AUTH_CODE_ACCESS_GRANTED;
                                break;
                            case ReaderMode.token_or_pin_or_code:
                            case ReaderMode.token_or_pin:
                            case ReaderMode.token_or_code:
                                // Modes that accept more than one credential defer to
                                // GetTokenPinOrCodeEventType, passing the event's card number and
                                // controller address.
                                permittedEventType = GetTokenPinOrCodeEventType(Event.CardNumber, Event.Addrs);
                                break;
                            case ReaderMode.pin_only:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_KEYPAD_ACCESS_GRANTED;
                                break;
                            case ReaderMode.code_only:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_CODE_ACCESS_GRANTED;
                                break;
                            // inactive, unknown and any number without a member fall back to the
                            // generic access-granted type.
                            default:
                                permittedEventType = Net2EventTypes.EVENT_TYPE_ACCESS_GRANTED;
                                break;
                        }
                    }
                }

                sqlConnection.Close();
            }

            return permittedEventType;
        }

        /// <summary>
        /// Looks up Token rows that have both a TokenCode and a TokenAuthCode entry for the given
        /// filters and maps the result to a permitted event type. Only a single matching row
        /// selects a specific type; otherwise the generic access-granted type is returned.
        /// </summary>
        private static Net2EventTypes GetTokenPinOrCodeEventType(long crd, long addr)
        {
            Net2EventTypes permittedEventType;

            using (DataSet tokenDataSet = DataProvider.GetDataSet(String.Format(@"
SELECT Token.ID, TokenCode.ID, TokenAuthCode.ID 
FROM Token 
JOIN TokenCode ON Token.ID=TokenCode.TokenID 
JOIN TokenAuthCode ON Token.ID=TokenAuthCode.TokenID 
WHERE Token.ControllerAddr={0} AND SubUnitAddr={1}", crd, addr)))
            {
                DataTable table = tokenDataSet.Tables[0];

                // No rows or several rows are treated alike and give ACCESS_GRANTED.
                if (table.Rows.Count != 1)
                {
                    permittedEventType = Net2EventTypes.EVENT_TYPE_ACCESS_GRANTED;
                }
                else
                {
                    // The single row's first column decides: 1 gives GRANTED, 2 gives
                    // PIN_ACCESS_GRANTED, 3 gives CODE_ACCESS_GRANTED and any other value gives
                    // ACCESS_GRANTED.
                    switch (Convert.ToInt32(table.Rows[0][0]))
                    {
                        case 1:
                            permittedEventType = Net2EventTypes.EVENT_TYPE_GRANTED;
                            break;
                        case 2:
                            permittedEventType = Net2EventTypes.EVENT_TYPE_PIN_ACCESS_GRANTED;
                            break;
                        case 3:
                            permittedEventType = Net2EventTypes.EVENT_TYPE_CODE_ACCESS_GRANTED;
                            break;
                        default:
                            permittedEventType = Net2EventTypes.EVENT_TYPE_ACCESS_GRANTED;
                            break;
                    }
                }
            }

            return permittedEventType;
        }
    }
}
