/*
 * Builds a readable XML snapshot of one trigger-and-action rule, stores it in the rule history,
 * and reads stored snapshots back. SaveRuleDetailsXML drives the flow: LoadStaticData caches names
 * for IDs, GetRuleDetailsFromRuleID creates the shared ruleDetails, each Get method reads that
 * rule's rows and resolves prefixed IDs against the caches, BuildXMLDocument turns ruleDetails
 * into a Rule element with Details, Actions and Outputs, and SaveXMLDocument writes it. The caches
 * and ruleDetails are instance state, so this call order matters. GetRuleDetailsXML and
 * HistoryExists read stored history without using that state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Data.SqlClient;
using System.ComponentModel;
using Zalleren.Net2.Language;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
	partial class TARuleHistoryBuilder
	{
		/// <summary>
		/// Name caches filled by LoadStaticData and searched by the lookup helpers near the end.
		/// Each holds one entry per row of its source query, in query order, so Find returns the
		/// first matching row.
		/// </summary>
		readonly List<baseInfo> Net2Users = new List<baseInfo>();
		readonly List<baseInfo> Net2Departments = new List<baseInfo>();
		/// <summary>
		/// Doors are looked up by PeripheralID rather than ID, which LoadStaticData never sets and
		/// which therefore stays 0; the DoorID column is kept in Address.
		/// </summary>
		readonly List<doorInfo> Net2Doors = new List<doorInfo>();
		readonly List<baseInfo> Net2Areas = new List<baseInfo>();
		readonly List<baseInfo> Net2IOBoards = new List<baseInfo>();
		readonly List<inputInfo> Net2Inputs = new List<inputInfo>();
		readonly List<baseInfo> Net2AccessLevels = new List<baseInfo>();
		readonly List<baseInfo> Net2Timezones = new List<baseInfo>();

		/// <summary>
		/// Shared by every step of SaveRuleDetailsXML: created by GetRuleDetailsFromRuleID, read by
		/// each Get method for its rule ID, filled with their results, then walked by
		/// BuildXMLDocument. It is null until a rule row has been found.
		/// </summary>
		private RuleDetails ruleDetails;

		/// <summary>
		/// Runs one batch of eight SELECT statements and maps the result tables by position:
		/// Tables[0] is departments, Tables[1] users, and so on in statement order, so reordering
		/// the statements means reordering the indexes. Values go through ToString first, so a NULL
		/// ID becomes an empty string that Convert.ToInt32 rejects with a FormatException. The
		/// lists are appended to and never cleared, so a second call on the same instance holds
		/// each entry twice; Find still returns the first copy.
		/// </summary>
		private void LoadStaticData()
		{
            using (DataSet dsStaticdata = Utils.DataProvider.GetDataSet("SELECT DEPT.ID AS DepartmentID, DEPT.[Name] FROM dbo.Departments AS DEPT; SELECT AC.UserID, AC.FirstName + ' ' + AC.LastName AS [Name] FROM dbo.AccessCardholders AS AC; SELECT PeripheralID, DoorID, [Name] FROM dbo.vwExtendedPeripheralDetails; SELECT A.ID, A.[Name] FROM dbo.Areas AS A; SELECT IOB.IOBoardID, IOB.[Name] FROM dbo.IOBoards AS IOB; SELECT IN_TBL.InputID, IN_TBL.[Name], IN_TBL.IOBoardID FROM dbo.Inputs AS IN_TBL; SELECT AccessLevelID, [Name] FROM dbo.AccessLevels; SELECT ID, [Name] FROM dbo.Timezones;"))
            {

                Net2Departments.AddRange(dsStaticdata.Tables[0].Rows.Cast<DataRow>().Select(dr => new baseInfo
                {
                    ID = Convert.ToInt32(dr["DepartmentID"].ToString()),
                    Name = dr["Name"].ToString()
                }));

                // Name is built in SQL as FirstName, a space, then LastName; a NULL result reaches
                // the cache as an empty string through DBNull.ToString.
                Net2Users.AddRange(dsStaticdata.Tables[1].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["UserID"].ToString()), Name = dr["Name"].ToString() }));

                // Each door keeps both its peripheral ID and its door ID, because rule rows refer
                // to doors by peripheral and GetDoorFromPeripheralID matches on that field.
                Net2Doors.AddRange(dsStaticdata.Tables[2].Rows.Cast<DataRow>().Select(dr => new doorInfo
                {
                    Address = Convert.ToInt32(dr["DoorID"].ToString()),
                    PeripheralID = Convert.ToInt32(dr["PeripheralID"].ToString()),
                    Name = dr["Name"].ToString()
                }));

                Net2Areas.AddRange(dsStaticdata.Tables[3].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["ID"].ToString()), Name = dr["Name"].ToString() }));

                Net2IOBoards.AddRange(dsStaticdata.Tables[4].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["IOBoardID"].ToString()), Name = dr["Name"].ToString() }));

                // Inputs also keep the ID of the IO board their row belongs to.
                Net2Inputs.AddRange(dsStaticdata.Tables[5].Rows.Cast<DataRow>().Select(dr => new inputInfo
                {
                    ID = Convert.ToInt32(dr["InputID"].ToString()),
                    Name = dr["Name"].ToString(),
                    iobID = Convert.ToInt32(dr["IOBoardID"].ToString())
                }));

                Net2AccessLevels.AddRange(dsStaticdata.Tables[6].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["AccessLevelID"].ToString()), Name = dr["Name"].ToString() }));

                Net2Timezones.AddRange(dsStaticdata.Tables[7].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["ID"].ToString()), Name = dr["Name"].ToString() }));
            }
        }

		#region Save XML details

		/// <summary>
		/// Entry point that snapshots one rule. The caches must be loaded before any lookup, and
		/// GetRuleDetailsFromRuleID must run before the Get calls because each of them reads
		/// ruleDetails.ruleID. If no single rule row is found, ruleDetails is not replaced, so the
		/// Get calls work on whatever it held before, which is null on a new instance. Each Get
		/// result replaces the matching property; the built document is then written under the same
		/// rule ID.
		/// </summary>
		public void SaveRuleDetailsXML(int ruleid)
		{
			LoadStaticData();
			GetRuleDetailsFromRuleID(ruleid);
			ruleDetails.ruleTriggerUsers = GetRuleTriggerUsers();
			ruleDetails.ruleTriggerDoors = GetRuleTriggerDoors();
			ruleDetails.ruleTriggerInputs = GetRuleTriggerInputs();
			ruleDetails.ruleTriggerAlarms = GetRuleTriggerAlarms();
			ruleDetails.ruleTriggerTimezone = GetRuleTriggerTimezone();
			ruleDetails.ruleTriggerSpecificTime = GetRuleTriggerSpecificTime();
			ruleDetails.ruleSounds = GetRuleSounds();
			ruleDetails.ruleExeFiles = GetRuleExeFiles();
			ruleDetails.ruleSMSs = GetRuleSMSs();
			ruleDetails.ruleEmails = GetRuleEmails();
			ruleDetails.ruleTemporaryAccess = GetRuleTemporaryAccess();
			ruleDetails.ruleControlDoors = GetRuleControlDoors();
			ruleDetails.ruleLockdownDoors = GetRuleLockdownDoors();
			ruleDetails.ruleActionRelays = GetRuleActionRelays();
			// BuildXMLDocument reads only ruleDetails, so it has to come after every assignment
			// above.
			var xmldoc = BuildXMLDocument();
			SaveXMLDocument(ruleid, xmldoc);
		}

		/// <summary>
		/// Reads back a stored snapshot by rule ID and change date through
		/// dbo.spdGetRuleChangeDetail. Only the Details column of the first row is parsed. When no
		/// row comes back, the returned XmlDocument is empty and its DocumentElement is null, so
		/// callers need to test for that instead of waiting for an exception. Text in the column
		/// that is not well-formed XML makes LoadXml throw an XmlException.
		/// </summary>
		public XmlDocument GetRuleDetailsXML(int ruleid, DateTime eventdate)
		{
			var xmldoc = new XmlDocument();

            SqlParameter[] parameters =
            {
                new SqlParameter("@uidRuleID", SqlDbType.Int)
                {
                    Value = ruleid
                },
                new SqlParameter("@dtChangedDate", SqlDbType.DateTime)
                {
                    Value = eventdate
                }
            };

            using (DataSet dsDetails = Utils.DataProvider.GetDataSet("dbo.spdGetRuleChangeDetail", parameters))
            {
                if (dsDetails.Tables[0].Rows.Count > 0)
                {
                    var details = dsDetails.Tables[0].Rows[0]["Details"].ToString();
                    xmldoc.LoadXml(details);
                }
            }

			return xmldoc;
		}

		/// <summary>
		/// Passes the document's markup string, InnerXml, to dbo.spdSaveTARuleHistory as an
		/// Xml-typed parameter together with the rule ID; the XmlDocument object itself is not
		/// handed on.
		/// </summary>
		private static void SaveXMLDocument(int ruleid, XmlDocument xmldoc)
		{
            SqlParameter[] parameters =
            {
                new SqlParameter("@uidRuleID", SqlDbType.Int)
                {
                    Value = ruleid
                },
                new SqlParameter("@mDetails", SqlDbType.Xml)
                {
                    Value = xmldoc.InnerXml
                }
            };

            Utils.DataProvider.ExecuteNonQuery("dbo.spdSaveTARuleHistory", parameters);
		}

        /// <summary>
        /// True when dbo.TARuleHistory holds at least one row for the rule, found by comparing the
        /// scalar row count with zero.
        /// </summary>
        public bool HistoryExists(int ruleid)
        {
            return (Utils.DataProvider.ExecuteScalar(string.Format("select count(*) from dbo.TARuleHistory where RuleID = {0}", ruleid), -1) > 0);
        }

		/// <summary>
		/// Reads the rule header row and creates a new ruleDetails only when exactly one row
		/// matches; zero or several rows leave ruleDetails as it was.
		/// </summary>
		private void GetRuleDetailsFromRuleID(int ruleid)
		{
            using (DataSet dsRule = Utils.DataProvider.GetDataSet(string.Format("select RuleID, is_enabled, Description, TimezoneID, bOutsideOfTimezone, RuleType from Ruleinformation where RuleID = {0}", ruleid)))
            {
                if (dsRule.Tables[0].Rows.Count == 1)
                {
                    var row = dsRule.Tables[0].Rows[0];

                    // The nested initializers for ruleTimezone and ruleType set ID on the baseInfo
                    // objects that RuleDetails' field initializers already created. ruleType has
                    // no setter, so this is the only way its ID gets in. bOutsideOfTimezone goes
                    // through Convert.ToBoolean, which accepts the True and False text that a bit
                    // column gives from ToString.
                    ruleDetails = new RuleDetails
                    {
                        ruleID = Convert.ToInt32(row["RuleID"].ToString()),
                        ruleName = row["Description"].ToString(),
                        ruleTimezone = { ID = Convert.ToInt32(row["TimezoneID"].ToString()) },
                        ruleOutsideTimezone = Convert.ToBoolean(row["bOutsideOfTimezone"].ToString()),
                        ruleType = { ID = Convert.ToInt32(row["RuleType"].ToString()) }
                    };

                    // The numeric rule type is cast to Net2RuleTypes, and that member's LangRef
                    // text becomes the name; a member with no LangRef attribute leaves the name
                    // empty.
                    ruleDetails.ruleType.Name = GetEnumTranslation((Net2RuleTypes)ruleDetails.ruleType.ID);

                    // Replaces the placeholder with the cached entry. List.Find returns null when
                    // the timezone ID is not in Net2Timezones, and the placeholder is then kept.
                    ruleDetails.ruleTimezone = GetTimezone(ruleDetails.ruleTimezone.ID) ?? ruleDetails.ruleTimezone;
                }
            }
		}

		/// <summary>
		/// Collects the users and departments that trigger the rule from its catUser rows. Each
		/// ActionDetail is a one-letter prefix followed by an ID: U12 adds cached user 12 and D4
		/// adds department 4. The ID is got by removing every U and D from the text, and rows with
		/// any other prefix are ignored by the switch, though their text must still parse as an
		/// integer. An empty ActionDetail makes Substring throw.
		/// </summary>
		private RuleUsers GetRuleTriggerUsers()
		{
			var ruleUsers = new RuleUsers();
			using (DataSet dsActions = Utils.DataProvider.GetDataSet(string.Format("select * from ActionDetails where RuleID = {0} and ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catUser)))
			{
				foreach (DataRow dr in dsActions.Tables[0].Rows)
				{
					var detail = dr["ActionDetail"].ToString().Substring(0, 1);
					var userordept = Convert.ToInt32(dr["ActionDetail"].ToString().Replace("U", "").Replace("D", ""));

					switch (detail)
					{
						case "U":
							// GetUser gives null for an ID that is not in the cache, and that null
							// is added to the list as it is.
							var userinfo = GetUser(userordept);
							ruleUsers.Users.Add(userinfo);
							break;
						case "D":
							var departmentInfo = GetDepartment(userordept);
							ruleUsers.Departments.Add(departmentInfo);
							break;
					}
				}
			}
			return ruleUsers;
		}

		/// <summary>
		/// Same pattern as GetRuleTriggerUsers for the catDoor group, with P for a door named by
		/// its peripheral ID and A for an area: P17 looks up the door whose PeripheralID is 17, and
		/// A3 adds area 3.
		/// </summary>
		private RuleDoors GetRuleTriggerDoors()
		{
			var ruleDoors = new RuleDoors();
            using (DataSet dsActions = Utils.DataProvider.GetDataSet(string.Format("select * from ActionDetails where RuleID = {0} and ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catDoor)))
			{
				foreach (DataRow dr in dsActions.Tables[0].Rows)
				{
					var detail = dr["ActionDetail"].ToString().Substring(0, 1);
					var doororarea = Convert.ToInt32(dr["ActionDetail"].ToString().Replace("P", "").Replace("A", ""));

					switch (detail)
					{
						case "P":
							var doorinfo = GetDoorFromPeripheralID(doororarea);
							ruleDoors.Doors.Add(doorinfo);
							break;
						case "A":
							var areainfo = GetArea(doororarea);
							ruleDoors.Areas.Add(areainfo);
							break;
					}
				}
			}
			return ruleDoors;
		}

		private List<inputInfo> GetRuleTriggerInputs()
		{
			var retVal = new List<inputInfo>();
            using (DataSet dsActions = Utils.DataProvider.GetDataSet(string.Format("select * from ActionDetails where RuleID = {0} and ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catInputs)))
			{
				retVal.AddRange(dsActions.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["ActionDetail"].ToString().Replace("I", ""))).Select(GetInput));
			}
			return retVal;
		}

		/// <summary>
		/// catAlarmType rows hold a bare number that is cast straight to LocalAlarmType, so 2 gives
		/// door_forced. A number outside 0 to 3 still casts, but GetEnumDescription later finds no
		/// enum field with that name.
		/// </summary>
		private List<LocalAlarmType> GetRuleTriggerAlarms()
		{
			var retVal = new List<LocalAlarmType>();
            using (DataSet dsActions = Utils.DataProvider.GetDataSet(string.Format("select * from ActionDetails where RuleID = {0} and ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catAlarmType)))
			{
				retVal.AddRange(dsActions.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["ActionDetail"].ToString())).Cast<LocalAlarmType>());
			}
			return retVal;
		}

		/// <summary>
		/// Returns the cached timezone named by the first catTZStartStop row, or null when the rule
		/// has no such row. An ID that is missing from the cache also gives null through Find.
		/// BuildXMLDocument leaves out the Timezone action whenever the result is null.
		/// </summary>
		private baseInfo GetRuleTriggerTimezone()
		{
            using (DataSet dsAction = Utils.DataProvider.GetDataSet(string.Format("select AD.ActionDetail from ActionDetails as AD where AD.RuleID = {0} and AD.ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catTZStartStop)))
            {
                return dsAction.Tables[0].Rows.Count > 0
                    ? GetTimezone(
                        Convert.ToInt32(
                            dsAction.Tables[0].Rows[0]["ActionDetail"].ToString()))
                    : null;
            } 
		}

		/// <summary>
		/// Parses the first catTimeDetails row, a fixed-width digit string. Characters 0-5 are the
		/// time as HHmmss and 6-13 the start date as ddMMyyyy. After that comes either an
		/// 8-character expiry date followed by a 7-character day mask, or the day mask alone.
		/// Returns null when there is no row, which BuildXMLDocument treats as no specific time. A
		/// string shorter than the offsets being read makes Substring throw, and digit groups that
		/// form no valid time or date make the DateTime constructor throw.
		/// </summary>
		private RuleSpecificTime GetRuleTriggerSpecificTime()
		{
			int fromhrs, fromMin, fromSec, fromYear, fromMonth, fromDay;
			int toyear, tomonth, todday;

			var time = new RuleSpecificTime();

            using (DataSet dsAction = Utils.DataProvider.GetDataSet(string.Format("select AD.ActionDetail from ActionDetails as AD where AD.RuleID = {0} and AD.ActionGrpID = {1}", ruleDetails.ruleID, (int)taActionCategory.catTimeDetails)))
            {
                if (dsAction.Tables[0].Rows.Count == 0)
                    return null;

                string triggerdetail = dsAction.Tables[0].Rows[0]["ActionDetail"].ToString();

                string sfromTime = triggerdetail.Substring(0, 6);
                string sfromDate = triggerdetail.Substring(6, 8);
                string stoDate = "";
                string days;

                // The length picks the layout. With 29 characters the expiry sits at 14-21 and the
                // day mask at 22-28; with 21 characters the day mask sits at 14-20 and stoDate
                // stays empty.
                if (triggerdetail.Length > 22)
                {
                    stoDate = triggerdetail.Substring(14, 8);
                    days = triggerdetail.Substring(22, 7);
                }
                else
                {
                    days = triggerdetail.Substring(14, 7);
                }

                fromhrs = Convert.ToInt32(sfromTime.Substring(0, 2));
                fromMin = Convert.ToInt32(sfromTime.Substring(2, 2));
                fromSec = Convert.ToInt32(sfromTime.Substring(4, 2));

                // Only the time of day is kept, placed on the first day of year 1, so 143005
                // becomes 14:30:05.
                time.when = new DateTime(1, 1, 1, fromhrs, fromMin, fromSec);

                fromDay = Convert.ToInt32(sfromDate.Substring(0, 2));
                fromMonth = Convert.ToInt32(sfromDate.Substring(2, 2));
                fromYear = Convert.ToInt32(sfromDate.Substring(4, 4));

                time.start = new DateTime(fromYear, fromMonth, fromDay);

                // Without an expiry segment, expires keeps DateTime's default in year 1, and
                // BuildXMLDocument tests for that year to leave out the Expires element.
                if (stoDate.Length > 0)
                {
                    todday = Convert.ToInt32(stoDate.Substring(0, 2));
                    tomonth = Convert.ToInt32(stoDate.Substring(2, 2));
                    toyear = Convert.ToInt32(stoDate.Substring(4, 4));

                    time.expires = new DateTime(toyear, tomonth, todday);
                }

                // The mask has one character per day, starting with Monday. Indexes 0 to 5 map to
                // DayOfWeek values 1 to 6, Monday to Saturday, and index 6 maps to Sunday, which
                // is 0 in DayOfWeek. Any character other than X selects the day, so the mask
                // 1X1XXXX adds Monday and Wednesday.
                for (int i = 0; i <= 6; i++)
                {
                    if (days.Substring(i, 1) != "X")
                    {
                        if (i == 6)
                            time.days.Add(DayOfWeek.Sunday);
                        else
                            time.days.Add((DayOfWeek)(i + 1));
                    }
                }
            }

			return time;
		}
        
		/// <summary>
		/// Loads sound outputs joined to their client rows, so the result has one RuleSound for
		/// each RuleSoundClients row, not for each RuleSounds row. PCName is split on the letter B:
		/// PC1BPC2 gives PC1 and PC2. String.Split always returns at least one element, so
		/// clientList is never empty, and an empty PCName gives a single empty name.
		/// </summary>
		private List<RuleSound> GetRuleSounds()
		{
			string strSQLSounds = string.Format(@"select RuleSounds.Position, RuleSounds.Wavfile, RuleSounds.RepeatCount, RuleSounds.PlayOnServer, 
					Case when RuleSounds.RepeatCount = 0 then 'rsrc_timestamp_tarule_sound_warning_repeat_count' else '' end as RC,
					Case when RuleSounds.PlayOnServer = 1 then 'rsrc_timestamp_tarule_sound_warning_play_on_server' else '' end as PS, 
					RuleSoundClients.PCName
					from RuleSounds join RuleSoundClients on RuleSounds.SoundUID = RuleSoundClients.SoundUID where RuleSounds.RuleID = {0}", ruleDetails.ruleID);

			var retVal = new List<RuleSound>();
			
			using (DataSet dsSounds = Utils.DataProvider.GetDataSet(strSQLSounds))
			{
				retVal.AddRange(dsSounds.Tables[0].Rows.Cast<DataRow>().Select(dr => new RuleSound
				{
					wavFile = dr["WavFile"].ToString(),
					playOnServer = Convert.ToBoolean(dr["PlayOnServer"].ToString()),
					repeatCount = Convert.ToInt32(dr["RepeatCount"].ToString()),
					clientList = dr["PCName"].ToString().Split('B').ToList()
				}));
			}
			return retVal;
		}

		/// <summary>
		/// Each RuleExeFiles row becomes one RuleExeFile, with PCName split on B exactly as for
		/// sounds, which gives at least one client entry.
		/// </summary>
		private List<RuleExeFile> GetRuleExeFiles()
		{
			string strSQLExes = string.Format("SELECT * FROM [dbo].[RuleExeFiles] WHERE RuleID = {0}", ruleDetails.ruleID);

			var retVal = new List<RuleExeFile>();
			
			using (DataSet dsExes = Utils.DataProvider.GetDataSet(strSQLExes))
			{
				retVal.AddRange(dsExes.Tables[0].Rows.Cast<DataRow>().Select(dr => new RuleExeFile { exeFile = dr["ExeFile"].ToString(), clientList = dr["PCName"].ToString().Split('B').ToList() }));
			}
			return retVal;
		}

		/// <summary>
		/// Numbers is split on B into mobileList, one entry per number; an empty Numbers column
		/// gives a single empty entry.
		/// </summary>
		private List<RuleSMS> GetRuleSMSs()
		{
			string strSQLSMS = string.Format("SELECT * FROM [dbo].[RuleSMS] where RuleID = {0}", ruleDetails.ruleID);

			var retVal = new List<RuleSMS>();
			
			using (DataSet dsSMSs = Utils.DataProvider.GetDataSet(strSQLSMS))
			{
				retVal.AddRange(dsSMSs.Tables[0].Rows.Cast<DataRow>().Select(dr => new RuleSMS
				{
					originator = dr["Originator"].ToString(),
					body = dr["Body"].ToString(),
					mobileList = dr["Numbers"].ToString().Split('B').ToList()
				}));
			}
			return retVal;
		}

		/// <summary>
		/// Builds one RuleEmail per RuleEmail row, with ToEmail split on B into the recipient list.
		/// Attachment names are fetched only when AttachmentIDs is not empty; otherwise attachments
		/// stays the empty list created by RuleEmail's field initializer, and BuildXMLDocument then
		/// writes no Attachments element.
		/// </summary>
		private List<RuleEmail> GetRuleEmails()
		{
			RuleEmail ruleEmail;
			string strSQLEmail = string.Format("SELECT * FROM [dbo].[RuleEmail] where RuleID = {0}", ruleDetails.ruleID);

			var retVal = new List<RuleEmail>();
			
			using (DataSet dsEmail = Utils.DataProvider.GetDataSet(strSQLEmail))
			{
				foreach (DataRow dr in dsEmail.Tables[0].Rows)
				{
					var from = dr["FromEmail"].ToString();
					var subject = dr["Subject"].ToString();
					var body = dr["Body"].ToString();
					var to = dr["ToEmail"].ToString();

					ruleEmail = new RuleEmail
					{
						fromAddress = from,
						subject = subject,
						body = body,
						toAddress = to.Split('B').ToList()
					};

					if (dr["AttachmentIDs"].ToString() != string.Empty)
					{
						ruleEmail.attachments = GetAttachmentDetails(dr["AttachmentIDs"].ToString());
					}

					retVal.Add(ruleEmail);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Builds at most one temporary-access entry from three result sets: Tables[0] is the
		/// newest access-level row by RuleActionUID, Tables[1] holds every user or department row,
		/// and Tables[2] is the newest expiry row from either the fixed or the float group. Format
		/// slots 0 to 3 are the category values and slot 4 is the rule ID. Without an access-level
		/// row the list stays empty, and the user and expiry rows are ignored.
		/// </summary>
		private List<RuleTemporaryAccess> GetRuleTemporaryAccess()
		{
			string format = @"select top 1 * from ActionDetails where RuleID = {4} and ActionGrpID = {1} order by RuleActionUID desc;
							select * from ActionDetails where RuleID = {4} and ActionGrpID = {0};
							select top 1 * from ActionDetails where RuleID = {4} and (ActionGrpID = {2} or ActionGrpID = {3}) order by RuleActionUID desc;";

            using (DataSet dsTempAccess = Utils.DataProvider.GetDataSet(string.Format(format, (int)taActionCategory.catTemporaryAccessUsers, (int)taActionCategory.catTemporaryAccessAccessLevel, (int)taActionCategory.catTemporaryAccessExpiryFixed, (int)taActionCategory.catTemporaryAccessExpiryFloat, ruleDetails.ruleID)))
            {
                var retVal = new List<RuleTemporaryAccess>();

                DataTable tblAccessLevel = dsTempAccess.Tables[0];

                if (tblAccessLevel.Rows.Count > 0)
                {
                    var item = new RuleTemporaryAccess
                    {
                        accessLevel = GetAccessLevel(Convert.ToInt32(tblAccessLevel.Rows[0]["ActionDetail"].ToString()))
                    };

                    DateTime time;

                    DataTable tblExpiry = dsTempAccess.Tables[2];

                    if (tblExpiry.Rows.Count > 0)
                    {
                        // Convert.ToDateTime parses the stored text using the current culture.
                        time = Convert.ToDateTime(tblExpiry.Rows[0]["ActionDetail"].ToString());

                        // A fixed expiry is used as stored. A float expiry treats the stored time
                        // of day as a duration added to the current clock, so 02:30:00 read now
                        // gives now plus 2 hours 30 minutes, and any date part is dropped. With no
                        // expiry row, expiry keeps DateTime's default value.
                        item.expiry = Convert.ToInt32(tblExpiry.Rows[0]["ActionGrpId"].ToString()) != (int)taActionCategory.catTemporaryAccessExpiryFixed ? DateTime.Now.AddHours(time.Hour).AddMinutes(time.Minute).AddSeconds(time.Second) : time;
                    }

                    // These rows use the same U and D prefixes and the same stripping as
                    // GetRuleTriggerUsers.
                    foreach (DataRow dr in dsTempAccess.Tables[1].Rows)
                    {
                        var detail = dr["ActionDetail"].ToString().Substring(0, 1);
                        var userordept = Convert.ToInt32(dr["ActionDetail"].ToString().Replace("U", "").Replace("D", ""));

                        switch (detail)
                        {
                            case "U":
                                var userinfo = GetUser(userordept);
                                item.Users.Add(userinfo);
                                break;
                            case "D":
                                var departmentInfo = GetDepartment(userordept);
                                item.Departments.Add(departmentInfo);
                                break;

                        }
                    }

                    retVal.Add(item);
                }

                return retVal;
            }
		}

		/// <summary>
		/// Reads the control-door action and the doors it controls. The first catControlDoor row
		/// holds the control type, optionally followed by a comma and an open time: 1,5 gives Open
		/// with openTime 5, and 3 on its own gives Close with openTime 0. Only that first row is
		/// used, so the list holds at most one item. The second result set lists the target doors
		/// and areas with P and A prefixes.
		/// </summary>
		private List<RuleControlDoors> GetRuleControlDoors()
		{
			var strSQLControlDoor = string.Format("select * from ActionDetails where RuleID = {2} and ActionGrpID = {0}; select * from ActionDetails where RuleID = {2} and ActionGrpID = {1}", (int)taActionCategory.catControlDoor, (int)taActionCategory.catDoorToControl, ruleDetails.ruleID);

			var retVal = new List<RuleControlDoors>();
			
			using (DataSet dsControlDoor = Utils.DataProvider.GetDataSet(strSQLControlDoor))
			{
				using (DataTable tblControlDoor = dsControlDoor.Tables[0])
				{
					if (tblControlDoor.Rows.Count > 0)
					{
						var item = new RuleControlDoors();
						string[] strControlDetail = tblControlDoor.Rows[0]["ActionDetail"].ToString().Split(',');

						// The number is cast with no range check; a value outside 1 to 4 has no
						// field for GetEnumTranslationID to find later.
						item.controlType = (ControlType)Convert.ToInt32(strControlDetail[0]);

						// Any split other than exactly two parts leaves openTime at 0, which
						// BuildXMLDocument reads as no open time.
						if (strControlDetail.Length == 2)
							item.openTime = Convert.ToInt32(strControlDetail[1]);

						using (DataTable tblTriggerDDoor = dsControlDoor.Tables[1])
						{
							foreach (DataRow dr in tblTriggerDDoor.Rows)
							{
								var detail = dr["ActionDetail"].ToString().Substring(0, 1);
								var doororarea = Convert.ToInt32(dr["ActionDetail"].ToString().Replace("P", "").Replace("A", ""));

								switch (detail)
								{
									case "P":
										var doorinfo = GetDoorFromPeripheralID(doororarea);
										item.Doors.Add(doorinfo);
										break;
									case "A":
										var areainfo = GetArea(doororarea);
										item.Areas.Add(areainfo);
										break;
								}
							}
						}

						retVal.Add(item);
					}
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Same shape as GetRuleControlDoors, for lockdown: the first catLockDown row gives an
		/// integer lockdown type, and the catLockDownDoor rows give P and A targets. At most one
		/// item is returned.
		/// </summary>
		private List<RuleLockdownDoors> GetRuleLockdownDoors()
		{
			var strSQLLockdownDoor = string.Format("select * from ActionDetails where RuleID = {2} and ActionGrpID = {0}; select * from ActionDetails where RuleID = {2} and ActionGrpID = {1}", (int)taActionCategory.catLockDown, (int)taActionCategory.catLockDownDoor, ruleDetails.ruleID);

			var retVal = new List<RuleLockdownDoors>();
			
			using (DataSet dsLockdownDoor = Utils.DataProvider.GetDataSet(strSQLLockdownDoor))
			{
				using (DataTable tblLockdownDoor = dsLockdownDoor.Tables[0])
				{
					if (tblLockdownDoor.Rows.Count > 0)
					{
						var item = new RuleLockdownDoors
						{
							lockdownType = Convert.ToInt32(tblLockdownDoor.Rows[0]["ActionDetail"].ToString())
						};

						foreach (DataRow dr in dsLockdownDoor.Tables[1].Rows)
						{
							var detail = dr["ActionDetail"].ToString().Substring(0, 1);
							var doororarea = Convert.ToInt32(dr["ActionDetail"].ToString().Replace("P", "").Replace("A", ""));

							switch (detail)
							{
								case "P":
									var doorinfo = GetDoorFromPeripheralID(doororarea);
									item.Doors.Add(doorinfo);
									break;
								case "A":
									var areainfo = GetArea(doororarea);
									item.Areas.Add(areainfo);
									break;
							}
						}
						retVal.Add(item);
					}
				}
			}
			return retVal;
		}
        
		/// <summary>
		/// Turns a comma-separated ID list into attachment names: the input " 3, x,7" keeps 3 and 7
		/// after trimming and dropping parts that are not integers, then queries
		/// AttachmentRepository with IN (3,7). IDs with no repository row are simply missing from
		/// the result, and without an ORDER BY the rows come back in no guaranteed order.
		/// </summary>
		private static List<baseInfo> GetAttachmentDetails(string attachmentstring)
		{
            var attachmentIDs = attachmentstring.Split(',').Select(s => s.Trim()).Where(s =>
            {
                int id;
                return int.TryParse(s, out id);
            });

            var strAttachment = string.Format(@"SELECT  AR.AttachmentID, AR.FileName
												from    dbo.AttachmentRepository as AR 
												WHERE   AR.AttachmentID in ({0})", string.Join(",", attachmentIDs));

            var retVal = new List<baseInfo>();

            using (DataSet dsAttachments = Utils.DataProvider.GetDataSet(strAttachment))
            {
                retVal.AddRange(dsAttachments.Tables[0].Rows.Cast<DataRow>().Select(dr => new baseInfo { ID = Convert.ToInt32(dr["AttachmentID"].ToString()), Name = dr["FileName"].ToString() }));
            }
            return retVal;
		}

		#endregion
		
		#region Build XML Document

		/// <summary>
		/// Builds the snapshot as a Rule element with Details, Actions and Outputs children. Most
		/// elements carry a value attribute from a Lang constant and, where there is data, a
		/// Description attribute with readable text. Each section is added only when its data
		/// exists, tested by Any(), a null check or a nonzero check, so a rule with no triggers or
		/// outputs yields just the Details elements plus empty Actions and Outputs. XmlDocumentEx
		/// provides the two-argument CreateAttribute overloads used throughout.
		/// </summary>
		private XmlDocument BuildXMLDocument()
		{
			var xmldoc = new XmlDocumentEx();
			var elementRule = xmldoc.CreateElement("Rule");
			xmldoc.AppendChild(elementRule);

			var detailsRule = xmldoc.CreateElement("Details");
            
			var nameRule = xmldoc.CreateElement("Name");
			// attRule is reused for every attribute. Each CreateAttribute call returns a new node,
			// so every one must be appended before the variable is reassigned.
			var attRule = xmldoc.CreateAttribute("value", LangRuleName);
			nameRule.Attributes.Append(attRule);
			attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleName);
			nameRule.Attributes.Append(attRule);
			detailsRule.AppendChild(nameRule);

			var ruleType = xmldoc.CreateElement("RuleType");
			attRule = xmldoc.CreateAttribute("value", LangRuleType);
			ruleType.Attributes.Append(attRule);
			attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleType.Name);
			ruleType.Attributes.Append(attRule);
			detailsRule.AppendChild(ruleType);

			var trigger = xmldoc.CreateElement("TriggerTimezone");
            // The value attribute records whether the rule applies inside or outside its timezone,
            // and the Description holds the timezone name. That name is read from ruleTimezone,
            // whose Name stays null if the timezone lookup failed.
            attRule = xmldoc.CreateAttribute("value", ruleDetails.ruleOutsideTimezone ? LangOutsideTimezone : LangInsideTimezone);
			trigger.Attributes.Append(attRule);
			attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleTimezone.Name);
			trigger.Attributes.Append(attRule);
			detailsRule.AppendChild(trigger);

			elementRule.AppendChild(detailsRule);

			var elementAction = xmldoc.CreateElement("Actions");
			attRule = xmldoc.CreateAttribute("value", LangActions);
			elementAction.Attributes.Append(attRule);

			// Trigger users and departments share one TriggerUserDept element, with all users
			// written before any department.
			if (ruleDetails.ruleTriggerUsers.Users.Any() || ruleDetails.ruleTriggerUsers.Departments.Any())
			{
				var triggerUDAction = xmldoc.CreateElement("TriggerUserDept");
				attRule = xmldoc.CreateAttribute("value", LangUsersDepartments);
				triggerUDAction.Attributes.Append(attRule);

				#region User Dept

				foreach (var user in ruleDetails.ruleTriggerUsers.Users)
				{
					var triggerUser = xmldoc.CreateElement("User");
					attRule = xmldoc.CreateAttribute("value", LangUser);
					triggerUser.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", user.Name);
					triggerUser.Attributes.Append(attRule);
					triggerUDAction.AppendChild(triggerUser);
				}

				foreach (var department in ruleDetails.ruleTriggerUsers.Departments)
				{
					var triggerDept = xmldoc.CreateElement("Dept");
					attRule = xmldoc.CreateAttribute("value", LangDepartment);
					triggerDept.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", department.Name);
					triggerDept.Attributes.Append(attRule);
					triggerUDAction.AppendChild(triggerDept);
				}

				elementAction.AppendChild(triggerUDAction);

				#endregion
			}

			// Doors and areas both carry the LangDoorArea label; only the element name tells them
			// apart.
			if (ruleDetails.ruleTriggerDoors.Doors.Any() || ruleDetails.ruleTriggerDoors.Areas.Any())
			{
				var triggerDAction = xmldoc.CreateElement("TriggerDoorArea");
				attRule = xmldoc.CreateAttribute("value", LangDoorsAreas);
				triggerDAction.Attributes.Append(attRule);

				#region Door Area

				foreach (var door in ruleDetails.ruleTriggerDoors.Doors)
				{
					var triggerDoor = xmldoc.CreateElement("Door");
					attRule = xmldoc.CreateAttribute("value", LangDoorArea);
					triggerDoor.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", door.Name);
					triggerDoor.Attributes.Append(attRule);
					triggerDAction.AppendChild(triggerDoor);
				}

				foreach (var area in ruleDetails.ruleTriggerDoors.Areas)
				{
					var triggerArea = xmldoc.CreateElement("Area");
					attRule = xmldoc.CreateAttribute("value", LangDoorArea);
					triggerArea.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", area.Name);
					triggerArea.Attributes.Append(attRule);
					triggerDAction.AppendChild(triggerArea);
				}
				elementAction.AppendChild(triggerDAction);

				#endregion
			}

			if (ruleDetails.ruleTriggerInputs.Any())
			{
				var triggerOther = xmldoc.CreateElement("TriggerInputs");
				attRule = xmldoc.CreateAttribute("value", LangInputs);
				triggerOther.Attributes.Append(attRule);

				foreach (var detail in ruleDetails.ruleTriggerInputs)
				{
					var triggerOtherInput = xmldoc.CreateElement("Input");
					attRule = xmldoc.CreateAttribute("value", LangInput);
					triggerOtherInput.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", detail.Name);
					triggerOtherInput.Attributes.Append(attRule);
					triggerOther.AppendChild(triggerOtherInput);
				}

				elementAction.AppendChild(triggerOther);
			}

			// LocalAlarmType has no Description attributes, so GetEnumDescription writes the
			// member name, such as door_forced.
			if (ruleDetails.ruleTriggerAlarms.Any())
			{
				var triggerAlarm = xmldoc.CreateElement("TriggerAlarms");
				attRule = xmldoc.CreateAttribute("value", LangAlarms);
				triggerAlarm.Attributes.Append(attRule);
				foreach (var alarm in ruleDetails.ruleTriggerAlarms)
				{
					var triggeralarmtype = xmldoc.CreateElement("AlarmType");
					attRule = xmldoc.CreateAttribute("value", LangAlarmType);
					triggeralarmtype.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", GetEnumDescription(alarm));
					triggeralarmtype.Attributes.Append(attRule);
					triggerAlarm.AppendChild(triggeralarmtype);
				}
				elementAction.AppendChild(triggerAlarm);
			}

			// Null when the rule has no catTZStartStop row, because SaveRuleDetailsXML always
			// replaces the placeholder that RuleDetails starts with.
			if (ruleDetails.ruleTriggerTimezone != null)
			{
				var triggerTimezone = xmldoc.CreateElement("Timezone");
				attRule = xmldoc.CreateAttribute("value", LangTimezone);
				triggerTimezone.Attributes.Append(attRule);
				attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleTriggerTimezone.Name);
				triggerTimezone.Attributes.Append(attRule);
				elementAction.AppendChild(triggerTimezone);
			}

			if (ruleDetails.ruleTriggerSpecificTime != null)
			{
				var triggerSpecificTime = xmldoc.CreateElement("SpecificTime");
				attRule = xmldoc.CreateAttribute("value", LangSpecificTime);
				triggerSpecificTime.Attributes.Append(attRule);

				var actionSpecificTimeStart = xmldoc.CreateElement("Start");
				attRule = xmldoc.CreateAttribute("value", LangStartDate);
				actionSpecificTimeStart.Attributes.Append(attRule);
				// The start date is written as dd-MM-yyyy and the trigger time as 24-hour
				// HH:mm:ss.
				attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleTriggerSpecificTime.start.ToString("dd-MM-yyyy"));
				actionSpecificTimeStart.Attributes.Append(attRule);
				triggerSpecificTime.AppendChild(actionSpecificTimeStart);

				var actionSpecificTimeAt = xmldoc.CreateElement("At");
				attRule = xmldoc.CreateAttribute("value", LangAtTime);
				actionSpecificTimeAt.Attributes.Append(attRule);
				attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleTriggerSpecificTime.when.ToString("HH:mm:ss"));
				actionSpecificTimeAt.Attributes.Append(attRule);
				triggerSpecificTime.AppendChild(actionSpecificTimeAt);

				// Year 1 means GetRuleTriggerSpecificTime found no expiry segment, so the element
				// is skipped. An expiry in the year 2011 is written as the translated LangNever
				// text, and any other year as dd-MMM-yyyy with the month name from the current
				// culture.
				if (ruleDetails.ruleTriggerSpecificTime.expires.Year != 1)
				{
					var actionSpecificTimeExpires = xmldoc.CreateElement("Expires");
					attRule = xmldoc.CreateAttribute("value", LangExpires);
					actionSpecificTimeExpires.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleTriggerSpecificTime.expires.Year != 2011 ? ruleDetails.ruleTriggerSpecificTime.expires.ToString("dd-MMM-yyyy") : Lang.LoadString(LangNever));
					actionSpecificTimeExpires.Attributes.Append(attRule);
					triggerSpecificTime.AppendChild(actionSpecificTimeExpires);
				}

				if (ruleDetails.ruleTriggerSpecificTime.days.Any())
				{
					var actionSpecificTimeDays = xmldoc.CreateElement("Days");
					attRule = xmldoc.CreateAttribute("value", LangDays);
					actionSpecificTimeDays.Attributes.Append(attRule);
					foreach (var day in ruleDetails.ruleTriggerSpecificTime.days)
					{
						var actionSpecificTimeDay = xmldoc.CreateElement("Day");

						// Day names come from DayOfWeek.ToString, so they are the English member
						// names and are not translated; each Day element has no value attribute.
						attRule = xmldoc.CreateAttribute("Description", day.ToString());
						actionSpecificTimeDay.Attributes.Append(attRule);
						actionSpecificTimeDays.AppendChild(actionSpecificTimeDay);
					}
					triggerSpecificTime.AppendChild(actionSpecificTimeDays);
				}
				elementAction.AppendChild(triggerSpecificTime);
			}

			elementRule.AppendChild(elementAction);

			var elementOutput = xmldoc.CreateElement("Outputs");
			attRule = xmldoc.CreateAttribute("value", LangOutputs);
			elementOutput.Attributes.Append(attRule);

			// Relays are written in the order GetRuleActionRelays returned them.
			if (ruleDetails.ruleActionRelays.Any())
			{
				var outputtrelay = xmldoc.CreateElement("Relays");
				attRule = xmldoc.CreateAttribute("value", LangRelays);
				outputtrelay.Attributes.Append(attRule);

				#region Relay

				foreach (var relay in ruleDetails.ruleActionRelays)
				{
					var outputrelay = xmldoc.CreateElement("Relay");
					attRule = xmldoc.CreateAttribute("value", LangRelay);
					outputrelay.Attributes.Append(attRule);

					// An IO board ID of 0 selects the door-based form, made of the door name, the
					// translated relay label and the relay ID, as in Front - Relay - 2. Otherwise
					// the IO board name and the relay name are joined, as in Board1 - Out1.
					attRule = relay.iobDetail.ID == 0
						? xmldoc.CreateAttribute("Description", string.Concat(relay.doorDetail.Name, " - ", Lang.LoadString(LangRelay), " - ", relay.ID.ToString()))
						: xmldoc.CreateAttribute("Description", relay.iobDetail.Name + " - " + relay.Name);
					outputrelay.Attributes.Append(attRule);

					var outputrelayAction = xmldoc.CreateElement("RelayAction");
					attRule = xmldoc.CreateAttribute("value", LangRelayAction);
					outputrelayAction.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", GetEnumTranslation(relay.relayFunction));
					outputrelayAction.Attributes.Append(attRule);

					// The period element appears only for a nonzero period; 5 with minutes gives 5
					// - minutes, using the enumInterval Description text.
					if (relay.relayTimePeriod != 0)
					{
						var outputrelayTime = xmldoc.CreateElement("RelayTime");
						attRule = xmldoc.CreateAttribute("value", LangRelayTime);
						outputrelayTime.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", relay.relayTimePeriod + " - " + GetEnumDescription(relay.relayInterval));
						outputrelayTime.Attributes.Append(attRule);
						outputrelayAction.AppendChild(outputrelayTime);
					}
					// RelayTime is nested inside RelayAction rather than placed beside it.
					outputrelay.AppendChild(outputrelayAction);
					outputtrelay.AppendChild(outputrelay);
				}

				elementOutput.AppendChild(outputtrelay);

				#endregion
			}

			// Sound, email, SMS and executable outputs add one element per entry directly under
			// Outputs, with no grouping element like Relays.
			if (ruleDetails.ruleSounds.Any())
			{
				#region Sound

				foreach (var sound in ruleDetails.ruleSounds)
				{
					var outputSound = xmldoc.CreateElement("Sound");
					attRule = xmldoc.CreateAttribute("value", LangSound);
					outputSound.Attributes.Append(attRule);

					var outputSoundfile = xmldoc.CreateElement("File");
					attRule = xmldoc.CreateAttribute("value", LangFile);
					outputSoundfile.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", sound.wavFile);
					outputSoundfile.Attributes.Append(attRule);
					outputSound.AppendChild(outputSoundfile);

					var outputSoundRepeat = xmldoc.CreateElement("Repeat");
					// A repeat count of 0 is written as the continuous label with no Description;
					// any other count is written with its number.
					if (sound.repeatCount == 0)
					{
						attRule = xmldoc.CreateAttribute("value", LangRepeatContinuous);
						outputSoundRepeat.Attributes.Append(attRule);
					}
					else
					{
						attRule = xmldoc.CreateAttribute("value", LangRepeatCount);
						outputSoundRepeat.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", sound.repeatCount.ToString());
						outputSoundRepeat.Attributes.Append(attRule);
					}
					outputSound.AppendChild(outputSoundRepeat);

					if (sound.playOnServer)
					{
						var outputSoundServer = xmldoc.CreateElement("PlayOnServer");
						attRule = xmldoc.CreateAttribute("value", LangPlayOnServer);
						outputSoundServer.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", Lang.LoadString(LangServer));
						outputSoundServer.Attributes.Append(attRule);
						outputSound.AppendChild(outputSoundServer);
					}

					// For sounds from GetRuleSounds this test always passes, because splitting
					// PCName gives at least one name.
					if (sound.clientList.Any())
					{
						var outputSoundClients = xmldoc.CreateElement("Clients");
						foreach (var pc in sound.clientList)
						{
							var outputSoundClient = xmldoc.CreateElement("Client");
							attRule = xmldoc.CreateAttribute("value", LangClient);
							outputSoundClient.Attributes.Append(attRule);
							attRule = xmldoc.CreateAttribute("Description", pc);
							outputSoundClient.Attributes.Append(attRule);
							outputSoundClients.AppendChild(outputSoundClient);
						}
						outputSound.AppendChild(outputSoundClients);
					}

					elementOutput.AppendChild(outputSound);
				}

				#endregion
			}

			if (ruleDetails.ruleEmails.Any())
			{
				#region Email

				foreach (var email in ruleDetails.ruleEmails)
				{
					var outputEmail = xmldoc.CreateElement("Email");
					attRule = xmldoc.CreateAttribute("value", LangEmail);
					outputEmail.Attributes.Append(attRule);

					var outputEmailFrom = xmldoc.CreateElement("From");
					attRule = xmldoc.CreateAttribute("value", LangFrom);
					outputEmailFrom.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", email.fromAddress);
					outputEmailFrom.Attributes.Append(attRule);
					outputEmail.AppendChild(outputEmailFrom);

					var outputEmailSubject = xmldoc.CreateElement("Subject");
					attRule = xmldoc.CreateAttribute("value", LangSubject);
					outputEmailSubject.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", email.subject);
					outputEmailSubject.Attributes.Append(attRule);
					outputEmail.AppendChild(outputEmailSubject);

					var outputEmailBody = xmldoc.CreateElement("Body");
					attRule = xmldoc.CreateAttribute("value", LangBody);
					outputEmailBody.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", email.body);
					outputEmailBody.Attributes.Append(attRule);
					outputEmail.AppendChild(outputEmailBody);

					var outputEmailTo = xmldoc.CreateElement("To");
					attRule = xmldoc.CreateAttribute("value", LangTo);
					outputEmailTo.Attributes.Append(attRule);
					foreach (var to in email.toAddress)
					{
						var outputEmailAddress = xmldoc.CreateElement("Address");
						attRule = xmldoc.CreateAttribute("value", LangAddress);
						outputEmailAddress.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", to);
						outputEmailAddress.Attributes.Append(attRule);
						outputEmailTo.AppendChild(outputEmailAddress);
					}
					outputEmail.AppendChild(outputEmailTo);

					// attachments is empty unless GetRuleEmails found attachment IDs and resolved
					// them.
					if (email.attachments.Any())
					{
						var outputEmailAttachments = xmldoc.CreateElement("Attachments");
						attRule = xmldoc.CreateAttribute("value", LangAttachments);
						outputEmailAttachments.Attributes.Append(attRule);

						foreach (var attachment in email.attachments)
						{
							var outputEmailAttachment = xmldoc.CreateElement("Attachment");
							attRule = xmldoc.CreateAttribute("value", LangAttachment);
							outputEmailAttachment.Attributes.Append(attRule);
							attRule = xmldoc.CreateAttribute("Description", attachment.Name);
							outputEmailAttachment.Attributes.Append(attRule);
							outputEmailAttachments.AppendChild(outputEmailAttachment);
						}
						outputEmail.AppendChild(outputEmailAttachments);
					}

					elementOutput.AppendChild(outputEmail);
				}

				#endregion
			}

			if (ruleDetails.ruleSMSs.Count > 0)
			{
				foreach (var sms in ruleDetails.ruleSMSs)
				{
					var outputSMS = xmldoc.CreateElement("SMS");
					attRule = xmldoc.CreateAttribute("value", LangSMS);
					outputSMS.Attributes.Append(attRule);

					// The Originator element is skipped for an empty originator, and a database
					// NULL also reads as empty through DBNull.ToString.
					if (sms.originator != string.Empty)
					{
						var smsFrom = xmldoc.CreateElement("Originator");
						attRule = xmldoc.CreateAttribute("value", LangOriginator);
						smsFrom.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", sms.originator);
						smsFrom.Attributes.Append(attRule);
						outputSMS.AppendChild(smsFrom);
					}

					var smsBody = xmldoc.CreateElement("Body");
					attRule = xmldoc.CreateAttribute("value", LangMessage);
					smsBody.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", sms.body);
					smsBody.Attributes.Append(attRule);
					outputSMS.AppendChild(smsBody);

					// Numbers takes the LangAddress label and each number takes LangTo, the
					// reverse of how the email To and Address elements are labelled.
					var outputSMSNumbers = xmldoc.CreateElement("Numbers");
					attRule = xmldoc.CreateAttribute("value", LangAddress);
					outputSMSNumbers.Attributes.Append(attRule);

					foreach (var no in sms.mobileList)
					{
						var smsNumber = xmldoc.CreateElement("Address");
						attRule = xmldoc.CreateAttribute("value", LangTo);
						smsNumber.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", no);
						smsNumber.Attributes.Append(attRule);
						outputSMSNumbers.AppendChild(smsNumber);
					}
					outputSMS.AppendChild(outputSMSNumbers);

					elementOutput.AppendChild(outputSMS);
				}
			}

			if (ruleDetails.ruleLockdownDoors.Any())
			{
				var outputLockdwon = xmldoc.CreateElement("Lockdown");
				attRule = xmldoc.CreateAttribute("value", LangLockdown);
				outputLockdwon.Attributes.Append(attRule);

				var lockdowntype = xmldoc.CreateElement("LockdownType");
				// The lockdown type comes from the first entry only, and any nonzero value is
				// written as active. GetRuleLockdownDoors returns at most one entry, so the loop
				// below writes one TriggerDoorArea.
				attRule = xmldoc.CreateAttribute("value", ruleDetails.ruleLockdownDoors[0].lockdownType != 0 ? LangLockdownActive : LangLockdownInactive);
				lockdowntype.Attributes.Append(attRule);
				outputLockdwon.AppendChild(lockdowntype);

				foreach (var ruleLockdownDoor in ruleDetails.ruleLockdownDoors)
				{
					var triggerDAction = xmldoc.CreateElement("TriggerDoorArea");
					attRule = xmldoc.CreateAttribute("value", LangDoorsAreas);
					triggerDAction.Attributes.Append(attRule);

					foreach (var door in ruleLockdownDoor.Doors)
					{
						var triggerDoor = xmldoc.CreateElement("Door");
						attRule = xmldoc.CreateAttribute("value", LangDoorArea);
						triggerDoor.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", door.Name);
						triggerDoor.Attributes.Append(attRule);
						triggerDAction.AppendChild(triggerDoor);
					}

					foreach (var area in ruleLockdownDoor.Areas)
					{
						var triggerArea = xmldoc.CreateElement("Area");
						attRule = xmldoc.CreateAttribute("value", LangDoorArea);
						triggerArea.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", area.Name);
						triggerArea.Attributes.Append(attRule);
						triggerDAction.AppendChild(triggerArea);
					}

					outputLockdwon.AppendChild(triggerDAction);
				}

				elementOutput.AppendChild(outputLockdwon);
			}

			if (ruleDetails.ruleControlDoors.Any())
			{
				var outputControl = xmldoc.CreateElement("ControlDoors");
				attRule = xmldoc.CreateAttribute("value", LangControlDoors);
				outputControl.Attributes.Append(attRule);
				var controltype = xmldoc.CreateElement("ControlType");
				// Unlike the other value attributes, ControlType's value is the LangRef ID as text
				// from GetEnumTranslationID. A nonzero open time is added as Description, the
				// number directly followed by the translated seconds label with no separator
				// inserted.
				attRule = xmldoc.CreateAttribute("value", GetEnumTranslationID(ruleDetails.ruleControlDoors[0].controlType));
				controltype.Attributes.Append(attRule);
				if (ruleDetails.ruleControlDoors[0].openTime != 0)
				{
					attRule = xmldoc.CreateAttribute("Description", ruleDetails.ruleControlDoors[0].openTime + Lang.LoadString(LangSeconds));
					controltype.Attributes.Append(attRule);
				}
				outputControl.AppendChild(controltype);

				foreach (var ruleControlDoor in ruleDetails.ruleControlDoors)
				{
					var triggerDAction = xmldoc.CreateElement("TriggerDoorArea");
					attRule = xmldoc.CreateAttribute("value", LangDoorsAreas);
					triggerDAction.Attributes.Append(attRule);

					foreach (var door in ruleControlDoor.Doors)
					{
						var triggerDoor = xmldoc.CreateElement("Door");
						attRule = xmldoc.CreateAttribute("value", LangDoorArea);
						triggerDoor.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", door.Name);
						triggerDoor.Attributes.Append(attRule);
						triggerDAction.AppendChild(triggerDoor);
					}

					foreach (var area in ruleControlDoor.Areas)
					{
						var triggerArea = xmldoc.CreateElement("Area");
						attRule = xmldoc.CreateAttribute("value", LangDoorArea);
						triggerArea.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", area.Name);
						triggerArea.Attributes.Append(attRule);
						triggerDAction.AppendChild(triggerArea);
					}

					outputControl.AppendChild(triggerDAction);
				}

				elementOutput.AppendChild(outputControl);
			}

			if (ruleDetails.ruleExeFiles.Any())
			{
				#region EXE

				foreach (var exeFile in ruleDetails.ruleExeFiles)
				{
					var outputEXE = xmldoc.CreateElement("Executable");
					attRule = xmldoc.CreateAttribute("value", LangExecutable);
					outputEXE.Attributes.Append(attRule);

					// The File child uses the same element and label as sound files; each
					// executable then lists its clients under ExeClients.
					var outputSoundfile = xmldoc.CreateElement("File");
					attRule = xmldoc.CreateAttribute("value", LangFile);
					outputSoundfile.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", exeFile.exeFile);
					outputSoundfile.Attributes.Append(attRule);
					outputEXE.AppendChild(outputSoundfile);

					var outputEXEClient = xmldoc.CreateElement("ExeClients");
					attRule = xmldoc.CreateAttribute("value", LangExeClients);
					outputEXEClient.Attributes.Append(attRule);

					foreach (var pc in exeFile.clientList)
					{
						var outputSoundClient = xmldoc.CreateElement("Client");
						attRule = xmldoc.CreateAttribute("value", LangClient);
						outputSoundClient.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", pc);
						outputSoundClient.Attributes.Append(attRule);
						outputEXEClient.AppendChild(outputSoundClient);
					}
					outputEXE.AppendChild(outputEXEClient);

					elementOutput.AppendChild(outputEXE);
				}

				#endregion
			}

			// Each entry writes its access level, its expiry as dd-MMM-yyyy, and its users and
			// departments. A user's description carries the ID as well, as in Name [UID:12].
			if (ruleDetails.ruleTemporaryAccess.Any())
			{
				foreach (var tempAccess in ruleDetails.ruleTemporaryAccess)
				{
					var outputTemp = xmldoc.CreateElement("TemporaryAccess");
					attRule = xmldoc.CreateAttribute("value", LangTemporaryAccess);
					outputTemp.Attributes.Append(attRule);

					var outputAccess = xmldoc.CreateElement("AccessLevel");
					attRule = xmldoc.CreateAttribute("value", LangAccessLevel);
					outputAccess.Attributes.Append(attRule);
					attRule = xmldoc.CreateAttribute("Description", tempAccess.accessLevel.Name);
					outputAccess.Attributes.Append(attRule);
					outputTemp.AppendChild(outputAccess);

					var outputExpiry = xmldoc.CreateElement("Expires");
					attRule = xmldoc.CreateAttribute("value", LangExpiry);
					outputExpiry.Attributes.Append(attRule);
					// With no expiry row, the default DateTime value is what gets printed here.
					attRule = xmldoc.CreateAttribute("Description", tempAccess.expiry.ToString("dd-MMM-yyyy"));
					outputExpiry.Attributes.Append(attRule);
					outputTemp.AppendChild(outputExpiry);

					var tempAccessUsers = xmldoc.CreateElement("TriggerUserDept");
					attRule = xmldoc.CreateAttribute("value", LangUsersDepartments);
					tempAccessUsers.Attributes.Append(attRule);

					foreach (var user in tempAccess.Users)
					{
						var outputtmpUser = xmldoc.CreateElement("User");
						attRule = xmldoc.CreateAttribute("value", LangUser);
						outputtmpUser.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", String.Format("{0} [UID:{1}]", user.Name, user.ID));
						outputtmpUser.Attributes.Append(attRule);
						tempAccessUsers.AppendChild(outputtmpUser);
					}
					foreach (var dept in tempAccess.Departments)
					{
						var outputtmpDept = xmldoc.CreateElement("Dept");
						attRule = xmldoc.CreateAttribute("value", LangDepartment);
						outputtmpDept.Attributes.Append(attRule);
						attRule = xmldoc.CreateAttribute("Description", dept.Name);
						outputtmpDept.Attributes.Append(attRule);
						outputTemp.AppendChild(outputtmpDept);
					}
					outputTemp.AppendChild(tempAccessUsers);
					elementOutput.AppendChild(outputTemp);
				}
			}
			elementRule.AppendChild(elementOutput);
			return xmldoc;
		}

		#endregion

		#region Enumerations
		
		/// <summary>
		/// Values match the integers stored in catAlarmType rows. With no Description attributes,
		/// GetEnumDescription falls back to these member names.
		/// </summary>
		enum LocalAlarmType
		{
            [LangRef(5463)]
            tamper = 0,
            [LangRef(5462)]
            psu = 1,
            [LangRef(5460)]
            door_forced = 2,
            [LangRef(5461)]
            door_left_open = 3
		}

		/// <summary>
		/// Relay interval units; the Description text is what GetEnumDescription writes into
		/// RelayTime.
		/// </summary>
		enum enumInterval
		{
			[Description("seconds")]
			[LangRef(5456)]
			seconds = 1,
			[Description("minutes")]
			[LangRef(5457)]
			minutes = 2,
			[Description("hours")]
			[LangRef(5458)]
			hours = 3,
			[Description("days")]
			[LangRef(20652)]
			days = 4
		}

		/// <summary>
		/// ActionGrpID values that pick a rule's rows out of ActionDetails; every ActionDetails
		/// query in these methods filters by one or more of them together with the rule ID.
		/// </summary>
		enum taActionCategory
		{
			catUser = 2,
			catDoor = 3,
			catAlarmType = 4,
			catInputs = 5,
			catACU = 6,
			catTimeDetails = 7,
			catIOBoard = 9,
			catRelayAction = 18,
			catLockDown = 20,
			catLockDownDoor = 21,
			catControlDoor = 25,
			catDoorToControl = 26,
			catTZStartStop = 35,
			catDelayAction = 40,
			catTemporaryAccessUsers = 45,
			catTemporaryAccessAccessLevel = 46,
			catTemporaryAccessExpiryFloat = 47,
			catTemporaryAccessExpiryFixed = 48,
			catActionRange = 49
		}

		/// <summary>
		/// Parsed from the first comma-separated part of a catControlDoor row, with values 1 to 4.
		/// </summary>
		enum ControlType
		{
			[LangRef(704)]
			Open = 1,
			[LangRef(5591)]
			HoldOpen = 2,
			[LangRef(5592)]
			Close = 3,
			[LangRef(5735)]
			Toggle = 4
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Returns an enum member's DescriptionAttribute text, or the member name when it has none.
		/// The field is found by the name ToString gives, so a value that matches no named member
		/// gets a null field and throws on the next call.
		/// </summary>
		private static string GetEnumDescription(Enum value)
		{
			object[] attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length == 0 ? value.ToString() : ((DescriptionAttribute)attributes[0]).Description;
		}

		/// <summary>
		/// Loads the string whose ID is in the member's LangRefAttribute through Lang.LoadString; a
		/// member without the attribute gives an empty string, and a value with no named member
		/// fails as in GetEnumDescription.
		/// </summary>
		private static string GetEnumTranslation(Enum value)
		{
			var attributes = (LangRefAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(LangRefAttribute), false);
			return attributes.Length == 0 ? string.Empty : Lang.LoadString(attributes[0].ID);
		}

		/// <summary>
		/// Same lookup as GetEnumTranslation, but returns the LangRef ID itself as text instead of
		/// loading the string.
		/// </summary>
		private static string GetEnumTranslationID(Enum value)
		{
			var attributes = (LangRefAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(LangRefAttribute), false);
			return attributes.Length == 0 ? string.Empty : attributes[0].ID.ToString();
		}
		#endregion

		#region Net2 Reference Helpers

		/// <summary>
		/// Each lookup runs a linear Find over its cache and returns null when nothing matches;
		/// callers add that null to their lists unchanged.
		/// </summary>
		private baseInfo GetDepartment(int id)
		{
			return Net2Departments.Find((d => d.ID == id));
		}

		private baseInfo GetUser(int id)
		{
			return Net2Users.Find((u => u.ID == id));
		}

		/// <summary>
		/// Matches on PeripheralID because the rule rows name doors by peripheral.
		/// </summary>
		private doorInfo GetDoorFromPeripheralID(int peripheralid)
		{
			return Net2Doors.Find((d => d.PeripheralID == peripheralid));
		}

		private baseInfo GetArea(int id)
		{
			return Net2Areas.Find((a => a.ID == id));
		}

		private baseInfo GetIOB(int id)
		{
			return Net2IOBoards.Find((i => i.ID == id));
		}

		private inputInfo GetInput(int id)
		{
			return Net2Inputs.Find((i => i.ID == id));
		}

		private baseInfo GetAccessLevel(int id)
		{
			return Net2AccessLevels.Find((al => al.ID == id));
		}

		private baseInfo GetTimezone(int id)
		{
			return Net2Timezones.Find((t => t.ID == id));
		}
		#endregion

		#region Helper Classes

		/// <summary>
		/// Holds everything SaveRuleDetailsXML gathers for one rule. Fields start as new empty
		/// objects and lists, so they are not null before the Get methods run. Those methods
		/// replace them, and ruleTriggerTimezone and ruleTriggerSpecificTime may then be set to
		/// null.
		/// </summary>
		class RuleDetails
		{
			private int ruleIDValue;
			private string ruleNameValue;
			/// <summary>
			/// Read-only reference; GetRuleDetailsFromRuleID sets its ID and Name in place.
			/// </summary>
			private readonly baseInfo ruleTypeValue = new baseInfo();
			private bool ruleOutsideTimezoneValue;
			/// <summary>
			/// Starts as a placeholder holding only the ID, and is replaced by the cached timezone
			/// when one matches.
			/// </summary>
			private baseInfo ruleTimezoneValue = new baseInfo();

			private RuleUsers ruleTriggerUsersValue = new RuleUsers();
			private RuleDoors ruleTriggerDoorsValue = new RuleDoors();
			private List<inputInfo> ruleTriggerInputsValue = new List<inputInfo>();
			private baseInfo ruleTriggerTimezoneValue = new baseInfo();
			private List<LocalAlarmType> ruleTriggerAlarmsValue = new List<LocalAlarmType>();
			private RuleSpecificTime ruleTriggerSpecificTimeValue = new RuleSpecificTime();

			private List<RuleEmail> ruleEmailsValue = new List<RuleEmail>();
			private List<RuleExeFile> ruleExeFilesValue = new List<RuleExeFile>();
			private List<RuleSMS> ruleSMSsValue = new List<RuleSMS>();
			private List<RuleSound> ruleSoundsValue = new List<RuleSound>();
			private List<RuleTemporaryAccess> ruleTemporaryAccessValue = new List<RuleTemporaryAccess>();
			private List<RuleControlDoors> ruleControlDoorsValue = new List<RuleControlDoors>();
			private List<RuleLockdownDoors> ruleLockdownDoorsValue = new List<RuleLockdownDoors>();
			private List<RuleActionRelays> ruleActionRelaysValue = new List<RuleActionRelays>();

			internal int ruleID
			{
				get { return ruleIDValue; }
				set { ruleIDValue = value; }
			}
			internal string ruleName
			{
				get { return ruleNameValue; }
				set { ruleNameValue = value; }
			}
			internal baseInfo ruleType
			{
				get { return ruleTypeValue; }
			}
			internal bool ruleOutsideTimezone
			{
				get { return ruleOutsideTimezoneValue; }
				set { ruleOutsideTimezoneValue = value; }
			}
			internal baseInfo ruleTimezone
			{
				get { return ruleTimezoneValue; }
				set { ruleTimezoneValue = value; }
			}

			internal RuleUsers ruleTriggerUsers
			{
				get { return ruleTriggerUsersValue; }
				set { ruleTriggerUsersValue = value; }
			}
			internal RuleDoors ruleTriggerDoors
			{
				get { return ruleTriggerDoorsValue; }
				set { ruleTriggerDoorsValue = value; }
			}
			internal List<inputInfo> ruleTriggerInputs
			{
				get { return ruleTriggerInputsValue; }
				set { ruleTriggerInputsValue = value; }
			}
			internal baseInfo ruleTriggerTimezone
			{
				get { return ruleTriggerTimezoneValue; }
				set { ruleTriggerTimezoneValue = value; }
			}
			internal List<LocalAlarmType> ruleTriggerAlarms
			{
				get { return ruleTriggerAlarmsValue; }
				set { ruleTriggerAlarmsValue = value; }
			}
			internal RuleSpecificTime ruleTriggerSpecificTime
			{
				get { return ruleTriggerSpecificTimeValue; }
				set { ruleTriggerSpecificTimeValue = value; }
			}

			internal List<RuleEmail> ruleEmails
			{
				get { return ruleEmailsValue; }
				set { ruleEmailsValue = value; }
			}
			internal List<RuleExeFile> ruleExeFiles
			{
				get { return ruleExeFilesValue; }
				set { ruleExeFilesValue = value; }
			}
			internal List<RuleSMS> ruleSMSs
			{
				get { return ruleSMSsValue; }
				set { ruleSMSsValue = value; }
			}
			internal List<RuleSound> ruleSounds
			{
				get { return ruleSoundsValue; }
				set { ruleSoundsValue = value; }
			}
			internal List<RuleTemporaryAccess> ruleTemporaryAccess
			{
				get { return ruleTemporaryAccessValue; }
				set { ruleTemporaryAccessValue = value; }
			}
			internal List<RuleControlDoors> ruleControlDoors
			{
				get { return ruleControlDoorsValue; }
				set { ruleControlDoorsValue = value; }
			}
			internal List<RuleLockdownDoors> ruleLockdownDoors
			{
				get { return ruleLockdownDoorsValue; }
				set { ruleLockdownDoorsValue = value; }
			}
			internal List<RuleActionRelays> ruleActionRelays
			{
				get { return ruleActionRelaysValue; }
				set { ruleActionRelaysValue = value; }
			}
		}

		/// <summary>
		/// ID-and-name pair used both for cached entries and for the items stored on a rule.
		/// </summary>
		class baseInfo
		{
			internal int ID { get; set; }
			internal string Name { get; set; }
		}

		/// <summary>
		/// Users and departments from one set of U and D rows. The lists are created once and
		/// exposed without setters, so callers add to them directly.
		/// </summary>
		class RuleUsers
		{
			readonly List<baseInfo> users = new List<baseInfo>();
			readonly List<baseInfo> departments = new List<baseInfo>();

			internal List<baseInfo> Users
			{
				get { return users; }
			}
			internal List<baseInfo> Departments
			{
				get { return departments; }
			}
		}

		/// <summary>
		/// Doors and areas from P and A rows; RuleControlDoors and RuleLockdownDoors extend it with
		/// their own settings.
		/// </summary>
		class RuleDoors
		{
			readonly List<doorInfo> doors = new List<doorInfo>();
			readonly List<baseInfo> areas = new List<baseInfo>();

			internal List<doorInfo> Doors
			{
				get { return doors; }
			}
			internal List<baseInfo> Areas
			{
				get { return areas; }
			}
		}
		
		/// <summary>
		/// One email output. toAddress and attachments start as empty lists, so BuildXMLDocument
		/// can loop over them even when nothing was added.
		/// </summary>
		class RuleEmail
		{
			private string fromAddressValue;
			private List<string> toAddressValue = new List<string>();
			private string subjectValue;
			private string bodyValue;
			private List<baseInfo> attachmentsValue = new List<baseInfo>();

			internal string fromAddress
			{
				get { return fromAddressValue; }
				set { fromAddressValue = value; }
			}
			internal List<string> toAddress
			{
				get { return toAddressValue; }
				set { toAddressValue = value; }
			}
			internal string subject
			{
				get { return subjectValue; }
				set { subjectValue = value; }
			}
			internal string body
			{
				get { return bodyValue; }
				set { bodyValue = value; }
			}
			internal List<baseInfo> attachments
			{
				get { return attachmentsValue; }
				set { attachmentsValue = value; }
			}
		}
		
		class RuleExeFile
		{
			private string exeFileValue;
			private List<string> clientListvalue = new List<string>();

			internal string exeFile
			{
				get { return exeFileValue; }
				set { exeFileValue = value; }
			}
			internal List<string> clientList
			{
				get { return clientListvalue; }
				set { clientListvalue = value; }
			}
		}

		class RuleSMS
		{
			private string originatorValue;
			private string bodyValue;
			private List<string> mobileListvalue = new List<string>();

			internal string originator
			{
				get { return originatorValue; }
				set { originatorValue = value; }
			}
			internal string body
			{
				get { return bodyValue; }
				set { bodyValue = value; }
			}
			internal List<string> mobileList
			{
				get { return mobileListvalue; }
				set { mobileListvalue = value; }
			}
		}

		class RuleSound
		{
			private string wavFileValue;
			private bool playOnServerValue;
			private int repeatCountValue;
			private List<string> clientListvalue = new List<string>();

			internal string wavFile
			{
				get { return wavFileValue; }
				set { wavFileValue = value; }
			}
			internal bool playOnServer
			{
				get { return playOnServerValue; }
				set { playOnServerValue = value; }
			}
			internal int repeatCount
			{
				get { return repeatCountValue; }
				set { repeatCountValue = value; }
			}
			internal List<string> clientList
			{
				get { return clientListvalue; }
				set { clientListvalue = value; }
			}
		}

		/// <summary>
		/// Adds an access level and an expiry to the inherited Users and Departments. expiry holds
		/// either a fixed date and time or now plus a stored duration, as chosen in
		/// GetRuleTemporaryAccess.
		/// </summary>
		class RuleTemporaryAccess : RuleUsers
		{
			private DateTime expiryValue;
			private baseInfo accessLevelValue = new baseInfo();

			internal DateTime expiry
			{
				get { return expiryValue; }
				set { expiryValue = value; }
			}
			internal baseInfo accessLevel
			{
				get { return accessLevelValue; }
				set { accessLevelValue = value; }
			}
		}

		/// <summary>
		/// openTime stays 0 when the stored detail had no second part.
		/// </summary>
		class RuleControlDoors : RuleDoors
		{
			private ControlType controlTypeValue;
			private int openTimeValue;

			internal ControlType controlType 
			{
				get { return controlTypeValue; }
				set { controlTypeValue = value; }
			}
			internal int openTime
			{
				get { return openTimeValue; }
				set { openTimeValue = value; }
			}
		}

		/// <summary>
		/// A nonzero lockdownType is written as active.
		/// </summary>
		class RuleLockdownDoors : RuleDoors
		{
			internal int lockdownType { get; set; }
		}

		/// <summary>
		/// A relay output whose inherited ID and Name are the relay's own number and name. An
		/// iobDetail ID of 0 makes BuildXMLDocument describe the relay through doorDetail instead.
		/// </summary>
		class RuleActionRelays : baseInfo
		{
			private RelayActionEnum relayFunctionValue;
			private int relayTimePeriodValue;
			private enumInterval relayIntervalValue;
			private readonly baseInfo iobDetailValue = new baseInfo();
			private readonly doorInfo doorDetailValues = new doorInfo();

			internal RelayActionEnum relayFunction
			{
				get { return relayFunctionValue; }
				set { relayFunctionValue = value; }
			}
			internal int relayTimePeriod
			{
				get { return relayTimePeriodValue; }
				set { relayTimePeriodValue = value; }
			}
			internal enumInterval relayInterval
			{
				get { return relayIntervalValue; }
				set { relayIntervalValue = value; }
			}
			internal baseInfo iobDetail
			{
				get { return iobDetailValue; }
			}
			internal doorInfo doorDetail
			{
				get { return doorDetailValues; }
			}
		}

		/// <summary>
		/// Address holds the door ID column; PeripheralID is the key used for lookups.
		/// </summary>
		class doorInfo : baseInfo
		{
			internal int Address { get; set; }
			internal int PeripheralID { get; set; }
		}

		class inputInfo : baseInfo
		{
			internal int iobID { get; set; }
		}
		
		/// <summary>
		/// start holds the date, when holds only the time of day on year 1, and expires stays in
		/// year 1 when no expiry was stored. days holds the selected weekdays in the Monday-first
		/// order of the mask.
		/// </summary>
		class RuleSpecificTime
		{
			internal DateTime start;
			internal DateTime when;
			internal DateTime expires;
			internal readonly List<DayOfWeek> days = new List<DayOfWeek>();
		}
		
		/// <summary>
		/// Adds name-and-value overloads of CreateAttribute. The int overload formats with ToString
		/// and delegates to the string overload, which creates the attribute and sets its Value.
		/// </summary>
		class XmlDocumentEx : XmlDocument
		{
			internal XmlAttribute CreateAttribute(string name, string value)
			{
				var retVal = CreateAttribute(name);
				retVal.Value = value;
				return retVal;
			}

			internal XmlAttribute CreateAttribute(string name, int value)
			{
				return CreateAttribute(name, value.ToString());
			}
		}
		#endregion
	}
}
