using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Zalleren.Net2.TriggersActions
{
	partial class TARuleHistoryBuilder
	{
		#region Language references

		// The language references written into each "value" attribute of the history XML, and
		// passed to Lang.LoadString where the text itself is written. Their IDs are not in the
		// source; each holds its own name as text, which Lang.LoadString returns as it is.
		private const string LangAccessLevel = nameof(LangAccessLevel);
		private const string LangActions = nameof(LangActions);
		private const string LangAddress = nameof(LangAddress);
		private const string LangAlarmType = nameof(LangAlarmType);
		private const string LangAlarms = nameof(LangAlarms);
		private const string LangAtTime = nameof(LangAtTime);
		private const string LangAttachment = nameof(LangAttachment);
		private const string LangAttachments = nameof(LangAttachments);
		private const string LangBody = nameof(LangBody);
		private const string LangClient = nameof(LangClient);
		private const string LangControlDoors = nameof(LangControlDoors);
		private const string LangDays = nameof(LangDays);
		private const string LangDepartment = nameof(LangDepartment);
		private const string LangDoorArea = nameof(LangDoorArea);
		private const string LangDoorsAreas = nameof(LangDoorsAreas);
		private const string LangEmail = nameof(LangEmail);
		private const string LangExeClients = nameof(LangExeClients);
		private const string LangExecutable = nameof(LangExecutable);
		private const string LangExpires = nameof(LangExpires);
		private const string LangExpiry = nameof(LangExpiry);
		private const string LangFile = nameof(LangFile);
		private const string LangFrom = nameof(LangFrom);
		private const string LangInput = nameof(LangInput);
		private const string LangInputs = nameof(LangInputs);
		private const string LangInsideTimezone = nameof(LangInsideTimezone);
		private const string LangLockdown = nameof(LangLockdown);
		private const string LangLockdownActive = nameof(LangLockdownActive);
		private const string LangLockdownInactive = nameof(LangLockdownInactive);
		private const string LangMessage = nameof(LangMessage);
		private const string LangNever = nameof(LangNever);
		private const string LangOriginator = nameof(LangOriginator);
		private const string LangOutputs = nameof(LangOutputs);
		private const string LangOutsideTimezone = nameof(LangOutsideTimezone);
		private const string LangPlayOnServer = nameof(LangPlayOnServer);
		private const string LangRelay = nameof(LangRelay);
		private const string LangRelayAction = nameof(LangRelayAction);
		private const string LangRelayTime = nameof(LangRelayTime);
		private const string LangRelays = nameof(LangRelays);
		private const string LangRepeatContinuous = nameof(LangRepeatContinuous);
		private const string LangRepeatCount = nameof(LangRepeatCount);
		private const string LangRuleName = nameof(LangRuleName);
		private const string LangRuleType = nameof(LangRuleType);
		private const string LangSMS = nameof(LangSMS);
		private const string LangSeconds = nameof(LangSeconds);
		private const string LangServer = nameof(LangServer);
		private const string LangSound = nameof(LangSound);
		private const string LangSpecificTime = nameof(LangSpecificTime);
		private const string LangStartDate = nameof(LangStartDate);
		private const string LangSubject = nameof(LangSubject);
		private const string LangTemporaryAccess = nameof(LangTemporaryAccess);
		private const string LangTimezone = nameof(LangTimezone);
		private const string LangTo = nameof(LangTo);
		private const string LangUser = nameof(LangUser);
		private const string LangUsersDepartments = nameof(LangUsersDepartments);

		#endregion

		/// <summary>
		/// The relays and IO board outputs the rule drives (ActionGrpID catRelayAction). Not in the
		/// source; written from BuildXMLDocument and RuleActionRelays. Each ActionDetail is a
		/// one-letter kind and an ID, like the other detail rows, then ':'-separated values as in a
		/// rule's param1: "P1203:2:open:30:1" is relay 2 of the door with peripheral ID 1203, opened
		/// for 30 seconds; "B4:6:close" is output 6 of IO board 4. The time period and interval may
		/// be left out (no RelayTime is then written).
		/// </summary>
		private List<RuleActionRelays> GetRuleActionRelays()
		{
			var retVal = new List<RuleActionRelays>();
			using (DataSet dsRelays = Utils.DataProvider.GetDataSet(string.Format("select * from ActionDetails where RuleID = {0} and ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catRelayAction)))
			{
				foreach (DataRow dr in dsRelays.Tables[0].Rows)
				{
					string[] detail = dr["ActionDetail"].ToString().Split(':');
					var relay = new RuleActionRelays
					{
						ID = Convert.ToInt32(detail[1]),
						relayFunction = (RelayActionEnum)Enum.Parse(typeof(RelayActionEnum), detail[2], true),
						relayTimePeriod = detail.Length > 3 ? Convert.ToInt32(detail[3]) : 0,
						relayInterval = detail.Length > 4 ? (enumInterval)Convert.ToInt32(detail[4]) : enumInterval.seconds
					};
					int id = Convert.ToInt32(detail[0].Substring(1));

					if (detail[0].StartsWith("B"))
					{
						var iob = GetIOB(id);
						relay.iobDetail.ID = id;
						relay.iobDetail.Name = iob != null ? iob.Name : string.Empty;
						relay.Name = relay.ID.ToString();
					}
					else
					{
						var door = GetDoorFromPeripheralID(id);
						relay.doorDetail.ID = id;
						relay.doorDetail.Name = door != null ? door.Name : string.Empty;
					}

					retVal.Add(relay);
				}
			}
			return retVal;
		}
	}
}
