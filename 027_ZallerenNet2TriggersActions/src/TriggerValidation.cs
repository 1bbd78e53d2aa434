using System;
using System.Data;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
    /// <summary> Trigger validation class containing checks to see if a trigger is still
    /// valid based on the current state of the system</summary>
    public class TriggerValidation
    {
        #region Public Functions

        /// <summary>
        /// Checks to see if the passed trigger is still valid based on the current state of the system
        /// </summary>
        /// <param name="trigger">Event trigger details</param>
        /// <returns>True or false based on whether or not the trigger is still valid</returns>
        public bool TriggerStillValid(TriggerDetail trigger)
        {
            // Dispatches on the rule type. Any rule type not listed here is reported as no longer
            // valid, so its delayed action is not confirmed.
            switch (trigger.RuleType)
            {
				case Net2RuleTypes.TRUE_ACU_ALARM:
					return CheckACUAlarmStatus(trigger);
                case Net2RuleTypes.TRUE_ACU_ONLINE:
                    return CheckACUOnlineStatus(trigger, true);
                case Net2RuleTypes.TRUE_ACU_OFFLINE:
                    return CheckACUOnlineStatus(trigger, false);
                case Net2RuleTypes.TRUE_INTRUDER_ARMED:
                    return CheckIntruderAlarmStatus(trigger, true);
                case Net2RuleTypes.TRUE_INTRUDER_DISARMED:
                    return CheckIntruderAlarmStatus(trigger, false);
                case Net2RuleTypes.TRUE_EXIT_PRESSED:
				// Pressed and cleared share one check. That check compares the current button
				// state with the rule type that fired.
				case Net2RuleTypes.TRUE_EXIT_CLEARED:
                    return CheckExitButtonStatus(trigger);
                case Net2RuleTypes.TRUE_FIRE_UNRESOLVED:
                    return CheckFireAlarmStatus(trigger);
                case Net2RuleTypes.TRUE_INPUT_ACTIVE:
                    return CheckInputStatus(trigger, true);
                case Net2RuleTypes.TRUE_INPUT_INACTIVE:
                    return CheckInputStatus(trigger, false);
                case Net2RuleTypes.TRUE_IOBOARD_ONLINE:
                    return CheckIOBoardOnlineStatus(trigger, true);
                case Net2RuleTypes.TRUE_IOBOARD_OFFLINE:
                    return CheckIOBoardOnlineStatus(trigger, false);
                case Net2RuleTypes.TRUE_LOCKDOWN_ACTIVE:
                    // Lockdown is system-wide, so the trigger's address and event are not passed
                    // on.
                    return CheckLockdownStatus(true);
                case Net2RuleTypes.TRUE_LOCKDOWN_INACTIVE:
                    return CheckLockdownStatus(false);
                case Net2RuleTypes.TRUE_BATTERY_LOW:
                    return CheckBatteryLevel(trigger);
                default:
                    // Unlisted rule types fall through to false.
                    return (false);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Check the ACU alarm status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <returns>Whether the alarm is still active</returns>
        private static bool CheckACUAlarmStatus(TriggerDetail trigger)
        {
			bool bTriggerStillValid = true;
			string strPanelOnlineSQL = "SELECT DoorStatusFlagbitmask, EventType FROM tblDoorStatus WHERE DoorStatusFlagValue = @PanelOnline AND DoorStatusFlagDoorID = @DoorID ORDER BY DoorStatusFlagID DESC";
			using (DataSet dsPanelOnline = DataProvider.GetDataSet(strPanelOnlineSQL,
				new System.Data.SqlClient.SqlParameter("@PanelOnline", SqlDbType.Int) { Value = (int)DoorStatusFlagEnum.FLAG_PANELONLINE },
				new System.Data.SqlClient.SqlParameter("@DoorID", SqlDbType.Int) { Value = trigger.Address }))
			{
				// Only the first row of the first table is read. A result with no rows throws here
				// instead of returning false.
				DoorStatusFlagEnum mask = (DoorStatusFlagEnum)Convert.ToInt32(dsPanelOnline.Tables[0].Rows[0]["DoorStatusFlagbitmask"]);

				Net2EventTypes evType = (Net2EventTypes)Convert.ToInt32(dsPanelOnline.Tables[0].Rows[0]["EventType"]);

				// The outcome depends on the event type of the latest status row. Panel online
				// tests one door flag, panel offline tests another, and any other event requires
				// exactly one row in a second result table.
				switch (evType)
				{
					case Net2EventTypes.EVT_PANEL_ONLINE:
					case Net2EventTypes.EVT_WDOG_PANEL_ONLINE:
					{
						bTriggerStillValid = (mask & DoorStatusFlagEnum.DOOROPEN) == DoorStatusFlagEnum.DOOROPEN;
						break;
					}
					case Net2EventTypes.EVT_PANEL_OFFLINE:
					case Net2EventTypes.EVT_WDOG_PANEL_OFFLINE:
					{
						bTriggerStillValid = (mask & DoorStatusFlagEnum.DOOROPENING) == DoorStatusFlagEnum.DOOROPENING;
						break;
					}
					default:
					{
						bTriggerStillValid = dsPanelOnline.Tables[1].Rows.Count == 1;
						break;
					}
				}
			}
			return bTriggerStillValid;
		}

        /// <summary>
        /// Check the ACU online status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <param name="checkonline">Whether to check for an online condition, false for offline</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckACUOnlineStatus(TriggerDetail trigger, bool checkonline)
        {
            string strPanelOnlineSQL = "select isOnline from tblDoor where doorModuleAddress = {0}";
            // A missing row gives the default of -1. Convert.ToBoolean turns any non-zero value
            // into true, so a door that is not found counts as online.
            bool bPanelOnline = Convert.ToBoolean(DataProvider.ExecuteScalar(String.Format(strPanelOnlineSQL, trigger.Address), -1));

            return checkonline ? bPanelOnline : !bPanelOnline;
        }

        /// <summary>
        /// Check the intruder alarm armed status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <param name="checkarmed">Whether to check for an armed condition, false for disarmed</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckIntruderAlarmStatus(TriggerDetail trigger, bool checkarmed)
        {
            string strFlagValueSQL = "SELECT DoorStatusFlagbitmask FROM tblDoorStatus WHERE DoorStatusFlagDoorID = {0} ORDER BY DoorStatusFlagID DESC";
            // The door's latest status bitmask is used as the flag mask. Only bit 0 decides the
            // result, with set meaning armed and clear meaning disarmed.
            DoorStatusFlagEnum mask = (DoorStatusFlagEnum)Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strFlagValueSQL, trigger.Address), -1));

            // The disarmed branch is the plain negation of the armed test. For example, a mask of
            // 6 has bit 0 clear, so it is disarmed.
            return checkarmed ? ((int)mask & 1) == 1
                                : (((int)mask & 1) == 1) == false;
        }

        /// <summary>
        /// Check the exit button status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckExitButtonStatus(TriggerDetail trigger)
        {
            bool bExitButton = true;
            string strExitButtonSQL = "select doorExitButtonTime, doorExitButtonState, RuleId from tblDoor join tblRule on tblDoor.doorDeviceID = tblRule.RuleDeviceID" +
                                        " and RuleDeviceType = @DoorType and doorModuleAddress = {0}";
            // The second format argument is not referenced by the query text, so only the address
            // is substituted; the door device type is passed as @DoorType.
            using (DataSet dsExitButton = DataProvider.GetDataSet(String.Format(strExitButtonSQL, trigger.Address, (int)ActionDeviceTypeEnum.ACU_DOOR),
                new System.Data.SqlClient.SqlParameter("@DoorType", SqlDbType.Int) { Value = (int)ActionDeviceTypeEnum.ACU_DOOR }))
            {
				// With no matching door and rule row the trigger stays valid. It is invalidated
				// only when a row exists and its state does not match the rule type.
				if (dsExitButton.Tables[0].Rows.Count > 0)
                {
                    DataRow row = dsExitButton.Tables[0].Rows[0];
                    bool bPressed = Convert.ToInt32(row["doorExitButtonState"]) == (int)ExitButtonStateEnum.EXITPRESSED;
                    if (bPressed != (trigger.RuleType == Net2RuleTypes.TRUE_EXIT_PRESSED))
                    {
                        bExitButton = false; // Exit button state no longer matches the rule, delay has expired
                    }
                }
            }
            return bExitButton;
        }

        /// <summary>
        /// Check the fire alarm status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckFireAlarmStatus(TriggerDetail trigger)
        {
            // Only status rows from the last 90 days count. The cutoff is the local date, for
            // example a check made on day 100 looks back to day 10.
            DateTime dLastDay = DateTime.Now.AddDays(-90);
			string strFireAlarmSQL = "SELECT DoorStatusFlagbitmask FROM tblDoorStatus WHERE DoorStatusFlagValue = {1} AND DoorStatusFlagDoorID = {0} AND Cast(EventDateTime as Date) >= '{2}' ORDER BY DoorStatusFlagId DESC";

            // The newest matching row's bitmask decides the result. No row gives -1, so the fire
            // alarm is treated as resolved.
            return Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strFireAlarmSQL, trigger.Address, (int)DoorStatusFlagEnum.FLAG_FIREALARM, dLastDay.ToString("yyyy-MM-dd")), -1)) > 0;
        }

        /// <summary>
        /// Check the IOBoard input status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <param name="checkpressed">Whether to check for an input state of on, false for off</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckInputStatus(TriggerDetail trigger, bool checkpressed)
        {
            string strInputSQL = "select inputState from tblInput where inputID = {0}";
            int nInputState = Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strInputSQL, trigger.Address), -1));

            // Only exactly 1 or exactly 0 match. The -1 given for a missing input satisfies
            // neither, so both checks return false.
            return checkpressed ? (nInputState == 1) : (nInputState == 0);
        }

        /// <summary>
        /// Check IOBoard online status
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <param name="checkonline">Whether to check for an online condition, false for offline</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckIOBoardOnlineStatus(TriggerDetail trigger, bool checkonline)
        {
            string strOnlineSQL = "select BoardOffline from tblIOBoard where IOBoardID = {0}";
            int nOffline = Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strOnlineSQL, trigger.Address), -1));

            // BoardOffline equal to 0 is what the online check accepts, and 1 is what the offline
            // check accepts. A missing board gives -1 and fails both.
            return checkonline ? (nOffline == 0) : (nOffline == 1);
        }

        /// <summary>
        /// Checks whether the ACU battery level is low
        /// </summary>
        /// <param name="trigger">Trigger details</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckBatteryLevel(TriggerDetail trigger)
        {
            string strBatterySQL = "select doorBatteryStatus from tblDoor where doorModuleAddress = {0}";
            int nBatteryStatus = Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strBatterySQL, trigger.Address), -1));

            // Any status of 2 or less counts as low. That includes the -1 returned when no door
            // row is found.
            return (nBatteryStatus <= 2);
        }

        /// <summary>
        /// Check lockdown active status
        /// </summary>
        /// <param name="checkactive">Whether to check for an active condition, false for inactive</param>
        /// <returns>True or false depending whether the device's status matches the requirements</returns>
        private static bool CheckLockdownStatus(bool checkactive)
        {
            string strLockdownSQL = "select count(*) from tblSchedule where ScheduleType = {0}";
            // The query has only one placeholder, so just the first extra argument is used. Active
            // checks the lockdown-seal type and inactive checks the customer-used-0 type.
            strLockdownSQL = checkactive ? string.Format(strLockdownSQL, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_LOCKDOWNSEAL, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_CUSTOMERUSED0, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_CUSTOMERUSED3) :
                 string.Format(strLockdownSQL, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_CUSTOMERUSED0, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_LOCKDOWNSEAL, (int)Net2ScheduleTypeEnum.SCHEDULETYPE_LOCKDOWN);
            // This holds only when at least one schedule of that type exists.
            return Convert.ToInt32(DataProvider.ExecuteScalar(strLockdownSQL, -1)) > 0;
        }

        #endregion
    }
}
