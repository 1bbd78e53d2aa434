/*
 * Shared definitions for the comms server layer: a contract for queued messages, the wire function
 * codes with their replies, and the enums used for notifications, I/O kinds, bridge commands and
 * refresh flags. Nothing here runs. The types only fix names and numbers that senders and
 * receivers must agree on, so changing a number changes what goes over the wire or what a stored
 * value means. Many of the enums are numbered implicitly, so inserting or reordering members
 * shifts every later value.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Security.Cryptography;
using Zalleren.Net2.Comms.N2CE;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.CommsServerUtils
{
    #region INet2Message

    /// <summary>
    /// A queued message is exposed both as its whole byte frame (Message) and as its payload (Data,
    /// with DataHexEncoded as a text form), along with a sub-address, an id and a checksum byte.
    /// ChecksumOK and MoreDataAvailable have no setter, so callers can only read them through this
    /// interface.
    /// </summary>
    public interface INet2Message : IQueuedMessage
    {
        byte CheckSum { get; set; }
        bool MoreDataAvailable { get; }
        byte[] Message { get; }
        byte SubAddress { get; set; }
        string DataHexEncoded { get; }
        byte[] Data { get; set; }
        int MessageID { get; set; }
        bool AckReceived { get; set; }
        bool ChecksumOK { get; }
    }

    #endregion INet2Message

    #region FunctionCodes

    /// <summary>
    /// Function codes travel as request and reply pairs. In most pairs the reply is the request
    /// plus 5000: SET_TIME 10 is answered by ACK_SET_TIME 5010, and SET_BL_TIME 1001 by
    /// ACK_SET_BL_TIME 6001. Some replies sit elsewhere, such as the status and event replies.
    /// Several names share one value, and for such a value Enum.ToString may return either name, so
    /// compare values rather than names.
    /// </summary>
    public enum FunctionCodes
    {
        /// <summary>
        /// Marks a code that has not been set. It is negative, so it stays clear of every other
        /// code here, which are all zero or above.
        /// </summary>
        Undefined = -1,

        /// <summary>
        /// A status enquiry can be answered by either of the next two codes, so a receiver has to
        /// accept both.
        /// </summary>
        STATUS_ENQUIRY = 0,
        STATUS_DATA = 5001,
        STATUS_NODATA = 5002,

        /// <summary>
        /// The event replies sit at 9000 and 9100 rather than at 5001, which STATUS_DATA already
        /// uses.
        /// </summary>
        REQUEST_EVENT = 1,
        EVENT_MSG = 9000,
        ALARM_MSG = 9100,

        ACK_MESSAGE = 2,

        SET_EVENT_PRIORITY = 3,
        ACK_SET_EVENT_PRIORITY = 5003,

        WHOS_THERE = 4,
        WHOS_THERE_MODEM = 2004,
        IM_HERE = 5004,

        SHUT_UP = 5,
        ACK_SHUT_UP = 5005,

        WAKE_UP = 6,
        ACK_WAKE_UP = 5006,

        SET_POLLING_CONFIG = 7,
        ACK_SET_POLLING_CONFIG = 5007,

        SET_DEALER_ID = 8,
        ACK_SET_DEALER_ID = 5008,

        SET_LED_STYLE = 9,
        ACK_SET_LED_STYLE = 5009,

        SET_TIME = 10,
        ACK_SET_TIME = 5010,

        TIME_ENQUIRY = 11,
        TIME_MSG = 5011,

        SET_TIME_SLOT = 12,
        ACK_SET_TIME_SLOT = 5012,

        DEL_TIME_ZONE = 13,
        ACK_DEL_TIME_ZONE = 5013,

        GET_RTC_PARAM = 14,
        ACK_GET_RTC_PARAM = 5014,

        SET_RTC_PARAM = 15,
        ACK_SET_RTC_PARAM = 5015,

        SET_ACCESS_LEVEL = 16,
        ACK_SET_ACCESS_LEVEL = 5016,

        SET_REGION_ID = 17,
        ACK_SET_REGION_ID = 5017,

        SYNC_TIME = 18,
        ACK_SYNC_TIME = 5018,

        SET_KEYPAD_CODE = 20,
        ACK_SET_KEYPAD_CODE = 5020,

        DATA_RST = 30,
        ACK_DATA_RST = 5030,

        SET_DOOR_OPEN_TIME = 50,
        ACK_SET_DOOR_OPEN_TIME = 5050,

        SET_READER_CONFIG = 51,
        ACK_SET_READER_CONFIG = 5051,

        SET_DEVICE_CONFIG = 52,
        ACK_SET_DEVICE_CONFIG = 5052,

        SET_ALARM_CONFIG = 53,
        ACK_SET_ALARM_CONFIG = 5053,

        SET_RULES = 54,
        ACK_SET_RULES = 5054,

        SET_ALARM_INTEGRATION = 55,
        ACK_SET_ALARM_INTEGRATION = 5055,

        SET_DEVICE_CONFIG_II = 56,
        ACK_SET_DEVICE_CONFIG_II = 5056,

        SET_DEVICE_CONFIG_III = 57,
        ACK_SET_DEVICE_CONFIG_III = 5057,

        /// <summary>
        /// This pair uses 1017 and 6017, in the 1000 block, rather than following
        /// SET_DEVICE_CONFIG_III at 57.
        /// </summary>
        SET_DEVICE_CONFIG_IV = 1017,
        ACK_SET_DEVICE_CONFIG_IV = 6017,

        OPEN_DOOR = 60,
        ACK_OPEN_DOOR = 5060,

        OPEN_DOOR_EX = 61,
        ACK_OPEN_DOOR_EX = 5061,

        FLASH_ACCESS_PERMITTED = 65,
        ACK_FLASH_ACCESS_PERMITTED = 5065,

        FLASH_ACCESS_DENIED = 66,
        ACK_FLASH_ACCESS_DENIED = 5066,

        SOUND_ALARM = 70,
        ACK_SOUND_ALARM = 5070,

        SILENCE_ALARM = 71,
        ACK_SILENCE_ALARM = 5071,

        ENTER_LOCKDOWN = 72,
        ACK_ENTER_LOCKDOWN = 5072,

        END_LOCKDOWN = 73,
        ACK_END_LOCKDOWN = 5073,

        /// <summary>
        /// Like SET_DEVICE_CONFIG_IV, this pair sits in the 1000 block (1016 and 6016) and keeps
        /// the plus-5000 step.
        /// </summary>
        SET_DAYLIGHT_SAVING_TIME = 1016,
        ACK_SET_DAYLIGHT_SAVING_TIME = 6016,

        KEY_EXCHANGE_REQUEST = 110,
        KEY_EXCHANGE_RESPONSE = 5110,

        BLEEP = 75,
        ACK_BLEEP = 5075,

        SET_OCCUPANCY_STATE = 76,
        ACK_SET_OCCUPANCY_STATE = 5076,

        SET_USER_APB = 80,
        ACK_SET_USER_APB = 5080,

        RESET_USER_APB = 81,
        ACK_RESET_USER_APB = 5081,

        SET_USER_APB_II = 82,
        ACK_SET_USER_APB_II = 5082,

        RESET_USER_APB_II = 83,
        ACK_RESET_USER_APB_II = 5083,

        ACU_DETAIL_ENQUIRY = 100,
        ACU_DETAIL_DATA = 5100,

        REQUEST_EVENT_II = 101,
        SEND_BLOCK_EVENTS = 5101,

        ACU_GETFIRMWARE_DETAILS = 102,
        ACU_FIRMWARE_DATA = 5102,

        SET_USER_RECORD = 200,
        ACK_SET_USER_RECORD = 5200,

        REMOVE_USER_RECORD = 201,
        ACK_REMOVE_USER_RECORD = 5201,

        REMOVE_CARD = 202,
        ACK_REMOVE_CARD = 5202,

        GET_USER_RECORD = 203,
        USER_RECORD_MSG = 5203,

        SET_OUTLOOK = 204,
        ACK_SET_OUTLOOK = 5204,

        SET_OUTLOOK_II = 208,
        ACK_SET_OUTLOOK_II = 5208,

        GET_OUTLOOK = 205,
        OUTLOOK_MSG = 5205,

        SET_USER_RECORD_II = 206,
        ACK_SET_USER_RECORD_II = 5206,

        SET_USER_RECORD_III = 207,
        ACK_SET_USER_RECORD_III = 5207,

        REMOVE_USER_RECORD_II = 209,
        ACK_REMOVE_USER_RECORD_II = 5209,

        OPEN_FIRE_DOORS = 250,
        ACK_OPEN_FIRE_DOORS = 5250,
        
        SET_OFFLINE = 260,
        ACK_SET_OFFLINE = 5260,



        DELETE_ALL_USER_RECORDS = 300,
        ACK_DELETE_ALL_USER_RECORDS = 5300,

        DELETE_ALL_TIME_SLOTS = 301,
        ACK_DELETE_ALL_TIME_SLOTS = 5301,

        SET_ALL_EVENT_PRIORITY = 302,
        ACK_SET_ALL_EVENT_PRIORITY = 5302,

        DELETE_ALL_CODES = 303,
        ACK_DELETE_ALL_CODES = 5303,

        DELETE_ALL_PUBLIC_HOLS = 304,
        ACK_DELETE_ALL_PUBLIC_HOLS = 5304,

        DELETE_ALL_TZ_ACTIONS = 305,
        ACK_DELETE_ALL_TZ_ACTIONS = 5305,

        DELETE_ALL_ACCESS_LEVELS = 306,
        ACK_DELETE_ALL_ACCESS_LEVELS = 5306,


        BL_DATA_RST = 1000,
        ACK_BL_DATA_RST = 6000,

        SET_BL_TIME = 1001,
        ACK_SET_BL_TIME = 6001,

        BL_GET_TIME = 1002,
        BL_TIME_MSG = 6002,

        SET_BL_TIME_ACTION = 1003,
        ACK_SET_BL_TIME_ACTION = 6003,

        GET_BL_TIME_ACTION = 1004,
        BL_TIME_ACTION_MSG = 6004,

        SET_BL_DOOR_OPEN_TIME = 1005,
        ACK_SET_BL_DOOR_OPEN_TIME = 6005,

        GET_BL_DOOR_OPEN_TIME = 1006,
        BL_DOOR_OPEN_TIME_MSG = 6006,

        SET_CARD_MASK = 1007,
        ACK_SET_CARD_MASK = 6007,

        GET_CARD_MASK = 1008,
        CARD_MASK_MSG = 6008,

        SET_CARD_BAR = 1009,
        ACK_SET_CARD_BAR = 6009,

        GET_CARD_BAR = 1010,
        CARD_BAR_MSG = 6010,

        SET_DAYLIGHT_SAVING = 1011,
        ACK_SET_DAYLIGHT_SAVING = 6011,

        GET_DAYLIGHT_SAVING = 1012,
        DAYLIGHT_SAVING_MSG = 6012,

        SET_PUBLIC_HOLIDAY = 1013,
        ACK_SET_PUBLIC_HOLIDAY = 6013,

        SET_PUBLIC_HOLIDAY_II = 1018,
        ACK_SET_PUBLIC_HOLIDAY_II = 601,

        GET_PUBLIC_HOLIDAY = 1014,
        PUBLIC_HOLIDAY_MSG = 6014,

        GET_BL_EVENT = 1015,
        BL_EVENT_MSG = 6015,


        /// <summary>
        /// These three are the highest codes. Together with 9994 to 9996 below, they lie above
        /// every reply code, the largest of which is ACK_WRITE_RTC_PARAM at 9981, so a value of
        /// 9994 or more is one of these results.
        /// </summary>
        MESSAGE_FAILED = 9997,
        INVALID_RESPONSE = 9998,
        INVALID_MESSAGE = 9999,


        /// <summary>Intercom Function Codes</summary>
        SET_ID = 0X1324,
        /// <summary>
        /// SET_ID is written in hex: 0x1324 is 4900, which pairs it with ACK_SET_ID 9900. The
        /// intercom acks that follow are each their request plus 5000, for example UPDATE_FIRMWARE
        /// 4910 and ACK_UPDATE_FIRMWARE 9910, or WRITE_FINGER_TEMPLATE 4444 and 9444.
        /// </summary>
        ACK_SET_ID = 9900,

        UPDATE_FIRMWARE = 4910,
        ACK_UPDATE_FIRMWARE = 9910,

        REQUEST_DUMMY_EVENT = 4920,
        DUMMY_EVENT_MSG = 9920,

        GENERATE_EVENTS = 4930,
        ACK_GENERATE_EVENTS = 9930,

        RESET_ACU = 4940,
        ACK_RESET_ACU = 9940,

        SELF_TEST_MODE = 4950,
        ACK_SELF_TEST_MODE = 9950,

        SELF_TEST_MODE_II = 4951,
        ACK_SELF_TEST_MODE_II = 9951,

        READ_BLOCK = 4955,
        ACK_READ_BLOCK = 9955,

        WRITE_BLOCK = 4956,
        ACK_WRITE_BLOCK = 9956,

        SET_WATCHDOG_FLAG = 4957,
        ACK_SET_WATCHDOG_FLAG = 9957,

        TEST_WATCH_DOG = 4958,
        ACK_TEST_WATCH_DOG = 9958,

        GET_CHECK_SUM = 4960,
        CHECK_SUM_MSG = 9960,

        CALC_CHECK_SUM = 4961,
        ACK_CALC_CHECK_SUM = 9961,

        CARD_SIM = 4970,
        ACK_CARD_SIM = 9970,

        READ_RTC_PARAM = 4980,
        ACK_READ_RTC_PARAM = 9980,

        WRITE_RTC_PARAM = 4981,
        ACK_WRITE_RTC_PARAM = 9981,

        WRITE_FINGER_TEMPLATE = 4444,
        ACK_WRITE_FINGER_TEMPLATE = 9444,

        WRITE_FINGER_PARAMETERS = 4445,
        ACK_WRITE_FINGER_PARAMETERS = 9445,

        WRITE_SIM_NUM_ACUS = 4446,
        ACK_WRITE_SIM_NUM_ACUS = 9446,


        INVALID_UNENC = 9996,
        INVALID_ENC_FAIL = 9995,

        /// <summary>
        /// The reply that carries a block of events (to REQUEST_EVENT_II); its second data byte
        /// tells whether more events are waiting (MultipleEventResponse).
        /// </summary>
        GetEvent = SEND_BLOCK_EVENTS,

        // The names the comms server (036) uses. Where a name means a code above it is that code;
        // the others' wire codes are not in the source, so they take a block of their own from
        // 7000 (their plus-128 replies, which CommsChannel also accepts, stay clear of every code
        // here).
        AcuDisconnectedHanshakeOrStatusReponse = 7000,
        /// <summary>
        /// The members from here to fcSetFireStateExtended have no explicit value, so each one is
        /// one more than the line before it: AcuReportsAcuDisconnected is 7001, NotAcknowledge is
        /// 7021 and fcSetFireStateExtended is 7042. Adding or moving a member here renumbers every
        /// member after it.
        /// </summary>
        AcuReportsAcuDisconnected,
        Add8Events,
        AddCardToAllowedList,
        AlarmNonContiguous,
        AlarmNonContiguousDateTime,
        AssortedReset,
        AssortedSetDownloadFirmwareMode,
        ClearAllowedCardlist,
        DataDownload,
        EncryptedAcuDisconnectedHandshakeOrStatusReponse,
        EventPollRequestHasNoTrafficToSend,
        EventPollRequestHasTrafficToSend,
        EventsAvailable,
        ExtendedAcuDisconnectedHandshakeOrStatusReponse,
        FirmwareNackInvalidFirmwareVersion,
        FirmwareNackOutOfStepSetDownloadBlock,
        FirmwareUpdateResponseEnd,
        FirmwareUpdateResponseStart,
        GetExtendedAcuStatus,
        HostReportAcuDisconnected,
        NotAcknowledge,
        OLREG_PORT_INFO_0,
        REQUEST_DEVICE_INFO,
        ReadAcCs,
        ReadStat,
        RemoteFirmwareDownloadTransferRecovery,
        RemotePasswordAccepted,
        RemotePasswordChallenge,
        RemotePasswordDenied,
        RemoveCardFromAllowedList,
        SetEncryptionKey,
        SetSerialAddress,
        SetStat,
        SetterminalMode,
        TimeZoneSet,
        UpdatePcConnectionStatus,
        cmdSetOOLMode,
        cmdSetOpenList,
        cmdSetPinAndCard,
        fcGetEvents,
        fcSetFireState,
        fcSetFireStateExtended,

        /// <summary>A local status result like those from 9995 up: no reply came.</summary>
        NO_ACU_RESPONSE = 9994,

        /// <summary>
        /// From here on, every name is an alias that takes the value of the code it names, so Poll
        /// is 0 and B_NAK is 7021. A switch that lists both an alias and its target does not
        /// compile, because they are the same constant.
        /// </summary>
        Poll = STATUS_ENQUIRY,
        PollEvent = REQUEST_EVENT,
        Acknowledge = ACK_MESSAGE,
        B_NAK = NotAcknowledge,
        Detect = WHOS_THERE,
        OPENDOOR = OPEN_DOOR,
        OPENDOOR_EX = OPEN_DOOR_EX,
        cmdOpenDoor = OPEN_DOOR,
        SetRemoteTime = SET_TIME,
        SetDSTStatus = SET_DAYLIGHT_SAVING_TIME,
        GetACUVersionDetail = ACU_DETAIL_ENQUIRY,
        SendACUVersionDetail = ACU_DETAIL_DATA,
        GetAndUpdateEvents = REQUEST_EVENT_II,
        GetFirmwareVersion = ACU_GETFIRMWARE_DETAILS,
        AcuVersion = ACU_FIRMWARE_DATA,
        SoftwareReset = RESET_ACU
    }

    /// <summary>
    /// Second data byte of a GetEvent reply.
    /// </summary>
    public enum MultipleEventResponse
    {
        /// <summary>
        /// Only the value 1 is named. Casting any other byte still gives a MultipleEventResponse,
        /// but Enum.IsDefined reports it as undefined.
        /// </summary>
        MoreEventsAvailable = 1
    }

    #endregion FunctionCodes

    #region INet2Notify

    /// <summary>
    /// RefreshRecordsets is an int, so it can carry a bitwise OR of REFRESH_RECORDSETS flags. The
    /// event time, type, sub-type and AcuStatusChanged are read-only here, while the address,
    /// sub-address and card number can be set.
    /// </summary>
    public interface INet2Notify
    {
        uint Addrs { get; set; }
        byte SubAddrs { get; set; }
        uint CardNumber { get; set; }
        DateTime EventDateTime { get; }
        int EventTypeAsInt { get; }
        Net2EventSubTypes EventSubType { get; }
        bool AcuStatusChanged { get; }
        int RefreshRecordsets { get; set; }
    }

    #endregion

    #region Control characters

    /// <summary>
    /// STX and ETX are 254 and 255. Both fit in a byte, so they can be cast to byte to mark the
    /// start and end of a frame.
    /// </summary>
    public enum Net2ControlCharacters
    {
        STX = 254,
        ETX = 255
    };

    #endregion Control characters

    #region IO type

    /// <summary>
    /// Members are numbered 0 to 5 in declaration order (DigitalInputs is 0 and CosMask is 5), so
    /// reordering them changes any stored or sent value.
    /// </summary>
    public enum IOType
    {
        DigitalInputs,
        DigitalOutputs,
        AnalogueInputs,
        AnalogueOutputs,
        Relay,
        CosMask
    };

    #endregion IO type

    #region Notifications

    /// <summary>
    /// Numbered implicitly from None at 0, so a member inserted before the end shifts every value
    /// after it; the aliases at the end reuse existing values rather than taking new ones. The
    /// Description texts can be read by reflection through DescriptionAttribute to give a display
    /// message for a kind.
    /// </summary>
    public enum NOTIFICATION_TYPE
    {
        None,
        AcuStatus,
        AcuStatusEx,
        AntiPassbackEvent,
        Net2Event,
        Net2EventEx,
        ModemStatus,
        NewEvents,
        [Description("Detecting ACUS; please standby")]
        DetectProgress,
        [Description("Preparing to update firmware")]
        UpdatePreparation,
        [Description("Started firmware update")]
        UpdateStarted,
        [Description("Firmware update in progress; please standby")]
        UpdateProgress,
        [Description("Firmware update was Successful")]
        UpdateSuccess,
        [Description("Failed to update firmware;ensure only one ACU per channel is in download mode")]
        UpdateFailed,
        Refresh,
        UpdateActions,
        TimeAndAttendance,
        CommsServerDetectComplete,
        AirCommsServerDetectComplete,
        /// <summary>
        /// EditorBrowsable(Never) only hides this member from IntelliSense lists. It can still be
        /// used like any other member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        EasyproxDiagnostics,
        UpdateLockdownStatus,
        FireAlarmAutoReset,
        UpdateFailedFirmwareFaultVersion,

        // The kinds Net2Notification writes as tagged commands (ToXMLCommand).
        UNDEFINED,
        EVENT,
        NEW_EVENT,
        MAJOR_EVENT,
        MINOR_EVENT,
        INPUT_EVENT,
        OUTPUT_EVENT,
        ACU_ADDED,
        ACU_DOOR_MODE_CHANGE,
        NUMBER_ACUS_NEEDING_UPDATE,
        UPADTE_VERSION,
        UPLOAD_COUNTS,
        DEVICE_ONLINE,
        DEVICE_ONLINE_CHANGED,
        FUNCTION_SCHEMA_CHANGED,

        // The kinds the air server (029) raises.
        NANO_LIBRARY_CALL_FAILURE,
        DOOR_STATE_SYNCHRONISATION_COMPLETE,
        ENGINE_MANAGER_ACTION_FAILED,
        RESTART_BACKEND_COMMAND,
        UPDATE_ALV_NANO,
        NET2_EVENT,
        STATUS,
        Net2Comms,
        AirComms,
        AirCommsServerStatusChange,
        NET2_EASYPROX_MULTI_MODE_READER_DIAG_NOTIFICATION,

        // The kinds the comms server (036) raises: the same value where a kind above means the
        // same, new members otherwise.
        ACTION_ADDED,
        ACU_DETECTED,
        ALERT_COMMS_ALREADY_IN_USE,
        AcuOffline,
        BRIDGE_CONNECTED,
        FIRE_ALARM,
        FIRMWARE_UPDATE,
        Free,
        NOTIFICATION_TYPE_ASSOC_CONFIG_CHANGED,
        NOTIFICATION_TYPE_DEVICE_EVENT,
        NOTIFICATION_TYPE_DOOR_EVENT,
        NOTIFICATION_TYPE_FIRE_POLL,
        NOTIFICATION_TYPE_POLL,
        NOTIFICATION_TYPE_TA_AW,
        Online,
        UploadAbort,
        ACUStatus = AcuStatus,
        DETECT_COMPLETE = CommsServerDetectComplete,
        NOTIFICATION_TYPE_TA = TimeAndAttendance,
        Status = STATUS,
        /// <summary>
        /// FirmwareUpdated shares UpdateSuccess's value and repeats its Description, so whichever
        /// name a lookup by value returns, the text is the same.
        /// </summary>
        [Description("Firmware update was Successful")]
        FirmwareUpdated = UpdateSuccess,
        UploadNotice = UPLOAD_COUNTS
    };

    #endregion Notifications

    #region NetworkBridgeSrvCommands

    /// <summary>
    /// Numbered 0 to 3 in declaration order.
    /// </summary>
    public enum NetworkBridgeSrvCommands
    {
        Send,
        EnablePolling,
        DisablePolling,
        UpdateKey
    };

    #endregion NetworkBridgeSrvCommands

    #region Refresh recordsets

    /// <summary>
    /// Bit flags: each member from RefreshTimezones to RefreshReportGroups is its own bit, from 0x1
    /// up to 0x80000 (bits 0 to 19). Several can therefore be ORed into one int and tested with
    /// (value &amp; flag) != 0. RefreshAll, 0x7fffffff, sets bits 0 to 30, which covers every named
    /// bit and the unused ones above them. The enum has no [Flags] attribute, so ToString on a
    /// combination such as 0x3 gives "3" rather than the member names.
    /// </summary>
    public enum REFRESH_RECORDSETS
    {
        RefreshNone = 0,
        RefreshTimezones = 0x00000001,
        RefreshTimeslots = 0x00000002,
        RefreshAccessLevels = 0x00000004,
        RefreshActiveAreas = 0x00000008,
        RefreshReaderTypes = 0x00000010,
        RefreshKeypadTypes = 0x00000020,
        RefreshCardFormats = 0x00000040,
        RefreshOperatingModes = 0x00000080,
        RefreshAcuConfig = 0x00000100,
        RefreshDepartments = 0x00000200,
        RefreshCardTypes = 0x00000400,
        RefreshFieldNames = 0x00000800,
        RefreshAccessLevelMembers = 0x00001000,
        RefreshAreas = 0x00002000,
        RefreshAreaGateways = 0x00004000,
        RefreshPeripherals = 0x00008000,
        RefreshSiteGraphics = 0x00010000,
        RefreshPartitions = 0x00020000,
        RefreshDoorGroups = 0x00040000,
        RefreshReportGroups = 0x00080000,
        RefreshAll = 0x7fffffff
    }

    #endregion Refresh recordsets
}
