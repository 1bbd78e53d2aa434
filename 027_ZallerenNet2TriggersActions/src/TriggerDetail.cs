using System;
using System.Data;
using Zalleren.Net2.Utils;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.TriggersActions
{
    /// <summary> Object defining the trigger details </summary>
    public class TriggerDetail
    {
        #region Properties

        /// <summary> Returns or sets the trigger ID </summary>
        internal int RuleID
        { get; set; }

        /// <summary> Returns or sets the trigger description </summary>
        internal string Description
        { get; set; }

        /// <summary> Returns or sets whether the trigger is active </summary>
        internal bool Active
        { get; set; }

        /// <summary> Returns or sets the trigger event datatype </summary>
        internal Net2RuleTypes RuleType
        { get; set; }

        /// <summary> Returns or sets the device generating the trigger </summary>
        internal int Address
        { get; set; }

        /// <summary> Returns or sets the event generating the trigger </summary>
        internal int EventID
        { get; set; }

        /// <summary> Returns or sets the delay time before running the action </summary>
        internal DateTime DelayInterval
        { get; set; }

        /// <summary> Returns or sets the door control type </summary>
        internal ControlDoorEnum ControlDoorType
        { get; set; }

        /// <summary> Returns or sets the trigger validation requirements </summary>
        internal bool ValidateTrigger
        { get; set; }

        /// <summary> Returns or sets the user ID of user triggering event </summary>
        internal int UserId
        { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary> Constructor for empty trigger details </summary>
        internal TriggerDetail()
        {
        }

        /// <summary>
        /// Constructor for trigger details if existing trigger fires
        /// </summary>
        /// <param name="ruleid">Trigger rule id</param>
        /// <param name="ruletype">Trigger rule type</param>
        /// <param name="address">Trigger rule device address</param>
        /// <param name="eventid">Event id of last generated event</param>
        /// <param name="delayinterval">Trigger delay in seconds</param>
        /// <param name="validatetrigger">Whether to check the trigger is still valid after delay</param>
        internal TriggerDetail(int ruleid, Net2RuleTypes ruletype, int address, int eventid, DateTime delayinterval, bool validatetrigger)
        {
            // DelayInterval and ValidateTrigger are taken as given here. No rule row is read, so
            // Description, Active and ControlDoorType keep their defaults.
            RuleID = ruleid;
            RuleType = ruletype;
            Address = address;
            DelayInterval = delayinterval;
            EventID = eventid;
            ValidateTrigger = validatetrigger;
        }

        /// <summary> Constructor for trigger details taken from an action</summary>
        /// <param name="action">Action to take the trigger details from</param>
        internal TriggerDetail(ActionDetail action)
        {
            EventID = action.EventID;
            Address = action.Address;
            RuleID = action.RuleID;
            UserId = action.UserID;
            // The rule lookup runs after Address is copied from the action. If the rule row
            // exists, it overwrites Address with RuleDeviceId.
            GetRuleDetailsFromRuleID(RuleID);
        }

        /// <summary> Constructor for system generated trigger</summary>
        /// <param name="evt">System generated trigger to handle</param>
        internal TriggerDetail(Net2DbEvent evt)
        {
            EventID = evt.EventId;
            // The event address is narrowed to int here. It is later replaced by the rule's device
            // ID if a rule is found.
            Address = (int)evt.Addrs;

            int nRuleID = -1;

            string strExitButtonSQL = "select RuleId from tblDoor, tblRule, tblEvent where tblDoor.doorDeviceID = tblRule.RuleDeviceID" +
                    " and RuleDeviceType = 2 and eventID = {0} and tblDoor.doorModuleAddress = tblEvent.EventUnitID";

            // A missing match leaves -1. The lookup below then finds no rule, and only EventID and
            // Address stay set.
            nRuleID = Convert.ToInt32(DataProvider.ExecuteScalar(String.Format(strExitButtonSQL, evt.EventId), -1));

            // The first rule matching the event's door is used.
            GetRuleDetailsFromRuleID(nRuleID);
        }

        /// <summary>
        /// Constructer for trigger information from table
        /// </summary>
        /// <param name="ruleid">Trigger rule id</param>
        internal TriggerDetail(int ruleid)
        {
            GetRuleDetailsFromRuleID(ruleid);
        }

        /// <summary>
        /// Get trigger information from database using the rule id
        /// </summary>
        /// <param name="ruleid">Trigger rule id</param>
        private void GetRuleDetailsFromRuleID(int ruleid)
        {
            const string strSQL = "SELECT * FROM tblRule WHERE RuleID = {0}";

            using (DataSet dsRuleDetails = DataProvider.GetDataSet(String.Format(strSQL, ruleid)))
            {
                if (dsRuleDetails.Tables[0].Rows.Count > 0)
                {
                    DataRow row = dsRuleDetails.Tables[0].Rows[0];
                    // This cast throws if RuleDescription is DBNull.
                    Description = (string)row["RuleDescription"];
                    RuleID = ruleid;
                    // This cast throws on a DBNull ParameterData, so only an empty string means no
                    // delay. An empty value leaves the delay and validation flags unchanged.
                    if (!String.IsNullOrEmpty((string)row["ParameterData"]))
                    { // If not null, the rule has a delay interval
                        // The delay text is read as hours:minutes:seconds. For example, "0:1:30"
                        // becomes a span of 90 seconds.
                        string[] atTime = row["ParameterData"].ToString().Split(":".ToCharArray());
                        // The delay is built on a DateTime of one tick, so it is a duration stored
                        // as a date rather than a point in time.
                        DateTime dtTime = new DateTime(1);
                        dtTime = dtTime.AddSeconds(Convert.ToInt32(atTime[2]));
                        dtTime = dtTime.AddMinutes(Convert.ToInt32(atTime[1]));
                        dtTime = dtTime.AddHours(Convert.ToInt32(atTime[0]));
                        DelayInterval = dtTime;

                        // Validation is required only when there are exactly three parts. Fewer
                        // parts throw at the index above, and more parts turn validation off.
                        ValidateTrigger = atTime.Length == 3;
                    }
                    ControlDoorType = (ControlDoorEnum)Convert.ToInt32(row["DeviceSubType"]);
                    // This is a direct unboxing cast, so the column's stored type must match the
                    // enum's underlying type or the cast throws.
                    RuleType = (Net2RuleTypes)row["RuleType"];
                    Active = Convert.ToBoolean(row["RuleActive"]);
                    // Address becomes the rule's device ID, replacing any address that a
                    // constructor set earlier.
                    Address = Convert.ToInt32(row["RuleDeviceId"]);
                }
            }
        }

        #endregion
    }
}
