namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// INVALID is zero so a default value never passes for a real record type.
    /// </summary>
    public enum RecordType
    {
        INVALID = 0,
        CARD,
        CODE,
        PIN,
        USER,
        TIME_SLOT,
        RTC,
        ACCESS_LEVEL,
        /// <summary>
        /// Member name kept as written; renaming it changes the source API but not the value.
        /// </summary>
        ACEESS_LEVEL_ALLOC,
        EVENT,
        CONFIG,
        ALARM_ENABLE,
        HOLIDAY,

        // Names the callers use that the declaration above lacks: new members, or the same
        // value under the caller's name where one member already means it.
        Card = CARD,
        Code = CODE,
        Pin = PIN,
        rtAirUser = USER,
        rtAirTimeSlots = TIME_SLOT,
        RealTimeClock = RTC,
        AccessLevelWriter = ACCESS_LEVEL,
        AccessLevelsAllocation = ACEESS_LEVEL_ALLOC,
        Event = EVENT,
        Config = CONFIG,
        AlarmEnableConfig = ALARM_ENABLE,
        PublicHoliday = HOLIDAY,
        BRIDGEDETAILS,
    }
}
