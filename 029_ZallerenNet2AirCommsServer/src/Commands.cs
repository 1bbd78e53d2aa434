namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// Command codes sent to a lock; the values are wire identifiers, so reordering members is
    /// harmless but changing a value breaks the protocol.
    /// </summary>
    public enum Commands
    {
        /// <summary>
        /// Codes in the 0x3000xxxx range are grouped apart from the 0x7000xxxx and 0x7100xxxx
        /// ranges below; keep new codes in the range of their group.
        /// </summary>
        RTC_WRITE = 0x30000001,
        OPEN_DOOR = 0x30000003,
        SESSION_ID = 0x30000000,
        PROCESS_SESSION = 0x30000006,
        SOUND_ALARM = 0x30000004,
        DATA_RESET = 0x30000007,
        COMPACT = 0x30000008,
        SWITCH_BANKS = 0x30000009,
        RESET_NANO = 0x3000000a,
        CLEAR_SESSION_MEM = 0x3000000b,
        CHANGE_FREQ = 0x3000000c,
        CHANGE_BRIDGE = 0x3000000d,
        UNBIND_BRIDGE = 0x3000000e,
        ECHO = 0x3000000f,
        START_SESSION = 0x30000010,
        TEST = 0x30000011,
        CLEAR_HOLIDAYS = 0x30000012,
        ENTER_BOOTLOADER = 0x30000017,
        START_INACTIVE_BANK_ERASE = 0x30000019,

        /// <summary>
        /// The 0x7000xxxx range holds the read-style requests that return data.
        /// </summary>
        SESSION_STATUS = 0x70000000,
        RTC_READ = 0x70000001,
        ACU_DETAIL = 0x70000002,
        GET_EVENTS = 0x70000005,

        EASYPROX_DIAG = 0x70000013,

        /// <summary>
        /// BIND takes the top value of the 0x7000xxxx range, so new codes in that range must stay
        /// below it.
        /// </summary>
        BIND = 0x7000FFFF,

        /// <summary>
        /// The 0x7100xxxx range holds messages raised by the lock rather than requested by the
        /// server.
        /// </summary>
        EVENTS_AVALIABLE = 0x71000001,
        IM_HERE = 0x71000000,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        AlarmSoundNano = SOUND_ALARM,
        CMD_DELETE_ALL_PUB_HOLIDAYS = CLEAR_HOLIDAYS,
        ChangeBridge = CHANGE_BRIDGE,
        // Sent as one byte (SendReadCommandPlusData): the low byte of the read request.
        DeviceDetailsSingle = ACU_DETAIL & 0xFF,
        DiagnosticTests = EASYPROX_DIAG & 0xFF,
        ERASE_BANK = START_INACTIVE_BANK_ERASE,
        EchoRequest = ECHO,
        FLIP_AIRGEN = SWITCH_BANKS,
        FLIP_AIRGEN_BOTH = 0x3000001a,
        OpenDoor = OPEN_DOOR,
        ReadDate = RTC_READ & 0xFF,
        RunTest = TEST,
        SetDateAsync = RTC_WRITE,
    };

    /// <summary>
    /// Members before GET_HITAG_SAMPLING_TIME are numbered implicitly from zero, so inserting one
    /// shifts every later value.
    /// </summary>
    public enum EasyproxDiagTypes
    {
        GET_ALL_DIAG,
        TOTAL_LOCK_ACTUATIONS_IN_LIFE,
        CURRENT_BATT_LOCK_ACTUATIONS,
        TOTAL_AWAKE_TIME_IN_LIFE,
        CURRENT_BATT_AWAKE_TIME,
        SAMPLED_BATTERY_VOLTAGE,
        AVERAGED_BATTERY_VOLTAGE,
        CURRENT_BATT_LOCK_MISFIRES,
        CURRENT_BATT_FIRST_ATTEMPT_MISFIRES,
        CURRENT_BATT_FALSE_WAKEUPS,
        CURRENT_BATT_VALID_ACCESS_WAKEUPS,
        CURRENT_BATT_INVALID_ACCESS_WAKEUPS,
        CURRENT_BATT_SCHEDULED_WAKEUPS,
        CURRENT_BATT_DATE_TIME_OF_FIRST_RTC_SET,
        GET_HITAG_SAMPLING_TIME = 0xFF
    };

    /// <summary>
    /// PENDING is negative so it stays distinct from the false and true states held by 0 and 1.
    /// </summary>
    public enum FirmwareUpdateRequiredMode
    {
        PENDING = -1,
        NOT_REQUIRED = 0,
        REQUIRED = 1,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        REQUEST_ENABLED = REQUIRED,
        REQUEST_DISABLED = NOT_REQUIRED,
        NONE = NOT_REQUIRED,
        WAINTING = REQUIRED + 1,
        INITIATED
    }
}
