/*
 * Enforces checkpoint control: a user with a CheckpointControlConfig row keeps their normal access
 * only while validated, and for DenyAccess users revocation swaps in the configured AccessLevelID.
 * The single shared instance does nothing useful until Init has run, because every public entry
 * point returns early while FeatureEnabled is false. Validating restores the rights held in
 * ValidatedUserRights, sets the user's validated flag and writes a timed CheckpointControl row to
 * Actions, dated by the user's reset rule. Revoking snapshots the current rights, applies the
 * restricted level, clears the flag and deletes that row. Both paths gather the user's door
 * controllers into _acuDetails before and after the level change, then push updates to those
 * devices through stored procedures. Event entry points resolve the user from an access event and
 * ask stored procedures whether to revalidate or whether validation still holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Xml;
using log4net;
using Zalleren.Net2.CommsServer.Interfaces;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    public sealed class CheckpointControlSingleton : ICheckpointControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Copied from Settings by Init only on the enabled branch. It chooses between the
        /// department-id path and the XML-rights path in ApplyAccessLevel, ApplyValidAccessFromXML
        /// and GetCurrentAccessXML.
        /// </summary>
        private bool _advancedPermissionsEnabled;
        /// <summary>
        /// Static, but written only by Init. Both this flag and _multizoneEnabled are sent as
        /// parameters to SetMultiZoneAlarmByCard in UpdateDevices.
        /// </summary>
        private static bool _alarmIntegrated;
        private static bool _multizoneEnabled;

        /// <summary>
        /// False until Init runs. Until then every public method returns early with false, null or
        /// no effect.
        /// </summary>
        public bool FeatureEnabled { get; private set; }

        /// <summary>
        /// Reads one user's row. GetUserConfiguration fills {0} with the numeric user id through
        /// String.Format, and no row means the user is not checkpoint-controlled.
        /// </summary>
        private const string sqlUserCheckpointControlConfig = @"
SELECT TOP (1) [UserID]
    ,[Enabled]
    ,[AccessLevelID]
    ,[DenyAccess]
    ,[AutomaticValidation]
    ,[ValidationResetType]
    ,[AtTimeValue]
    ,[AfterTimescaleValue]
    ,[AfterTimescaleType]
    ,[DayOfWeekValue]
    ,[Validated]
    ,[ValidatedAt]
    ,[ValidatedAccessLevelID]
    ,[ValidatedUserRights]
FROM [Net2].[dbo].[CheckpointControlConfig]
WHERE [UserID] = {0}
";

        /// <summary>
        /// Created by the static initialiser. With the private constructor, Instance is the only
        /// way to reach it.
        /// </summary>
        private static readonly CheckpointControlSingleton instance = new CheckpointControlSingleton();

        /// <summary>
        /// One door controller collected for a device update: its address, taken from the AccessIP
        /// column, and its device type, which decides the stored procedure UpdateDevices uses for
        /// it.
        /// </summary>
        internal class acuInfo
        {
            internal UInt32 address { get; set; }
            internal DeviceType type { get; set; }
        }

        /// <summary>
        /// Matches the integer AfterTimescaleType column. GetUserRevokeDateTime casts the stored
        /// short to this enum and treats any other value as a four-hour delay.
        /// </summary>
        private enum AfterTimescaleType
        {
            Hours = 0,
            Days,
            Weeks
        }

        /// <summary>
        /// Matches the integer ValidationResetType column. Values outside 0 to 3 fall through the
        /// switch to the end-of-day default in GetUserRevokeDateTime.
        /// </summary>
        private enum ValidationResetType
        {
            EndOfDay = 0,
            AtThisTime,
            AfterTimescale,
            DayOfWeek
        }

        #region Public methods

        /// <summary>
        /// Fetches the cardholder / user id for the provided access attempt event.
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        public CheckpointControlUserConfiguration GetCheckpointControlUserConfigurationFromEvent(Net2Event evt)
        {
            if (!FeatureEnabled)
                return null;

            // Resolves the user through a stored procedure. A result of 0 means no match or more
            // than one match, so no configuration is looked up.
            UInt32 userid = GetUserIDFromEvent(evt);

            if (userid > 0)
                return GetUserConfiguration(userid);

            _logger.Warn("Unable to determine the user for the access event");

            return null;
        }

        #endregion Public methods

        #region Accessors

        /// <summary>
        /// Scratch list of door controllers for the device update in progress. RevokeValidation and
        /// UpdateUserAccessLevelValid clear it first, GetUserValidDoors fills it and UpdateDevices
        /// reads it.
        /// </summary>
        private List<acuInfo> _acuDetails = new List<acuInfo>();

        #endregion Accessors

        #region Constructors

        /// <summary>
        /// Private, so the static Instance is the only way in.
        /// </summary>
        private CheckpointControlSingleton()
        {
        }

        #endregion Constructors

        public static CheckpointControlSingleton Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Must run before any other call because it sets FeatureEnabled. With the feature off it
        /// at once runs the recovery that validates every non-validated user. The three settings
        /// flags are refreshed only on the enabled branch, so that recovery uses whatever
        /// _advancedPermissionsEnabled already held, which is false on the first call.
        /// </summary>
        public void Init()
        {
            FeatureEnabled = Settings.IsCheckpointControlEnabled;

            if (!this.FeatureEnabled)
            {
                FeatureDisabledAccessLevelRecovery();
            }
            else
            {
                _advancedPermissionsEnabled = Settings.IsAdvancedPermissionsEnabled;
                _multizoneEnabled = Settings.IsMultizoneAlarmsEnabled;
                _alarmIntegrated = Settings.IsAlarmIntegrated;
            }
        }

        /// <summary>Re-reads the checkpoint settings, as Init does; with the feature off the validated users are recovered.</summary>
        public void Checkpoint()
        {
            Init();
        }

        /// <summary>
        /// Flips a user's validation. The return value is the new validated state, and false also
        /// covers an off feature or an unconfigured user.
        /// </summary>
        public bool ToggleValidity(UInt32 userid)
        {
            if (!FeatureEnabled)
                return false;

            CheckpointControlUserConfiguration user = GetUserConfiguration(userid);

            // Toggle rule: a user without a configuration row is not checkpoint-controlled and
            // false is returned. An enabled, validated user is revoked and false is returned.
            // Every other case is treated as validating and returns true.
            if (user == null)
                return false;

            // Validated alone is not enough. A disabled user who is flagged as validated goes to
            // ValidateUser, which only reschedules the revoke action because the flag is already
            // set.
            if (user.Validated == true && user.Enabled)
            {
                RevokeValidation(userid, user);
                return false;
            }

            ValidateUser(userid, user);

            return true;
        }

        /// <summary>
        /// recovery lets FeatureDisabledAccessLevelRecovery use this while the feature is off. A
        /// user already flagged as validated keeps their rights as they are and only has the revoke
        /// action rescheduled. Only DenyAccess users have rights restored here, matching
        /// RevokeValidation, which changes levels only for them.
        /// </summary>
        public void ValidateUser(UInt32 userid, CheckpointControlUserConfiguration user = null, bool recovery = false)
        {
            if (!FeatureEnabled && !recovery)
                return;

            if (user == null)
                user = GetUserConfiguration(userid);

            if (!user.Validated)
            {
                if (user.DenyAccess)
                    UpdateUserAccessLevelValid(userid, user);

                UpdateUserValidation(userid, true);
            }

            // Runs on every path, so validating again replaces the user's existing action and
            // pushes the expiry out.
            AddTimedRevokeActions(userid, user);
        }

        public void RevokeValidation(UInt32 userid, CheckpointControlUserConfiguration user = null)
        {
            if (!FeatureEnabled)
                return;

            if (user == null)
                user = GetUserConfiguration(userid);

            // With no configuration row the user is not controlled, so the only work left is
            // clearing any leftover scheduled revoke.
            if (user == null)
            {
                #region Remove scheduled revoke action

                DeleteTimedRevokeActions(userid);

                return;

                #endregion
            }

            // A disabled user keeps both their access and their validated flag unchanged.
            if (!user.Enabled)
                return;

            // Cleared so that the device list built below holds only this user's controllers.
            _acuDetails.Clear();

            if (user.DenyAccess)
            {
                // The order for DenyAccess users is: drop current temporary access, snapshot the
                // current rights into CheckpointControlCredentials, collect the doors under the
                // current level, apply AccessLevelID, then collect again. The list skips addresses
                // already present, so UpdateDevices reaches the controllers of both the old level
                // and the new one.
                RevokeTemporaryAccess(userid);
                UpdateUserAccessRightsXML(userid);
                GetUserValidDoors(userid);
                ApplyAccessLevel(userid, user.AccessLevelID);
                GetUserValidDoors(userid);
                UpdateDevices(userid, false);
            }

            // Cleared for every enabled user, with or without DenyAccess. The pending timed revoke
            // is removed because the revoke has now taken place.
            UpdateUserValidation(userid, false);
            DeleteTimedRevokeActions(userid);
        }

        /// <summary>
        /// Re-applies the checkpoint rules to one user. A user who is not both enabled and
        /// DenyAccess gets their validated level restored, a non-validated user is revoked again,
        /// and a validated user has their rights snapshot refreshed and their revoke time
        /// recomputed.
        /// </summary>
        public void UpdateUserAccessRights(UInt32 userid, bool preUpdateUserValidAccessLevel = false)
        {
            if (!FeatureEnabled)
                return;

            // Sometimes we might not want to actually update the Valid Access Level and Access Details
            if (preUpdateUserValidAccessLevel)
                UpdateUserAccessRightsXML(userid);

            CheckpointControlUserConfiguration user = GetUserConfiguration(userid);

            if (user == null)
                return;

            if (!user.Enabled || !user.DenyAccess)
            {
                UserDisabledAccessLevelRecovery(userid, user.ValidatedAccessLevelID, user);
                return;
            }

            // RevokeValidation applies the restricted AccessLevelID again, so rights a
            // non-validated user gained in the meantime are replaced.
            if (!user.Validated)
            {
                RevokeValidation(userid, user);
                return;
            }

            // The snapshot is taken before rescheduling. UpdateTimedRevokeActions only changes an
            // existing Actions row and never inserts one.
            UpdateUserAccessRightsXML(userid);
            UpdateTimedRevokeActions(userid, user);
        }

        /// <summary>
        /// Same decision ladder as UpdateUserAccessRights, run for every user of one department, or
        /// for every user with any department when departmentID is 0.
        /// </summary>
        public void UpdateDepartmentUserAccessRights(uint departmentID)
        {
            if (!FeatureEnabled)
                return;

            string userSql = departmentID > 0
                   ? "SELECT UserID FROM Users WHERE CurrentDepartmentID = " + departmentID.ToString()
                   : "SELECT UserID FROM Users WHERE CurrentDepartmentID IS NOT NULL";

            // The whole configuration table is loaded once and searched in memory for each user,
            // and users with no row are skipped.
            string userConfigSql = "SELECT * FROM CheckpointControlConfig";

            using (DataTable userTable = DataProvider.GetDataSet(userSql).Tables[0])
            using (DataTable userConfigTable = DataProvider.GetDataSet(userConfigSql).Tables[0])
            {
                foreach (uint UserId in userTable.Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["UserID"])))
                {
                    DataRow userConfigRow = userConfigTable.Select("UserId = " + UserId).FirstOrDefault();

                    if (userConfigRow == null)
                        continue;

                    bool enabled = (bool)userConfigRow["Enabled"];
                    bool denyAccess = (bool)userConfigRow["DenyAccess"];
                    bool validated = (bool)userConfigRow["Validated"];
                    int validatedAccessLevelId = Convert.ToInt32(userConfigRow["ValidatedAccessLevelID"]);

                    if (!enabled || !denyAccess)
                    {
                        // Only the id taken from the row is passed, so the helper fetches the full
                        // configuration again itself.
                        UserDisabledAccessLevelRecovery(UserId, validatedAccessLevelId);
                        continue;
                    }

                    if (!validated)
                    {
                        RevokeValidation(UserId);
                        continue;
                    }

                    UpdateUserAccessRightsXML(UserId);
                    UpdateTimedRevokeActions(UserId);
                }
            }
        }

        /// <summary>
        /// Returns true only when getRevalidateValidity reports that this access attempt should
        /// revalidate the user, and in that case the user is also validated here.
        /// </summary>
        public bool IsCheckpointAndCheckValidation(Net2Event evt, CheckpointControlUserConfiguration user = null)
        {
            if (!FeatureEnabled)
                return false;

            bool result = false;

            try
            {
                if (user == null)
                    user = GetCheckpointControlUserConfigurationFromEvent(evt);

                if (user == null)
                {
                    return false;
                }
                else if (!user.Enabled || !user.AutomaticValidation)
                {
                    _logger.InfoFormat("UserID [{0}] Checkpoint disabled / Automatic revalidation - Revalidating...", user.UserID);
                    return false;
                }
                else
                {
                    SqlParameter[] dbParam =
                    {
                        new SqlParameter("@userID", (int)user.UserID),
                        new SqlParameter("@AccessIP", (int)evt.Addrs),
                        new SqlParameter("@SubAccessIP", (int)evt.SubAddrs)
                    };

                    // stored procedure return true if they should be revalidated.
                    using (var dataTable = DataProvider.GetDataSet("getRevalidateValidity", dbParam).Tables[0])
                    {
                        // An empty result set leaves result false.
                        if (dataTable.Rows.Count > 0)
                        {
                            result = Convert.ToBoolean(dataTable.Rows[0]["revalidate"]);
                        }
                    }

                    // result is set before ValidateUser runs. If ValidateUser throws, the catch
                    // logs the error and true is still returned.
                    if (result)
                    {
                        ValidateUser(user.UserID, user);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error within IsCheckpointAndCheckValidation", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the isValidatedStillValid flag from getValidityExpiryAction, which also receives
        /// the event time. Unconfigured, disabled or already validated users give false without the
        /// procedure being called.
        /// </summary>
        public bool DeniedDueToValidation(Net2Event evt, CheckpointControlUserConfiguration user = null)
        {

            if (!FeatureEnabled)
                return false;

            bool result = false;

            try
            {
                if (user == null)
                    user = GetCheckpointControlUserConfigurationFromEvent(evt);

                if (user == null)
                {
                    _logger.InfoFormat("No checkpoint control configuration found for the access event");
                    return false;
                }
                else
                {
                    if (!user.Enabled || user.Validated)
                    {
                        _logger.InfoFormat("UserID [{0}] Checkpoint Invalid - Denying Entry", user.UserID);
                        return false;
                    }
                    else
                    {
                        SqlParameter[] dbParam =
                        {
                        new SqlParameter("@userID", (int)user.UserID),
                        new SqlParameter("@AccessIP", (int)evt.Addrs),
                        new SqlParameter("@SubAccessIP", (int)evt.SubAddrs),
                        new SqlParameter("@currentDateTime", evt.EventDateTime)
                    };

                        // Rows[0] is read without a count check, so an empty result throws and the
                        // catch turns that into false.
                        using (var dataTable = DataProvider.GetDataSet("getValidityExpiryAction", dbParam).Tables[0])
                        {
                            result = Convert.ToBoolean(dataTable.Rows[0]["isValidatedStillValid"]);
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error within IsCheckpointAndCheckValidation:" + ex.Message);
                result = false;
            }

            return result;

        }

        /// <summary>
        /// Looks the user up by controller address, door, card number and event code. Any row count
        /// other than one yields 0; two matching cardholders, for example, give 0, which callers
        /// treat as unknown.
        /// </summary>
        private UInt32 GetUserIDFromEvent(Net2Event evt)
        {
            UInt32 userid = 0;

            SqlParameter[] dbParam = {
                    new SqlParameter("@ACUAddr", (int)evt.Addrs),
                    new SqlParameter("@DoorAddr", (int)evt.SubAddrs),
                    new SqlParameter("@CardNumber", (int)evt.CardNumber),
                    new SqlParameter("@EventCode", evt.EventTypeAsInt)
                };

            using (var dataSet = DataProvider.GetDataSet("GetUserIDFromEvent", dbParam))
            {
                if (dataSet.Tables[0].Rows.Count == 1)
                {
                    userid = Convert.ToUInt32(dataSet.Tables[0].Rows[0]["UID"]);
                }
            }

            return userid;
        }

        /// <summary>
        /// This path keeps at most one CheckpointControl action per user: any existing one is
        /// deleted, then a new row is inserted with the computed revoke date and status 1.
        /// </summary>
        private void AddTimedRevokeActions(UInt32 userid, CheckpointControlUserConfiguration user = null)
        {
            if (user == null)
                user = GetUserConfiguration(userid);

            const string sqlAddActions = @"IF EXISTS (SELECT [UserID] FROM [Net2].[dbo].[Actions] WHERE [Actions].[ActionType] = @ActionType AND [Actions].[UserID] = @userid) 
                                                DELETE FROM [Actions] WHERE [Actions].[ActionType] = @ActionType AND [Actions].[UserID] = @userid 

                                            INSERT INTO [Actions]
                                               (ActionType
                                               ,Action
                                               ,ActionDate
                                               ,UserID
                                               ,Status)
                                            VALUES ( @ActionType
                                               , 401
                                               , @actionDate
                                               , @userid
                                               , 1)";

            SqlParameter[] dbParam = new SqlParameter[]
            {
                new SqlParameter("@ActionType", SqlDbType.Int) { Value = ActionTypeEnum.CheckpointControl },
                new SqlParameter("@Action", SqlDbType.Int) { Value = 401 },
                new SqlParameter("@ActionDate", SqlDbType.DateTime) { Value = GetUserRevokeDateTime(user) },
                new SqlParameter("@userid", SqlDbType.Int) { Value = userid },
                new SqlParameter("@Status", SqlDbType.Bit) { Value = 1 }
            };

            DataProvider.ExecuteNonQuery(sqlAddActions, dbParam);
        }

        /// <summary>
        /// Removes the user's scheduled CheckpointControl action. The EXISTS test only guards the
        /// DELETE, so a user without such an action is left unchanged.
        /// </summary>
        private void DeleteTimedRevokeActions(UInt32 userid)
        {
            const string sqlDeleteTimedRevokeActions = @"IF EXISTS (SELECT [UserID] FROM [Net2].[dbo].[Actions] WHERE [Actions].[ActionType] = @ActionType AND [Actions].[UserID] = @userid) 
                                                          DELETE FROM [Actions] WHERE [Actions].[ActionType] = @ActionType AND [Actions].[UserID] = @userid";

            SqlParameter[] dbParam = new SqlParameter[]
            {
                new SqlParameter("@ActionType", SqlDbType.Int) { Value = ActionTypeEnum.CheckpointControl },
                new SqlParameter("@userid", SqlDbType.Int) { Value = userid }
            };

            DataProvider.ExecuteNonQuery(sqlDeleteTimedRevokeActions, dbParam);
        }

        /// <summary>
        /// Moves the date of the user's existing CheckpointControl action and clears its
        /// ActionText. Nothing is inserted, so a user with no scheduled action gets none from here.
        /// </summary>
        private void UpdateTimedRevokeActions(UInt32 userid, CheckpointControlUserConfiguration user = null)
        {
            if (user == null)
                user = GetUserConfiguration(userid);

            string sqlSearchId = "SELECT ID FROM Actions WHERE ActionType = " + (int)ActionTypeEnum.CheckpointControl + " AND UserID = {0}";
            const string sqlUpdateActions = @"UPDATE [Actions] SET
                                                [Action] = 401
                                                ,[ActionText] = ''
                                                ,[ActionDate] = @actionDate
                                               WHERE [ID] = @Id";

            int actionId = DataProvider.ExecuteScalar(String.Format(sqlSearchId, userid), -1);

            SqlParameter[] dbParam = new SqlParameter[]
            {
                new SqlParameter("@Id", SqlDbType.Int) { Value = actionId },
                new SqlParameter("@actionDate", SqlDbType.DateTime) { Value = GetUserRevokeDateTime(user) }
            };

            DataProvider.ExecuteNonQuery(sqlUpdateActions, dbParam);
        }

        /// <summary>
        /// Computes when validation expires from the user's reset rule. Every branch uses the
        /// server's local clock through DateTime.Today or DateTime.Now.
        /// </summary>
        private DateTime GetUserRevokeDateTime(CheckpointControlUserConfiguration user)
        {
            switch ((ValidationResetType)user.ValidationResetType)
            {
                // EndOfDay: a call at any time of day, such as 14:00, returns the next day at
                // 00:00:01.
                case ValidationResetType.EndOfDay:

                    return DateTime.Today.AddDays(1).AddSeconds(1); // make it after midnight so we don't need to rely on how the DAL picks up action times.

                case ValidationResetType.AtThisTime:
                
                    // Only the time part of AtTimeValue is used. With AtTimeValue 18:30 and the
                    // clock at 20:00, today 18:30 has passed, so tomorrow 18:30 is returned; at
                    // 17:00 the result stays today.
                    DateTime result = DateTime.Today.Add(user.AtTimeValue.TimeOfDay);

                    if (result < DateTime.Now)
                        result = result.AddDays(1);

                    return result;

                case ValidationResetType.AfterTimescale:

                    switch ((AfterTimescaleType)user.AfterTimescaleType)
                    {
                        case AfterTimescaleType.Hours:

                            return DateTime.Now.AddHours(user.AfterTimescaleValue);

                        case AfterTimescaleType.Days:

                            return DateTime.Now.AddDays(user.AfterTimescaleValue);

                        case AfterTimescaleType.Weeks:

                            // Weeks are counted as days times seven, so a value of 2 gives now
                            // plus 14 days.
                            return DateTime.Now.AddDays(7 * user.AfterTimescaleValue);

                        default:

                            // An unknown timescale unit falls back to four hours from now.
                            return DateTime.Now.AddHours(4);
                    }

                case ValidationResetType.DayOfWeek:

                    int dayOffset;
                    DateTime date = DateTime.Today;
                    DateTime resetDate;

                    // DayOfWeekValue is compared with the .NET DayOfWeek, where Sunday is 0. With
                    // today a Wednesday (3) and a value of 1, the offset is (1 - 3 + 7) % 7 = 5
                    // days, which is the next Monday; the result is midnight of that day.
                    dayOffset = (user.DayOfWeekValue - (int)date.DayOfWeek + 7) % 7;
                    resetDate = date.AddDays(dayOffset);

                    // An offset of 0 means the reset day is today. It becomes seven days, so the
                    // result is next week's midnight rather than today's, which has already
                    // passed.
                    if (resetDate == date)
                        resetDate = resetDate.AddDays(7);

                    return resetDate;
            }

            return DateTime.Today.AddDays(1).AddSeconds(1); // safe default
        }

        /// <summary>
        /// Restores the user's validated rights. It drops temporary access, collects the current
        /// doors, applies the level from ValidatedUserRights, collects again, then updates the
        /// devices for both the old and the new doors.
        /// </summary>
        private void UpdateUserAccessLevelValid(UInt32 userid, CheckpointControlUserConfiguration user = null)
        {
            if (user == null)
                user = GetUserConfiguration(userid);

            _acuDetails.Clear();

            RevokeTemporaryAccess(userid);
            GetUserValidDoors(userid);
            ApplyValidAccessFromXML(userid, user.ValidatedUserRights);
            GetUserValidDoors(userid);
            UpdateDevices(userid, true);
        }

        /// <summary>
        /// Runs for users who are not both enabled and DenyAccess. Their department's access level
        /// is brought back to the validated one when the two differ, and a disabled user also loses
        /// the validated flag and any scheduled revoke.
        /// </summary>
        private void UserDisabledAccessLevelRecovery(UInt32 userid, int validatedAccessLevelID, CheckpointControlUserConfiguration user = null)
        {
            if (user == null)
                user = GetUserConfiguration(userid);

            if (GetUserCurrentAccessLevel(userid) != validatedAccessLevelID)
                UpdateUserAccessLevelValid(userid, user);

            if (!user.Enabled)
            {
                UpdateUserValidation(userid, false);
                DeleteTimedRevokeActions(userid);
            }
        }

        private int GetUserCurrentAccessLevel(UInt32 userid)
        {
            // Reads the AccessLevel of the department currently assigned to the user. The NOLOCK
            // hints make the read take no shared locks.
            return DataProvider.ExecuteScalar("SELECT DEPT.[AccessLevel] FROM [Departments] AS DEPT WITH (NOLOCK) INNER JOIN [Users] AS USR WITH (NOLOCK) ON DEPT.[DepartmentID] = USR.[CurrentDepartmentID] WHERE USR.[UserID] = " + userid.ToString(), -1);
        }

        /// <summary>
        /// Runs at Init when the feature is off. Every user not flagged as validated is validated
        /// through the recovery path, which restores their validated rights, so no user is left on
        /// a restricted level.
        /// </summary>
        private void FeatureDisabledAccessLevelRecovery()
        {
            const string notValidatedSql = @"SELECT UserID, Validated FROM [CheckpointControlConfig] WHERE [Validated] = 0";
            const string revalidateSql = @"PRINT ('ALL CHECKPOINT CONTROLLED USERS REVALIDATED LOCALLY BUT NOT RESYNCHRONISED')";

            using (DataTable configTable = DataProvider.GetDataSet(notValidatedSql).Tables[0])
            {
                // Returning early here when every user is validated also skips the PRINT
                // statement below.
                if (configTable.Rows.Count < 1)
                    return;

                foreach (UInt32 userId in configTable.Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["UserID"])))
                {
                    DataRow userConfigRow = configTable.Select("UserID = " + userId).FirstOrDefault();
                    bool validated = (bool)userConfigRow["Validated"];

                    if (validated)
                        continue;

                    // recovery gets past the FeatureEnabled guard in ValidateUser, and that guard
                    // would otherwise stop the call, since Init runs this only when the feature is
                    // off. ValidateUser also writes a timed revoke action for each such user.
                    ValidateUser(userId, null, true);
                }
            }

            // PRINT only sends an informational message over the connection and changes no data.
            DataProvider.ExecuteNonQuery(revalidateSql);
        }

        /// <summary>
        /// Snapshots the user's current access XML into CheckpointControlCredentials, deleting then
        /// inserting so each user keeps one row. Without advanced permissions the
        /// DepartmentalAccessLevel element holds the current department id, not a level number.
        /// </summary>
        private void UpdateUserAccessRightsXML(UInt32 userid)
        {
            var currentAccessXML = GetCurrentAccessXML(userid);

            int departmentalAccessLevel = Convert.ToInt32(currentAccessXML.SelectSingleNode(@"AccessRights/DepartmentalAccessLevel").InnerText);

            const string sqlInsertAL = @"DELETE FROM [CheckpointControlCredentials] WHERE [UserID] = @UserID INSERT INTO [CheckpointControlCredentials] ([UserID], [UserRights], [DepartmentAccessLevel]) VALUES (@UserID, @UserRights, @DepartmentAccessLevel)";

            SqlParameter[] dbParam = new SqlParameter[]
            {
                new SqlParameter("@UserRights", SqlDbType.NVarChar) { Value = currentAccessXML.InnerXml },
                new SqlParameter("@DepartmentAccessLevel", SqlDbType.Int) { Value = departmentalAccessLevel },
                new SqlParameter("@UserID", SqlDbType.Int) { Value = userid }
            };

            DataProvider.ExecuteNonQuery(sqlInsertAL, dbParam);
        }

        /// <summary>
        /// Fetches the relevant users configuration settings to be used by checkpoint control.
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public CheckpointControlUserConfiguration GetUserConfiguration(UInt32 userid)
        {
            var result = new CheckpointControlUserConfiguration();

            using (var dataSet = DataProvider.GetDataSet(String.Format(sqlUserCheckpointControlConfig, userid)))
            using (var dataTable = dataSet.Tables[0])
            {
                // Note: If there isn't a row containing this users checkpoint control config, then they don't have the setting enabled.
                if (dataTable.Rows.Count < 1)
                    return null;

                DataRow userConfigurationRow = dataTable.Rows[0];

                   
                result.AfterTimescaleType = Convert.ToInt16(userConfigurationRow["AfterTimescaleType"]);
                
                result.Enabled = (bool)userConfigurationRow["Enabled"];

                result.AccessLevelID = Convert.ToInt32(userConfigurationRow["AccessLevelID"]);
  
                // AtTimeValue is parsed from its string form, and only its time of day is used
                // later.
                result.AtTimeValue = DateTime.Parse(userConfigurationRow["AtTimeValue"].ToString());

                result.DenyAccess = (bool)userConfigurationRow["DenyAccess"];

                result.DayOfWeekValue = Convert.ToInt16(userConfigurationRow["DayOfWeekValue"]);

                result.UserID = userid;

                result.AutomaticValidation = (bool)userConfigurationRow["AutomaticValidation"];

                result.ValidationResetType = Convert.ToInt16(userConfigurationRow["ValidationResetType"]);

                result.AfterTimescaleValue = Convert.ToInt32(userConfigurationRow["AfterTimescaleValue"]);

                result.Validated = (bool)userConfigurationRow["Validated"];

                // A NULL ValidatedAt becomes DateTime.MinValue rather than null.
                result.ValidatedAt = userConfigurationRow["ValidatedAt"] != DBNull.Value ? DateTime.Parse(userConfigurationRow["ValidatedAt"].ToString()) : default(DateTime);

                result.ValidatedAccessLevelID = Convert.ToInt32(userConfigurationRow["ValidatedAccessLevelID"]);

                // A NULL ValidatedUserRights is kept as null.
                result.ValidatedUserRights = userConfigurationRow["ValidatedUserRights"] == DBNull.Value ? null : userConfigurationRow["ValidatedUserRights"].ToString();
            }

            return result;
        }


        /// <summary>
        /// Acts only when the user holds temporary access right now. The processor is set to
        /// disallow for this single user before SetTemporaryAccessAssignments is called.
        /// </summary>
        private void RevokeTemporaryAccess(UInt32 userid)
        {
            TemporaryAccessProcessor taccess;
            TemporaryAccessProcessor tacProc = new TemporaryAccessProcessor();
            tacProc.allow = false;
            tacProc.users = new UInt32[] { userid };

            taccess = tacProc;
            if (!taccess.UserHasTemporaryAccess(userid, DateTime.Now))
                return;

            taccess.SetTemporaryAccessAssignments();
        }

        /// <summary>
        /// Without advanced permissions the id is treated as a department id, and that department's
        /// AccessLevel is copied into the user's DepartmentalAccessLevel. With advanced permissions
        /// the user is moved into that department instead. The two format strings take the ids in
        /// opposite order, and each call passes its arguments to match.
        /// </summary>
        private void ApplyAccessLevel(UInt32 userid, int accesslevelid)
        {
            const string sqlApplyAccessLevel = @"UPDATE [Users] SET [DepartmentalAccessLevel] = (SELECT [AccessLevel] FROM [Departments] WHERE [DepartmentID] = {0}) WHERE [UserID] = {1}";
            const string sqlApplyAccessLevelAP = @"UPDATE [Users] SET [CurrentDepartmentID] = {1} WHERE [UserID] = {0}";

            DataProvider.ExecuteNonQuery(_advancedPermissionsEnabled ? String.Format(sqlApplyAccessLevelAP, userid, accesslevelid) : String.Format(sqlApplyAccessLevel, accesslevelid, userid));
        }

        /// <summary>
        /// Restores access from a stored rights XML. Only AccessRights/DepartmentalAccessLevel is
        /// read for the level, and with advanced permissions the NonAssignedDoors timezones are
        /// stored as well.
        /// </summary>
        private void ApplyValidAccessFromXML(UInt32 userid, string xml)
        {
            int accesslevelid;
            XmlDocument document = new XmlDocument();
            // Load the user rights XML from the database.
            document.LoadXml(xml);
            accesslevelid = Convert.ToInt32(document.SelectSingleNode(@"AccessRights/DepartmentalAccessLevel").InnerText);

            bool levelExists = AccessLevelExists(accesslevelid);

            // Example with MaximumLevels at 100: a missing level 250 is created as an Individual
            // access level, while a missing level 40 becomes 0. Levels 0 to 2 always count as
            // existing.
            if (!levelExists && accesslevelid > Settings.MaximumLevels)
            {
                AddIndividualAccessLevel(accesslevelid);
            }
            else if (!levelExists && accesslevelid < Settings.MaximumLevels)
            {
                accesslevelid = 0;	// legacy - no access
            }

            const string sqlApplyAccessLevel = @"UPDATE [Users] SET [DepartmentalAccessLevel] = {0} WHERE [UserID] = {1}";

            if (!_advancedPermissionsEnabled)
            {
                DataProvider.ExecuteNonQuery(String.Format(sqlApplyAccessLevel, accesslevelid, userid));
                return;
            }

            // The same level update runs on both paths, and only the advanced-permissions path
            // goes on to the door timezones below.
            DataProvider.ExecuteNonQuery(String.Format(sqlApplyAccessLevel, accesslevelid, userid));

            // Get non department access
            var nodes = document.SelectNodes("AccessRights/NonAssignedDoors/DoorAccess");

            // Apply the timezones
            if (nodes != null)
            {
                // Every DoorAccess element is joined as raw XML. When there are none, a single
                // DoorAccess is built that uses the level id as DoorNumber and 65535 as Timezones.
                string appliedTimezones = nodes.Cast<XmlNode>().Aggregate("", (current, node) => current + node.OuterXml);
                if (appliedTimezones.Length == 0)
                    appliedTimezones = string.Format(@"<DoorAccess DoorNumber=""{0}"" Timezones=""65535"" />", accesslevelid);

                // Deleting before inserting keeps one timezone row per user.
                const string sqlApplyNDA = @"DELETE FROM [CheckpointControlCredentialsTimeZones] WHERE UserID=@UserID INSERT INTO [CheckpointControlCredentialsTimeZones] ([UserID], [DoorAccess]) VALUES (@UserID, @DoorAccess)";

                var parameters = new SqlParameter[] {
                    new SqlParameter(@"@UserID", SqlDbType.Int) { Value = userid },
                    new SqlParameter(@"@DoorAccess", SqlDbType.Xml) { Value = appliedTimezones }
                };
                DataProvider.ExecuteNonQuery(sqlApplyNDA, parameters);
            }
        }

        /// <summary>
        /// Levels 0 to 2 are accepted without a query. Any other id exists only when
        /// HW_Access_Levels returns a LevelId greater than 0.
        /// </summary>
        private bool AccessLevelExists(int accessLevelId)
        {

            // Check the simple levels
            if (accessLevelId >= 0 &&
                accessLevelId <= 2)
                return true;

            return (DataProvider.ExecuteScalar("SELECT HW_Access_Levels.[LevelId] FROM [Net2].[dbo].HW_Access_Levels WHERE [LevelId] = " + accessLevelId.ToString(), -1) > 0);
        }

        /// <summary>
        /// Creates an access level row named after the id, so 250 gives 'Individual (250)', with
        /// EscortRequired 0 and Type 0.
        /// </summary>
        private void AddIndividualAccessLevel(int alId)
        {
            const string sqlInsertAccessLevel = @"INSERT INTO [Net2].[dbo].[AccessLevels] ([AccessLevel], [EscortRequired], [Name], [Type]) VALUES ({0}, 0, 'Individual ({0})', 0);";
            
            DataProvider.ExecuteNonQuery(String.Format(sqlInsertAccessLevel, alId));
        }

        private void UpdateUserValidation(UInt32 userid, bool validated)
        {
            // Writes the Users.CheckpointControlValidated flag as 1 for validated and 0 otherwise.
            const string sql = @"UPDATE [Users] SET [CheckpointControlValidated] = {0} WHERE [UserID] = {1}";
            DataProvider.ExecuteNonQuery(String.Format(sql, validated ? 1 : 0, userid));
        }

        /// <summary>
        /// Returns every card number of the user, or an empty list, in which case UpdateDevices
        /// makes no SetMultiZoneAlarmByCard calls.
        /// </summary>
        private IEnumerable<UInt32> GetCardsForUser(UInt32 userId)
        {
            List<UInt32> cards = new List<uint>();

            string sql = String.Format("SELECT [CardNo] FROM [Cards] WHERE [UserID] = {0}", userId);

            using (DataSet set = DataProvider.GetDataSet(sql))
                cards.AddRange(set.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToUInt32(dr["CardNo"])));

            return cards;
        }

        /// <summary>
        /// Appends the controllers of the doors listed for the user in CheckpointControlDoors,
        /// highest Access first. Addresses already in _acuDetails are skipped, so repeated calls
        /// build a union rather than duplicates. Address and type are both parsed from their string
        /// form.
        /// </summary>
        private void GetUserValidDoors(UInt32 userid)
        {
            var sql = String.Format(@"SELECT [AccessIP], [DeviceType] FROM [CheckpointControlDoors] WHERE [UserId] = {0} ORDER BY [CheckpointControlDoors].[Access] DESC", userid);

            using (var dataSet = DataProvider.GetDataSet(sql))
            using (DataTable table = dataSet.Tables[0])
                _acuDetails.AddRange(table.Rows.Cast<DataRow>().Select(dr => new acuInfo() { address = Convert.ToUInt32(dr["AccessIP"].ToString()), type = (DeviceType)Convert.ToInt32(dr["DeviceType"].ToString()) })
                    .Where(IsNewAcu));                
        }

        /// <summary>
        /// The validated flag only changes the log text, and both directions push the same updates.
        /// ZallerenIOBoard and OmnicrediACU controllers get SetMultiZoneAlarmByCard calls, and
        /// TriSec1 and MultiFunction controllers get CheckpointControlUsersComm calls.
        /// </summary>
        private void UpdateDevices(UInt32 userid, bool validated)
        {
            _logger.InfoFormat("Updating User Access Rights - {0} checkpoint control", validated ? "Validating" : "Revoking");

            // A further collection pass. Already-collected addresses are filtered out, so the list
            // only grows by doors newly listed for the user.
            GetUserValidDoors(userid);

            IList<acuInfo> flagTimeZones = _acuDetails.Where(m => m.type == DeviceType.ZallerenIOBoard || m.type == DeviceType.OmnicrediACU).ToList();
            IEnumerable<uint> cardsForUser = this.GetCardsForUser(userid);

            if (flagTimeZones.Any())
            {
                // The parameter array is reused, and its address and card values are overwritten
                // on each pass, so 2 controllers and 3 cards make 6 procedure calls.
                var aParams = new SqlParameter[] {
                    new SqlParameter("@EnableMultiZone", _alarmIntegrated),
                    new SqlParameter("@AlarmIntegration", _multizoneEnabled),
                    new SqlParameter("@ACUAddress", SqlDbType.Int),
                    new SqlParameter("@CardNoOrUserID", SqlDbType.Int)
                };

                // Bulk updating
                foreach (var acu in flagTimeZones)
                {
                    aParams[2].Value = acu.address;
                    foreach (var value in cardsForUser)
                    {
                        aParams[3].Value = value;
                        DataProvider.ExecuteNonQuery(@"SetMultiZoneAlarmByCard", aParams);
                    }
                }
            }

            IList<acuInfo> flagMultiFunction = _acuDetails.Where(m => m.type == DeviceType.TriSec1 || m.type == DeviceType.MultiFunction).ToList();

            if (flagMultiFunction.Any())
            {
                // Each controller is sent the same DELETE command text for this user, and only the
                // @MFT1 address changes from one controller to the next.
                var clearCommParameters = new SqlParameter[] {
                    new SqlParameter("@CmdString", SqlDbType.Xml) { Value = String.Format("DELETE FROM [CheckpointControlUsers] WHERE [ID] = {0}", userid) },
                    new SqlParameter("@MFT1", SqlDbType.Int)
                };

                foreach (var acu in flagMultiFunction)
                {
                    clearCommParameters[1].Value = acu.address;
                    DataProvider.ExecuteNonQuery(@"CheckpointControlUsersComm", clearCommParameters);
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Builds the user's current access as XML. Without advanced permissions it holds only the
        /// department id, so department 7 gives
        /// &lt;AccessRights&gt;&lt;DepartmentalAccessLevel&gt;7&lt;/DepartmentalAccessLevel&gt;&lt;/AccessRights&gt;.
        /// With advanced permissions it holds the UserID, the departmental level and one Access
        /// element per department row and per individual row.
        /// </summary>
        private XmlDocument GetCurrentAccessXML(UInt32 userid)
        {
            XmlDocument result = new XmlDocument();

            // Check if advanced permissions are enabled
            if (!_advancedPermissionsEnabled)
            {
                var accessQuery = String.Format(@"SELECT UA.CurrentDepartmentID FROM Users AS UA WITH (NOLOCK) WHERE UA.UserID = {0}", userid);

                int departmentID = Convert.ToInt32(DataProvider.ExecuteScalar(accessQuery, -1));

                const string accessRightsTemplate = @"<AccessRights><DepartmentalAccessLevel>{0}</DepartmentalAccessLevel></AccessRights>";
                string xmlString = string.Format(accessRightsTemplate, departmentID);

                result.LoadXml(xmlString);
            }
            else
            {
                // Two result sets: the user's department row (Tables[0]), then the individual
                // rights row when the user has one (Tables[1]).
                using (DataSet dataSet = DataProvider.GetDataSet(String.Format(@"SELECT UA.AccessLevelXML, UA.DepartmentalAccessLevel, 'Department' As AccessType FROM Users AS UA WITH (NOLOCK) WHERE UA.UserID = {0} SELECT UL.UserRights, UL.DepartmentalAccessLevel, 'Individual' As AccessType FROM Users AS UL WITH (NOLOCK) WHERE UL.UserID = {0} AND UL.UserRights IS NOT NULL", userid)))
                {
                    XmlNode accessRights = result.CreateElement("AccessRights");
                    XmlNode userNode;
                    XmlNode levelAccess;
                    XmlAttribute attributeHelper;
                    DataTable accessTable;

                    result.AppendChild(accessRights);

                    userNode = result.CreateElement("UserID");
                    userNode.InnerText = userid.ToString();
                    accessRights.AppendChild(userNode);

                    #region Access Levels

                    #region Department Access Level

                    accessTable = dataSet.Tables[0];

                    levelAccess = result.CreateElement("DepartmentalAccessLevel");
                    // Rows[0] is read before the count check below, so a user id with no Users row
                    // throws here.
                    levelAccess.InnerText = accessTable.Rows[0]["DepartmentalAccessLevel"].ToString();
                    accessRights.AppendChild(levelAccess);

                    accessTable = dataSet.Tables[0];

                    if (accessTable.Rows.Count > 0)
                    {
                        int index = 1;
                        // Level numbers the rows from 1 in result order. Department rows carry the
                        // level and leave AccessType and UserRights empty.
                        foreach (DataRow row in accessTable.Rows)
                        {
                            levelAccess = result.CreateElement("Access");
                            {
                                attributeHelper = result.CreateAttribute("DepartmentalAccessLevel");
                                attributeHelper.Value = row["DepartmentalAccessLevel"].ToString();
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("AccessType");
                                attributeHelper.Value = "";
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("UserRights");
                                attributeHelper.Value = "";
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("Level");
                                attributeHelper.Value = index.ToString();
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("AccessID");
                                attributeHelper.Value = "AccessRights/DepartmentalAccess";
                                levelAccess.Attributes.Append(attributeHelper);

                                accessRights.AppendChild(levelAccess);
                            }
                            ++index;
                        }
                    }

                    #endregion

                    #region Individual Access Levels

                    accessTable = dataSet.Tables[1];

                    if (accessTable.Rows.Count > 0)
                    {
                        int counter = 1;
                        // Individual rows are the reverse: the level attribute is left empty,
                        // while AccessType and UserRights are filled from the row.
                        foreach (DataRow row in accessTable.Rows)
                        {
                            levelAccess = result.CreateElement("Access");
                            {
                                attributeHelper = result.CreateAttribute("DepartmentalAccessLevel");
                                attributeHelper.Value = "";
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("AccessType");
                                attributeHelper.Value = row["AccessType"].ToString();
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("UserRights");
                                attributeHelper.Value = row["UserRights"].ToString();
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("Level");
                                attributeHelper.Value = counter.ToString();
                                levelAccess.Attributes.Append(attributeHelper);

                                attributeHelper = result.CreateAttribute("AccessID");
                                attributeHelper.Value = "AccessRights/DepartmentalAccess";
                                levelAccess.Attributes.Append(attributeHelper);

                                accessRights.AppendChild(levelAccess);
                            }
                            ++counter;
                        }
                    }

                    #endregion

                    #endregion
                }
            }

            return result;
        }

        /// <summary>
        /// Matches on address alone, so a later row with the same address and a different device
        /// type is dropped.
        /// </summary>
        private bool IsNewAcu(acuInfo acu)
        {
            return !_acuDetails.Exists(info => info.address == acu.address);
        }

        #endregion
    }
}
