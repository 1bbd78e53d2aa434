using System;

namespace Zalleren.Net2.TriggersActions
{
    // The enumerations the trigger and action code uses. Their declarations are not in the source;
    // names come from the callers, numbers are chosen plainly where no caller fixes them.

    /// <summary>
    /// What a relay or IO board output does; parsed by name from a rule's param1 ("open:10:1") and
    /// written by number into the IO board output command. The LangRefs are those of the same
    /// words in TARuleHistoryBuilder.ControlType.
    /// </summary>
    public enum RelayActionEnum
    {
        [LangRef(5592)]
        close = 0,
        [LangRef(704)]
        open = 1,
        [LangRef(5735)]
        toggle = 2
    }

    /// <summary>
    /// Unit of a relay or output duration; param1's third part ("open:10:1" is 10 seconds).
    /// Numbered as TARuleHistoryBuilder.enumInterval.
    /// </summary>
    public enum TimeIntervalEnum
    {
        milliseconds = 0,
        seconds = 1,
        minutes = 2,
        hours = 3
    }

    /// <summary>
    /// A door's reader action (ReaderActionType); numbered as the same column in Core's DoorManager.
    /// </summary>
    public enum ReaderActionEnum
    {
        Relay1Opens = 0,
        Relay2Opens = 1,
        Relay1Toggles = 2,
        BothRelaysOpen = 3
    }

    /// <summary>
    /// Door status bits (aco_status_flags, tblDoorStatus). DOOROPEN has the value of DoorOpen in
    /// Core's DoorManager.
    /// </summary>
    [Flags]
    public enum DoorStatusFlagEnum
    {
        DOOROPEN = 0x20,
        DoorIsOpen = DOOROPEN,
        DOOROPENING = 0x80,
        DoorIsSelected = 0x100,
        FLAG_PANELONLINE = 0x200,
        FLAG_FIREALARM = 0x400,
        Lockdown = 0x800
    }

    /// <summary>
    /// A rule's door control (tblRule.DeviceSubType); numbered as TARuleHistoryBuilder.ControlType.
    /// </summary>
    public enum ControlDoorEnum
    {
        Open = 1,
        HoldOpen = 2,
        Close = 3,
        Toggle = 4
    }

    /// <summary>
    /// Rule types (tblRule.RuleType) whose trigger TriggerValidation re-checks after a delay.
    /// </summary>
    public enum Net2RuleTypes
    {
        TRUE_ACU_ALARM = 1,
        TRUE_ACU_ONLINE = 2,
        TRUE_ACU_OFFLINE = 3,
        TRUE_INTRUDER_ARMED = 4,
        TRUE_INTRUDER_DISARMED = 5,
        TRUE_EXIT_PRESSED = 6,
        TRUE_EXIT_CLEARED = 7,
        TRUE_FIRE_UNRESOLVED = 8,
        TRUE_INPUT_ACTIVE = 9,
        TRUE_INPUT_INACTIVE = 10,
        TRUE_IOBOARD_ONLINE = 11,
        TRUE_IOBOARD_OFFLINE = 12,
        TRUE_LOCKDOWN_ACTIVE = 13,
        TRUE_LOCKDOWN_INACTIVE = 14,
        TRUE_BATTERY_LOW = 15
    }

    /// <summary>
    /// The rule types that are not device conditions, compared by number with Net2RuleTypes.
    /// </summary>
    public enum TriggerTypeEnum
    {
        Schedule = 16,
        Tag = 17
    }

    /// <summary>
    /// tbl_ev_stp_lock_down_control.lock_down_type; IsLockdownActive treats 1 as the timed type and
    /// leaves out 2.
    /// </summary>
    public enum LockdownRuleTypeEnum
    {
        None = 0,
        Timed = 1,
        Manual = 2
    }

    /// <summary>
    /// Which relay a door command drives; the number goes into the command's IsInput field.
    /// </summary>
    public enum ActionDoorEnum
    {
        none = 0,
        left = 1,
        right = 2,
        both = 3
    }

    /// <summary>
    /// tblSchedule.ScheduleType values the lockdown check counts.
    /// </summary>
    public enum Net2ScheduleTypeEnum
    {
        SCHEDULETYPE_LOCKDOWN = 1,
        SCHEDULETYPE_LOCKDOWNSEAL = 2,
        SCHEDULETYPE_CUSTOMERUSED0 = 3,
        SCHEDULETYPE_CUSTOMERUSED3 = 6
    }

    /// <summary>
    /// tbl_ev_trig_act.add_interval_type: a time of day added to the action time, or a fixed date.
    /// </summary>
    public enum RuleConfigCategoryEnum
    {
        ActionTime = 1,
        DateTime = 2
    }

    /// <summary>tblDoor.doorExitButtonState.</summary>
    public enum ExitButtonStateEnum
    {
        EXITCLEARED = 0,
        EXITPRESSED = 1
    }

    /// <summary>tblRule.RuleDeviceType; TriggerDetail's exit button query uses 2 for a door.</summary>
    public enum ActionDeviceTypeEnum
    {
        ACU = 1,
        ACU_DOOR = 2
    }

    /// <summary>Result of a firmware update as recorded for an IP device.</summary>
    public enum ModuleStandardFWUpdateResults
    {
        Success = 1,
        Fail = 2
    }
}
