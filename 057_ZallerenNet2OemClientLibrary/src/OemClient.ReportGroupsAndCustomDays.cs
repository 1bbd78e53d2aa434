using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Net2.OemClientLibrary
{
    public partial class OemClient : IDisposable
    {
        #region Enabling / Disabling users temporarily

        /// <summary>
        /// Sets, or updates, the temporary access list for the specified department and
        /// access level for a specified period of time.
        /// </summary>
        /// <param name="departmentId">Department to set temporary access level for.</param>
        /// <param name="accessLevelId">Access level to set temporary access level for.</param>
        /// <param name="duration">The period of time for which the temporary access level will apply.</param>
        /// <returns>True if the temporary access level was correctly set, otherwise False.</returns>
        public bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, TimeSpan duration)
        {
            // The duration is turned into an absolute expiry from local time, for example now
            // 10:00 plus 2 hours gives 12:00. Validation runs on the duration first, and then
            // again on the expiry in the overload.
            return ValidateTemporaryAccessParams(null, null, departmentId, accessLevelId, null, duration) && SetDepartmentTemporaryAccess(departmentId, accessLevelId, DateTime.Now.Add(duration));
        }

        /// <summary>
        /// Sets, or updates, the temporary access list for the specified department and
        /// access level that will expire at a specific time and date.
        /// </summary>
        /// <param name="departmentId">Department to set temporary access level for.</param>
        /// <param name="accessLevelId">Access level to set temporary access level for.</param>
        /// <param name="expiryDateTime">The date and time the temporary access level will expire.</param>
        /// <returns>True if the temporary access level was correctly set, otherwise False.</returns>
        public bool SetDepartmentTemporaryAccess(int departmentId, int accessLevelId, DateTime expiryDateTime)
        {
            // The && short-circuits, so when validation fails the server is never contacted and
            // false is returned.
            return ValidateTemporaryAccessParams(null, null, departmentId, accessLevelId, expiryDateTime, null) && _remotingLayer.SetDepartmentTemporaryAccess(departmentId, accessLevelId, expiryDateTime);  
        }
        
        /// <summary>
        /// Revokes a User's temporary access, they return to their original department and access level.
        /// </summary>
        /// <param name="userId">User to revoke temporary access level from.</param>
        /// <returns>True if the user's temporary access level was correctly removed, otherwise False.</returns>
        public bool RevokeUserTemporaryAccess(int userId)
        {
            // Named arguments choose the single-user overload of the validator and the remoting
            // call, leaving the other parameters at their defaults.
            return ValidateTemporaryAccessParams(userId: userId) && _remotingLayer.RevokeUserTemporaryAccess(userId: userId);
        }

        /// <summary>
        /// Revokes multiple Users temporary accesses, they return to their original departments and access levels.
        /// </summary>
        /// <param name="userIds">List of Users to revokes temporary access levels from.</param>
        /// <returns>True if the Users' temporary access levels were correctly removed, otherwise False.</returns>
        public bool RevokeUserTemporaryAccess(List<int> userIds)
        {
            // The list overloads validate the whole list first, so the server is only called after
            // the list passes.
            return ValidateTemporaryAccessParams(userIds: userIds) && _remotingLayer.RevokeUserTemporaryAccess(userIds: userIds);
        }

        /// <summary>
        /// Revokes all temporary access for a Department, Users will return to their original departments and access levels.
        /// </summary>
        /// <param name="departmentId">The Department to revoke temporary access from.</param>
        /// <returns>True if the Department's temporary access was correctly removed, otherwise False.</returns>
        public bool RevokeDepartmentTemporaryAccess(int departmentId)
        {
            return ValidateTemporaryAccessParams(departmentId: departmentId) && _remotingLayer.RevokeDepartmentTemporaryAccess(departmentId: departmentId);  
        }

        /// <summary>
        /// Revokes all temporary access levels for all users/departments.
        /// </summary>
        public bool RevokeAllTemporaryAccessAssignments()
        {
            // No local validation is done; the result of the remoting call comes back unchanged,
            // and exceptions reach the caller.
            return _remotingLayer.RevokeAllTemporaryAccessAssignments();
        }

        /// <summary>
        /// Checks if the specified user has a temporary access level.
        /// </summary>
        /// <param name="userId">User to check for temporary access level.</param>
        /// <returns>True if the User has a temporary access level, otherwise False.</returns>
        public bool UserHasTemporaryAccess(int userId)
        {
            // Exceptions from the remoting layer are not caught here, unlike most methods in this
            // class.
            return _remotingLayer.UserHasTemporaryAccess(userId);
        }
        #endregion

        /// <summary>
        /// Adds a custom operator template.
        /// </summary>
        /// <param name="templateName">The name of the Operator Template to create.</param>
        /// <param name="departmentList">A comma separated list of department IDs to assign to the Operator Template.</param>
        /// <param name="accessLevelList">A comma seperate list of access level IDs to assign to the Operator Template.</param>
        /// <param name="showEvents">Whether the operator is also an event recipient.</param>
        /// <returns>The ID of the custom operator template on success. NET2 generates a negative value on any failure or error.</returns>
        public int AddCustomOperatorTemplate(string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            int newId = _remotingLayer.AddCustomOperatorTemplate(templateName, departmentList, accessLevelList, showEvents);
            // Only 0 copies the remoting error. A negative ID, which the summary gives as the
            // failure value, comes back to the caller without LastErrorMessage being updated.
            if (newId == 0)
            {
                LastErrorMessage =  _remotingLayer.LastErrorMessage;
            }
            return newId;
        }

        /// <summary>
        /// Edits an existing custom operator template.
        /// </summary>
        /// <param name="templateId">The ID of the operator template to edit.</param>
        /// <param name="templateName">The new name of the operator template.</param>
        /// <param name="departmentList">A comma separated list of department IDs to assign to the Operator Template.</param>
        /// <param name="accessLevelList">A comma seperate list of access level IDs to assign to the Operator Template.</param>
        /// <param name="showEvents">Whether the operator is also an event recipient.</param>
        /// <returns>True on success. False on failure.</returns>
        public bool UpdateCustomOperatorTemplate(int templateId, string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            bool result = _remotingLayer.UpdateCustomOperatorTemplate(templateId, templateName, departmentList, accessLevelList, showEvents);
            // LastErrorMessage is updated only on failure, so after a success it may still hold an
            // older message.
            if (!result)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            return result;
        }

        /// <summary>
        /// Deletes an existing custom operator template.
        /// </summary>
        /// <param name="templateId">The ID of the template to delete.</param>
        /// <returns>True on success. False on failure.</returns>
        public bool DeleteCustomOperatorTemplate(int templateId)
        {
            bool result = _remotingLayer.DeleteCustomOperatorTemplate(templateId);
            if (!result)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            return result;
        }


        #region alarms

        /// <summary>
        /// Tells NET2 to acknowledge a specified alarm.
        /// </summary>
        /// <param name="EventID">The event expected is returned to the application when any event occurs.</param>
        /// <returns>The method returns true upon successful completion</returns>
        public bool AcknowledgeAlarm(int EventID)
        {
            bool result = _remotingLayer.AcknowledgeAlarm(EventID);
            if (!result)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            return result;
        }

        /// <summary>
        /// Tells NET2 to acknowledge all alarms for a specific door or panel.
        /// </summary>
        /// <param name="Address">Door or panel address</param>
        /// <returns>The method returns true upon successful completion</returns>
        public bool AcknowledgeAlarms(int Address)
        {
            bool result = _remotingLayer.AcknowledgeAlarms(Address);
            if (!result)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            return result;
        }

        /// <summary>
        /// Tells NET2 to acknowledge all alarms for all doors or panels.
        /// </summary>
        /// <returns>The method returns true upon successful completion</returns>
        public bool AcknowledgeAlarms()
        {
            bool result = _remotingLayer.AcknowledgeAlarms();
            if (!result)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            return result;
        }

        #endregion

        #region APB

        /// <summary>
        /// Resets a given User's APB state  (NET2 NTv3 and above only)
        /// </summary>
        /// <param name="userID">The ID of the User to reset</param>
        /// <returns>true if the User's APB state is succesfully reset, otherwise false</returns>
        public bool ResetUserAPB(int userID)
        {
            try
            {
                // A false return from the server leaves LastErrorMessage unchanged. It is copied
                // from the remoting layer only when the call throws, and then the exception
                // message itself is dropped.
                return _remotingLayer.ResetUserAPB(userID);
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Resets out of sequence cards for all users (NET2 NTv3 and above only)
        /// </summary>
        /// <returns>true if all User are successfully reset, otherwise false</returns>
        [Obsolete("Incorrect spelling. Please use ResetUserAPB()")]
        public bool ReserUserAPB()
        {
            try
            {
                // Does the same as ResetUserAPB() and is kept only under the obsolete name.
                return _remotingLayer.ResetUserAPB();
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Resets out of sequence cards for all User (NET2 NTv3 and above only)
        /// </summary>
        /// <returns>true if all Users are successfully reset, otherwise false</returns>
        public bool ResetUserAPB()
        {
            try
            {
                return _remotingLayer.ResetUserAPB();
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }
        #endregion

        #region Report Groups

        /// <summary>
        /// Adds a new report group
        /// </summary>
        /// <param name="name">The name of the new report group</param>
        /// <returns>true if the report group is successfully added, otherwise false</returns>
        public bool AddReportGroup(string name)
        {
            try
            {
                // A false return is passed through without updating LastErrorMessage; only an
                // exception copies the remoting layer's message.
                return _remotingLayer.AddReportGroup(name);
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Deletes a NET2 report group.
        /// </summary>
        /// <param name="id">The ID of the report group to delete</param>
        /// <returns>true if the report group is successfully deleted, else false</returns>
        public bool DeleteReportGroup(int id)
        {
            try
            {
                return _remotingLayer.DeleteReportGroup(id);
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Deletes a NET2 report group
        /// </summary>
        /// <param name="name">The name of the group to delete</param>
        /// <returns>true if the report group is successfully deleted, otherwise false</returns>
        public bool DeleteReportGroup(string name)
        {
            try
            {
                return _remotingLayer.DeleteReportGroup(name);
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Renames a NET2 report group
        /// </summary>
        /// <param name="id">The ID of the report group</param>
        /// <param name="name">The new name to assign to the report group</param>
        /// <returns>true if the report group is successfully renamed else false</returns>
        public bool RenameReportGroup(int id, string name)
        {
            try
            {
                return _remotingLayer.RenameReportGroup(id, name);
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return false;
            }
        }

        /// <summary>
        /// Gets a list of report groups
        /// </summary>
        /// <returns>An IReportGroups instance, or null</returns>
        public IReportGroups ViewReportGroups()
        {
            ReportGroups list = null;

            try
            {
                string data = _remotingLayer.ViewReportGroups();
                // An empty response gives null rather than an empty list, so callers see null for
                // both "no data" and "failure".
                if (data.Length > 0)
                    list = (ReportGroups)DeriveSimpleList(data, "ReportGroups", typeof(ReportGroupsSet), typeof(ReportGroups));
            }
            catch (Exception e)
            {
                // This uses the exception's own message, unlike the add, delete and rename methods
                // above, which copy the remoting layer's message.
                LastErrorMessage = e.Message;
            }

            return list;
        }

        /// <summary>
        /// Assigns a report to a group
        /// </summary>
        /// <param name="reportID">The ID of the report to assign</param>
        /// <param name="groupID">The ID of the group to assign the report to</param>
        /// <returns>True on success, false on a failure</returns>
        public bool AddReportToReportGroup(int reportID, int groupID)
        {
            bool success = false;

            try
            {
                // A false return copies the remoting error, and an exception is logged and its own
                // message stored. Both cases return false.
                success = _remotingLayer.AddReportToReportGroup(reportID, groupID);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Removes a report from its group
        /// </summary>
        /// <param name="reportID">The ID of the report to remove</param>
        /// <returns>True on success, false on a failure</returns>
        public bool RemoveReportFromReportGroup(int reportID)
        {
            bool success = false;

            try
            {
                success = _remotingLayer.RemoveReportFromReportGroup(reportID);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }

            return success;
        }

        #endregion

        #region Custom Day Types

        /// <summary>
        /// Adds a custom day type
        /// </summary>
        /// <param name="name">The name of the new day type</param>
        /// <returns>true if the day type is successfully added, else false</returns>
        public bool AddCustomDayType(string name)
        {
            bool success = false;

            try
            {
                // The name is passed on as is; any checks on empty or duplicate names happen on
                // the server.
                success = _remotingLayer.AddCustomDayType(name);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Removes a custom day type
        /// NOTE: Any custom days using this day type will also be removed
        /// </summary>
        /// <param name="name">The name of the day type to remove</param>
        /// <returns>true if the day type is successfully removed, else false</returns>
        public bool RemoveCustomDayType(string name)
        {
            bool success = false;

            try
            {
                // According to the summary, custom days that use this type are removed along with
                // it on the server.
                success = _remotingLayer.RemoveCustomDayType(name);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Removes a custom day type
        /// NOTE: Any custom days using this day type will also be removed
        /// </summary>
        /// <param name="id">ID of the day type to remove</param>
        /// <returns>true if the day type is successfully removed, else false</returns>
        public bool RemoveCustomDayType(int id)
        {
            bool success = false;

            try
            {
                success = _remotingLayer.RemoveCustomDayType(id);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Renames a custom day type
        /// </summary>
        /// <param name="id">The ID of the day type</param>
        /// <param name="name">The new name of the day type</param>
        /// <returns>true if the custom day type was successfully renamed, else false</returns>
        public bool RenameCustomDayType(int id, string name)
        {
            bool success = false;

            try
            {
                success = _remotingLayer.RenameCustomDayType(id, name);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Gets a list of custom day types.
        /// There is a system entry that contains an ID of 0. This is a system entry, and the ID must not be used for deletion of custom day type entries.
        /// </summary>
        /// <param name="showAll">bool.  When true, returns ALL custom day types.  When false, returns only those associated with existing custom day entries.</param>
        /// <returns>An ICustomDayTypes instance, or null</returns>
        public ICustomDayTypes ViewCustomDayTypes(bool showAll = false)
        {
            CustomDayTypes list = null;

            try
            {
                // showAll false returns only the types used by existing custom days. The ID 0
                // entry is a system entry and must not be passed to RemoveCustomDayType.
                var data = _remotingLayer.ViewCustomDayTypes(showAll);
                if (data.Length > 0)
                    list = (CustomDayTypes)DeriveSimpleList(data, "CustomDayTypes", typeof(CustomDayTypesSet), typeof(CustomDayTypes));
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return list;
        }

        #endregion

        #region Custom Day

        /// <summary>
        /// Adds a new custom day to a single date
        /// </summary>
        /// <param name="dte">The date to assign this custom day to</param>
        /// <param name="name">The name of the custom day</param>
        /// <param name="customDayType">The Custom day type ID</param>
        /// <param name="repeating">True if this custom day should repeat on the same day every year, else false</param>
        /// <returns>true if the custom day was successfully created, else false</returns>
        public bool AddCustomDay(DateTime dte, string name, int customDayType, bool repeating)
        {
            bool success = false;

            try
            {
                success = _remotingLayer.AddCustomDay(dte, name, customDayType, repeating);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Adds a new custom day to a date range
        /// </summary>
        /// <param name="dteStart">The start date</param>
        /// <param name="dteEnd">The end date</param>
        /// <param name="name">The name of the custom day</param>
        /// <param name="customDayType">The Custom day type ID</param>
        /// <param name="repeating">True if this custom day should repeat on the same day every year, else false</param>
        /// <returns>true if the custom day was successfully created, else false</returns>
        public bool AddCustomDay(DateTime dteStart, DateTime dteEnd, string name, int customDayType, bool repeating)
        {
            bool success = false;

            try
            {
                // The start and end dates are passed on unchecked, so an end before the start is
                // left to the server.
                success = _remotingLayer.AddCustomDay(dteStart, dteEnd, name, customDayType, repeating);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Removes a custom day
        /// </summary>
        /// <param name="id">The ID custom day to remove</param>
        /// <returns>true if the custom day was successfully removed, else false</returns>
        public bool RemoveCustomDay(int id)
        {
            // The id is an int, so the filter text holds only digits and an optional minus sign;
            // for example id 7 gives "ID = 7".
            var whereClause = $"ID = {id}";
            return RemoveCustomDayByWhereClause(whereClause);
        }

        /// <summary>
        /// Removes a custom day
        /// </summary>
        /// <param name="name">The name of the custom day to remove</param>
        /// <returns>true if the custom day was successfully removed, else false</returns>
        [Obsolete]
        public bool RemoveCustomDay(string name)
        {
            // Single quotes are doubled so a name such as O'Brien stays inside the quoted literal
            // of the filter expression; a null name gives Name = ''.
            var whereClause = $"Name = '{name?.Replace("'", "''")}'";
            return RemoveCustomDayByWhereClause(whereClause);
        }

        /// <summary>
        /// Removes a custom day
        /// </summary>
        /// <param name="dte">The date of the custom day to remove</param>
        /// <returns>true if the custom day was successfully removed, else false</returns>
        public bool RemoveCustomDay(DateTime dte)
        {
            // The date is formatted with the current culture, so the server has to read the same
            // format; for example 01/02/2024 means different days in en-US and en-GB.
            var whereClause = $"StartDate = '{dte}'";
            return RemoveCustomDayByWhereClause(whereClause);
        }

        /// <summary>
        /// Removes a custom day
        /// </summary>
        /// <param name="dteStart">The start date of the custom day to remove</param>
        /// <param name="dteEnd">The end date of the custom day to remove</param>
        /// <returns>true if the custom day was successfully removed, else false</returns>
        public bool RemoveCustomDay(DateTime dteStart, DateTime dteEnd)
        {
            // Both dates must match exactly, including the time part, because the filter uses
            // equality; a start of 01/02 00:00 does not match 01/02 09:00.
            var whereClause = $"StartDate = '{dteStart}' AND EndDate = '{dteEnd}'";
            return RemoveCustomDayByWhereClause(whereClause);
        }

        public bool RemoveCustomDayByType(int customDayType)
        {
            var whereClause = $"CustomDayTypeID = {customDayType}";
            return RemoveCustomDayByWhereClause(whereClause);
        }

        /// <summary>
        /// Every RemoveCustomDay overload builds a filter string and passes it here. False comes
        /// back both when the server refuses and when the call throws; LastErrorMessage tells the
        /// two apart.
        /// </summary>
        private bool RemoveCustomDayByWhereClause(string whereClause)
        {
            var success = false;

            try
            {
                success = _remotingLayer.RemoveCustomDay(whereClause);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Renames a custom day
        /// </summary>
        /// <param name="id">custom day ID</param>
        /// <param name="name">The new name</param>
        /// <returns>true if the custom day was successfully renamed, else false</returns>
        public bool RenameCustomDay(int id, string name)
        {
            bool success = false;

            try
            {
                success = _remotingLayer.RenameCustomDay(id, name);
                if (!success)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }

            return success;
        }

        /// <summary>
        /// Gets a list of custom days
        /// </summary>
        /// <returns>An ICustomDays instance, or null</returns>
        public ICustomDays ViewCustomDays()
        {
            CustomDaysSet dataset;
            ICustomDays list = null;

            try
            {
                // An empty string leaves the result as null, and a parse failure is logged and
                // also gives null.
                var data = _remotingLayer.ViewCustomDays();
                if (data.Length > 0)
                {
                    dataset = new CustomDaysSet();
                    // The XML is read into the typed set under the name CustomDaysSet, which must
                    // match what the server sends.
                    PopulateTypedDataSet(dataset, data, "CustomDaysSet");

                    list = new CustomDays(dataset);
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e);
                LastErrorMessage = e.Message;
            }

            return list;
        }
        #endregion

        /// <summary>
        /// Gets a dictionary of access level custom field IDs and field names.
        /// </summary>
        public Dictionary<int, string> ViewFieldNames()
        {
            try
            {
                // On an exception this returns null, not an empty dictionary, and stores the
                // remoting layer's message.
                return _remotingLayer.ViewFieldNames();
            }
            catch (Exception)
            {
                LastErrorMessage = _remotingLayer.LastErrorMessage;
                return null;
            }
        }

        #region Reader Area Permissions

        /// <summary>
        /// Gets a list of access levels assigned to a user with there advanced permissions
        /// </summary>
        /// <param name="userId">The ID of the user to view the access levels for</param>
        /// <returns>A list of access levels with their advanced permissions</returns>
        public IAccessLevels ViewUserAccessLevelsAdvancedPermissions(int userId)
        {
            AccessLevels list = null;
            try
            {
                // A negative userId wraps around on the uint cast; for example -1 becomes
                // 4294967295.
                var data = _remotingLayer.ViewUserAccessLevelsAdvancedPermissions((uint)userId);
                // There is no empty-response check here, unlike the other view methods, so an
                // empty string goes straight into DeriveSimpleList; any exception ends up in
                // LastErrorMessage and null is returned.
                list = (AccessLevels)DeriveSimpleList(data, OemXmlConstants.ACCESS_LEVELS_TABLE, typeof(AccessLevelsSet), typeof(AccessLevels));
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return list;
        }

        /// <summary>
        /// Gets a list of individual reader areas and timezones assigned to a user
        /// </summary>
        /// <param name="userId">The ID of the user to view the individual reader areas and timezones for</param>
        /// <returns>A list of individual reader areas and timezones assigned to the user</returns>
        public IIndividualReaderAreas ViewUserIndividualAccessAdvancedPermissions(int userId)
        {
            IndividualReaderAreas list = null;
            try
            {
                var xml = _remotingLayer.ViewUserIndividualAccessAdvancedPermissions((uint)userId);

                // Sometimes all tables are returned, othertimes they are returned portioned into different
                // sections, causing event handler to crash due to DB exception not being thrown previously
                // Load them into a memory dataset and inspect the tables directly to fix.
                var swStringReader = new StringReader(xml);
                var memTestDataset = new DataSet();
                // Invariant culture makes dates and numbers in the XML parse the same way whatever
                // the client's regional settings are.
                memTestDataset.Locale = System.Globalization.CultureInfo.InvariantCulture;
                memTestDataset.ReadXml(swStringReader);
                swStringReader.Dispose();

                var individualReaderAreasSet = new IndividualReaderAreasSet();

                var tblIndex = 0;
                // The XML may hold one or two tables named TIME_ZONES; when the first one is
                // present it fills IndividualReaderAreas and the index moves on so a second one
                // fills Timezones. If the first table has any other name, index 0 is checked again
                // for the Timezones load, and IndividualReaderAreas stays empty.
                if (memTestDataset.Tables[tblIndex].TableName.Equals("TIME_ZONES"))
                {
                    var tableReader = new DataTableReader(memTestDataset.Tables[tblIndex]);
                    // Upsert merges incoming rows into the typed table by primary key instead of
                    // marking them as original values, so the rows keep the schema of the typed
                    // set.
                    individualReaderAreasSet.Load(tableReader, LoadOption.Upsert, individualReaderAreasSet.IndividualReaderAreas);
                    tableReader.Dispose();

                    ++tblIndex;
                }

                // With only one TIME_ZONES table and tblIndex already at 1, Tables[1] does not
                // exist, so the Timezones load is skipped and the areas already loaded are kept.
                if (tblIndex < memTestDataset.Tables.Count && memTestDataset.Tables[tblIndex].TableName.Equals("TIME_ZONES"))
                {
                    var tableReader = new DataTableReader(memTestDataset.Tables[tblIndex]);
                    individualReaderAreasSet.Load(tableReader, LoadOption.Upsert, individualReaderAreasSet.Timezones);
                    tableReader.Dispose();
                }
                memTestDataset.Dispose();

                list = new IndividualReaderAreas(individualReaderAreasSet);
            }
            catch (System.Exception e)
            {
                LastErrorMessage = e.Message;
            }

            return list;
        }

        #endregion

        /// <summary>
        /// Validate access levels by checking for conflicts when combined.
        /// </summary>
        /// <param name="accessLevels">The access levels to validate.</param>
        /// <returns>List of conflicts</returns>
        public IAccessLevelConflicts ValidateAccessLevels(AccessLevelsSet.AccessLevelDataTable accessLevels)
        {
            AccessLevelsSet set = new AccessLevelsSet();
            AccessLevelConflictsSet resultsSet = null;
            IAccessLevelConflicts conflicts = null;

            // The rows are copied into a new set so the caller's table is read but not changed.
            // The copy runs outside the try, so a failure here reaches the caller as an exception.
            var reader = set.CreateDataReader(accessLevels);
            set.Load(reader, LoadOption.OverwriteChanges, AccessLevelsSet.AccessLevelDataTable.TableName);

            var levels = new AccessLevels(set);

            try
            {
                var levelsDictionary = levels.AccessLevelsDictionary();
                // Access level 0 is only accepted on its own, so {0} passes but {0, 3} throws here
                // before any server call. The catch below then returns null with this message in
                // LastErrorMessage.
                if (levelsDictionary.ContainsKey(0) && levelsDictionary.Count > 1)
                    throw new Exception("Access level 0 cannot be combined with other access levels.");

                // The keys are joined with no spaces, so levels 3, 5 and 9 are sent as "3,5,9".
                var idString = string.Join(",", levelsDictionary.Keys);
                var response = _remotingLayer.ValidateAccessLevels(idString);
                if (response.Length > 0)
                {
                    resultsSet = new AccessLevelConflictsSet();
                    PopulateTypedDataSet(resultsSet, response, "AccessLevelConflicts");
                }
                // When the response is empty, resultsSet stays null and the conflicts object is
                // built from null instead of the method returning null.
                conflicts = new AccessLevelConflicts(resultsSet);
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
            }
            return conflicts;
        }

        /// <summary>
        /// The finalizer passes false so that only unmanaged cleanup runs; managed objects may
        /// already have been finalized.
        /// </summary>
        ~OemClient()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // Dispose(true) releases managed resources as well. GC.SuppressFinalize is not called
            // here, so the finalizer still runs later.
            Dispose(true);
        }
    }
}
