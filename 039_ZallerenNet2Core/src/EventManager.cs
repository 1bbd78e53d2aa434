using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Zalleren.Net2.Interfaces;
using Zalleren.Net2.OemClientLibrary;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core
{
    #region Event functions

    public static class EventManager
    {
        /// <summary>
        /// Returns a Listing of the top {maxEventCount} events in the zalleren system in the form of a dataSet.
        /// Events are ordered by date and sorted according to the sortDirection string.
        /// Note that for performance reasons, age is not calculated for some events.  
        /// ViewEvents() (with extra parametrers) should therefore be used when the age
        /// is particularly relevant.
        /// </summary>
        /// <param name="maxEventCount">The number of events to retrieve</param>
        /// <param name="sortDirection">Sort direction. Valid options are "ASC" (oldest first), or "DESC" (newest first)</param>
        /// <returns>A string of events</returns>
        public static string ViewEvents(UInt64 maxEventCount, string sortDirection, bool showPinsAndCodes = true)
        {
            // Only assemblies signed with the expected public key token may call this. The token
            // is taken as the text after the last comma of the full name, for example
            // "PublicKeyToken=…".
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            // CompareTo is culture-sensitive; the result must be exactly 0 for the call to
            // proceed, and any other caller is logged and rejected.
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }
            // Any value other than the descending constant, case-insensitively, sorts ascending; a
            // null sortDirection throws here.
            bool sortDesc = sortDirection.Equals(ClientConstants.SortDesc, StringComparison.InvariantCultureIgnoreCase);

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@maxEventCount",SqlDbType.Int) {Value = maxEventCount},
                new SqlParameter("@sortDescending",SqlDbType.Bit) {Value = sortDesc},
                new SqlParameter("@showPinsAndCodes",SqlDbType.Bit) {Value = showPinsAndCodes},
            };

            return DataProvider.ObtainXmlFromDatabase("dbo.net2GetMostRecEvents", cmdParams);
        }

        /// <summary>
        /// Returns a Listing of the top {maxEventCount} events in the zalleren system in the form of a dataSet.
        /// Events are ordered by date and sorted according to the sortDirection string.
        /// Note that for performance reasons, age is not calculated for some events.  
        /// ViewEvents() (with extra parametrers) should therefore be used when the age
        /// is particularly relevant.
        /// </summary>
        /// <param name="maxEventCount">The number of events</param>
        /// <param name="whereClause">The where clause</param>
        /// <param name="orderBy">The order in which the events should be returned</param>
        /// <returns>A string of events</returns>
        public static string ViewEvents(UInt64 maxEventCount, string whereClause, string orderBy, bool showPinsAndCodes = true)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@maxEventCount",SqlDbType.Int) {Value = maxEventCount},
                new SqlParameter("@whereClause",SqlDbType.NVarChar,1000) {Value = whereClause},
                new SqlParameter("@orderBy",SqlDbType.NVarChar,30) {Value = orderBy},
                new SqlParameter("@showPinsAndCodes",SqlDbType.Bit) {Value = showPinsAndCodes},
            };

            return DataProvider.ObtainXmlFromDatabase("dbo.net2GetEventsWhere", cmdParams);
        }

        /// <summary>
        /// Obtains (and returns) a dataset containing events matching the parameters given.
        /// All strings are matched with a prefix. i.e. if a lastname of "b" is given then people with lastnames of "Baggins", "Banana" and "Brown" will be matched but not "Adebayo".
        /// </summary>
        /// <param name="maxEventCount">The max number of events to be returned by this call</param>
        /// <param name="startDate">The date (and </param>
        /// <param name="endDate">The date (and time?) of the final event that can be returned</param>
        /// <param name="startTime">The start time, from which events will be extracted</param>
        /// <param name="endTime">The end time, after which events will not be extracted</param>
        /// <param name="accessEvents">Whether access events should be included or not (true means accessEvents will be included)</param>
        /// <param name="infoEvents">Whether information events should be included or not</param>
        /// <param name="alarmEvents">Whether alarm events should be included or not</param>
        /// <param name="systemEvents">Whether system events should be included or not</param>
        /// <param name="warningEvents">Whether warning events should be included or not</param>
        /// <param name="firstName">The first name of any personal events that should be returned</param>
        /// <param name="surname">The surname of any personal events that should be returned</param>
        /// <param name="evnt">The event that matching entries should be returned for</param>
        /// <param name="evntDetail">The details of the event that the matching events should be returned for</param>
        /// <param name="deviceName">The name of the reader (or door) that the event occured at or one of its subdevices</param>
        /// <param name="minEventID">The lowest event ID that can be returned</param>
        /// <returns></returns>
        public static string ViewEvents(UInt64 maxEventCount, DateTime startDate, DateTime endDate, string startTime, string endTime, bool accessEvents, bool infoEvents, bool alarmEvents, bool systemEvents, bool warningEvents, string firstName, string surname, string evnt, string evntDetail, string deviceName, int minEventID, bool showPinsAndCodes = true)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@maxEventCount",SqlDbType.Int) {Value = maxEventCount},
                new SqlParameter("@startDate",SqlDbType.DateTime) {Value = startDate},
                new SqlParameter("@endDate",SqlDbType.DateTime) {Value = endDate},
                new SqlParameter("@startTime",SqlDbType.VarChar,8) {Value=string.IsNullOrEmpty(startTime)?(object)DBNull.Value:startTime},
                new SqlParameter("@endTime",SqlDbType.VarChar,8) {Value=string.IsNullOrEmpty(endTime)?(object)DBNull.Value:endTime},
                new SqlParameter("@accessEvents",SqlDbType.Bit) {Value = accessEvents},
                new SqlParameter("@infoEvents",SqlDbType.Bit) {Value = infoEvents},
                new SqlParameter("@alarmEvents",SqlDbType.Bit) {Value = alarmEvents},
                new SqlParameter("@systemEvents",SqlDbType.Bit) {Value = systemEvents},
                new SqlParameter("@warningEvents",SqlDbType.Bit) {Value = warningEvents},
                new SqlParameter("@firstName",SqlDbType.NVarChar,50) {Value = (firstName==string.Empty)?(object)DBNull.Value:firstName},
                new SqlParameter("@surName",SqlDbType.NVarChar,50) {Value = (surname==string.Empty)?(object)DBNull.Value:surname},
                new SqlParameter("@evnt",SqlDbType.NVarChar,50) {Value = (evnt==string.Empty)?(object)DBNull.Value:evnt},
                new SqlParameter("@evntDetail",SqlDbType.NVarChar,50) {Value = (evntDetail==string.Empty)?(object)DBNull.Value:evntDetail},
                new SqlParameter("@deviceName",SqlDbType.NVarChar,50) {Value = (deviceName==string.Empty)?(object)DBNull.Value:deviceName},
                new SqlParameter("@cardNumber",SqlDbType.Int) {Value = DBNull.Value},
                new SqlParameter("@jobTitle",SqlDbType.Int) {Value = DBNull.Value},
                new SqlParameter("@showPinsAndCodes",SqlDbType.Bit) {Value = showPinsAndCodes},
                new SqlParameter("@minEventID", SqlDbType.Int) {Value = minEventID},
            };

            return DataProvider.ObtainXmlFromDatabase("dbo.net2GetEventsFrom", cmdParams);
        }

        /// <summary>
        /// Return a single newly written Event
        /// </summary>
        /// <param name="EventID"></param>
        /// <returns></returns>
        public static string GetWrittenEvent(int EventID)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            // EventID is an int, so interpolating it into the SQL text cannot inject anything
            // beyond a number.
            return DataProvider.ObtainXmlFromDatabase($"select EventDateTime, EventType, SubType, TypeName, SubtypeName, Colour, UserID, TextDetail, CardID, CardNo, UserName, Role, Department, Company, ReaderID, ReaderName, DoorID, DoorName, APBID, OperatorID from Events where EventID = {EventID}");
        }

        /// <summary>
        /// Adds a new event to the events log (Events table)
        /// </summary>
        /// <param name="eventClassXml">The details of the event</param>
        /// <returns>The n=new EventID</returns>
        public static string AddNewEvent(string eventClassXml)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            string[] xmlEntries =
            {
                "EventDateTime",
                "EventType",
                "SubType",
                "UserID",
                "TextDetail",
                "CardID",
                "CardNo",
                "UserName",
                "Role",
                "Department",
                "Company",
                "ReaderID",
                "ReaderName",
                "DoorID",
                "DoorName",
                "APBID",
                "OperatorID"
            };

            // Create an event DataSet
            RawEvent doc = new RawEvent();
            // Populate all the SQL parameters from the XML that was passed in
            SqlParameter[] cmdParams = DataProvider.ObtainSqlFromXmlParameters(xmlEntries, eventClassXml, doc);

            // The new EventID returned by net2AddEvent is read straight back from the Events
            // table, so the caller receives the stored row, including columns the database fills
            // in such as TypeName and Colour.
            return GetWrittenEvent(DataProvider.ExecuteScalar("dbo.net2AddEvent", cmdParams));
        }

        /// <summary>
        /// Adds an entry to the Events log when a user logs into (or out of) IP
        /// </summary>
        public static void WriteConnectionEvent(int userId, bool login)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@Type",SqlDbType.Int) {Value = (login)? (int)Net2EventTypes.ConnectToServer : (int)Net2EventTypes.DisconnectFromServer},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = 0},
                new SqlParameter("@UserId",SqlDbType.Int) {Value = userId}
            };
            DataProvider.ExecuteNonQuery("dbo.net2WriteClientConnectEvent", cmdParams);
        }

        /// <summary>
        /// Writes an entry to the event log denoting that the Net 2 Server has been started
        /// </summary>
        public static void WriteServerStartedEvent()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@Type",SqlDbType.Int) {Value = (int)Net2EventTypes.SystemStatus},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = (int)SystemStatusEventSubTypes.ServerStart} 
            };

            DataProvider.ExecuteNonQuery("dbo.net2LogServerStartedStopped", cmdParams);
        }

        /// <summary>
        /// Writes an entry to the event log denoting that the Net 2 Server has been shutdown
        /// </summary>
        public static void WriteServerStoppedEvent()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@Type",SqlDbType.Int) {Value = (int)Net2EventTypes.SystemStatus},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = (int)SystemStatusEventSubTypes.ServerStop} 
            };

            DataProvider.ExecuteNonQuery("dbo.net2LogServerStartedStopped", cmdParams);
        }

        /// <summary>
        ///     Adds an event record to the event history
        /// </summary>
        /// <param name="eventClassXml">The event to be added</param>
        /// <returns>A bool indicating success or otherwise</returns>
        public static bool AddEventRecord(string eventClassXml)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }
            string[] xmlEntries =
            {
                "EventDateTime",
                "EventType",
                "SubType",
                "UserID",
                "TextDetail",
                "CardID",
                "CardNo",
                "UserName",
                "Role",
                "Department",
                "Company",
                "ReaderID",
                "ReaderName",
                "DoorID",
                "DoorName",
                "APBID",
                "OperatorID"
            };

            // Create an event DataSet
            EventsSet doc = new EventsSet();
            // Populate all the SQL parameters from the XML that was passed in
            SqlParameter[] cmdParams = DataProvider.ObtainSqlFromXmlParameters(xmlEntries, eventClassXml, doc);

            // Tell the database to insert the new event
            DataProvider.ExecuteNonQuery("dbo.net2AddEventRecord", cmdParams);

            // Always returns true; failure surfaces only as an exception.
            return true;
        }

        /// <summary>
        ///     Adds an event record to the event history
        /// </summary>
        /// <param name="eventType">The event to be added</param>
        /// <param name="eventSubType">The event subType</param>
        /// <param name="UserId">The user assoiated with the event or zero</param>
        /// <param name="eventDateTime">The date/time of the event</param>
        /// <param name="eventDetail">The details of the event</param>
        /// <returns>A bool indicating success or otherwise</returns>
        public static bool AddEventRecord(int eventType, int eventSubType, int UserId, DateTime eventDateTime, string eventDetail)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@EventDateTime",SqlDbType.DateTime) {Value = eventDateTime},
                new SqlParameter("@EventType",SqlDbType.Int) {Value = eventType},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = eventSubType},
                new SqlParameter("@UserId",SqlDbType.Int) {Value = UserId},
                new SqlParameter("@TextDetail",SqlDbType.NVarChar,100) {Value = eventDetail}
            };
            // Tell the database to insert the new event
            DataProvider.ExecuteNonQuery("[dbo].[net2AddEvent]", cmdParams);
            return true;
        }

        /// <summary>
        /// Initiates a Net2 Lockdown Event
        /// </summary>
        public static bool InitiateLockdown()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@Type",SqlDbType.Int) {Value = (int)Net2EventTypes.Lockdown},
                new SqlParameter("@tickIt",SqlDbType.Bit) {Value = false},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = (int)LockdownEventSubTypes.SystemLockdown}
            };

            DataProvider.ExecuteNonQuery("[dbo].net2LogLockdown", cmdParams);
            return true;
        }

        /// <summary>
        /// Ends a Net2 Lockdown Event
        /// </summary>
        public static bool EndLockdown()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            SqlParameter[] cmdParams =
            {
                new SqlParameter("@Type",SqlDbType.Int) {Value = (int)Net2EventTypes.LockdownEnded},
                new SqlParameter("@tickIt",SqlDbType.Bit) {Value = false},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = (int)LockdownEventSubTypes.SystemLockdown}
            };

            DataProvider.ExecuteNonQuery("[dbo].net2LogLockdown", cmdParams);
            return true;
        }

        /// <summary>
        /// Attempts to write an event to the event history
        /// </summary>
        /// <param name="OperatorID">ID of the authenticated operator, 0=System</param>
        /// <param name="eventType">Event type</param>
        /// <param name="eventSubType">Event subtype</param>
        /// <param name="Address">Controller address</param>
        /// <param name="SubAddr">Subdevice address</param>
        /// <param name="UserID">User ID</param>
        /// <param name="CardNo">Formated (site code, card no.) card number</param>
        /// <param name="Details">Details of the event</param>
        /// <param name="LinkedEvent">ID of outstanding alarm event to acknowledge</param>
        /// <returns>The Event ID from the database</returns>
        public static int WriteEvent(int OperatorID, Net2EventTypes eventType, Net2EventSubTypes eventSubType = 0, int Address = -1, int SubAddr = -1, int UserID = -1, int CardNo = -1, string Details = "", int LinkedEvent = -1)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            // new connection for manipulating our data
            SqlParameter[] cmdParams =
            {
                new SqlParameter("@EventDateTime",SqlDbType.DateTime) {Value = DateTime.Now},
                new SqlParameter("@EventType",SqlDbType.Int) {Value = (int)eventType},
                new SqlParameter("@SubType",SqlDbType.Int) {Value = (int)eventSubType},
                new SqlParameter("@ControllerID",SqlDbType.Int) {Value = Address},
                new SqlParameter("@SubdeviceID",SqlDbType.Int) {Value = SubAddr},
                new SqlParameter("@CardNumber",SqlDbType.Int) {Value = CardNo},
                new SqlParameter("@UserID",SqlDbType.Int) {Value = UserID},
                new SqlParameter("@EventDetail",SqlDbType.VarChar) {Value = Details},
                new SqlParameter("@LinkedEvent",SqlDbType.Int) {Value = LinkedEvent},
                new SqlParameter("@EventID",SqlDbType.Int) { Direction = ParameterDirection.ReturnValue }
            };

            int EventID;

            // This method opens its own connection, unlike the others that go through
            // DataProvider, because it must read a return-value parameter back after the call.
            using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("dbo.net2WriteEvent", connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(cmdParams);
                    command.ExecuteNonQuery();
                    // With Direction = ReturnValue, @EventID holds the stored procedure's RETURN
                    // value, which is read only after ExecuteNonQuery has run.
                    EventID = Convert.ToInt32(command.Parameters["@EventID"].Value);
                }
            }

            return EventID;
        }

        /// <summary>
        /// Returns a dataset of alarm events that do not have a linked event, either for all events or just one controller.
        /// </summary>
        /// <param name="Address">Controller address to get unacknowledged alarms for</param>
        /// <returns>A list of event IDs and device addresses</returns>
        public static List<KeyValuePair<int, int>> GetUnacknowledgedAlarmEvents(int Address)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            var alarmEvents = new List<KeyValuePair<int, int>>();

            // Only alarms for this controller that have not been acknowledged are returned;
            // like the parameterless overload, this filters on LinkedID = 0. EventType
            // 3 and a null SubdeviceID keep controller-level alarm rows only.
            using (DataSet alarms = DataProvider.GetDataSet($"select EventID, ControllerID from Event_NA where EventType = 3 and SubdeviceID IS NULL and LinkedID = 0 and ControllerID = {Address}"))
                alarmEvents.AddRange(alarms.Tables[0].Rows.Cast<DataRow>().Select(dr => new KeyValuePair<int, int>((int)dr["EventID"], Convert.ToInt32(dr["ControllerID"]))));

            return alarmEvents;
        }

        /// <summary>
        /// Returns a dataset of alarm events that do not have a linked event
        /// </summary>
        /// <returns>A list of event IDs and device addresses</returns>
        public static List<KeyValuePair<int, int>> GetUnacknowledgedAlarmEvents()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            List<KeyValuePair<int, int>> alarmEvents = new List<KeyValuePair<int, int>>();

            // Unacknowledged means LinkedID = 0, which is the value UpdateLinkedEvent overwrites,
            // so a row drops out of this list once it has been linked. EventType 3 and a null
            // SubdeviceID keep controller-level alarm rows only.
            using (DataSet alarms = DataProvider.GetDataSet("select EventID, ControllerID from Event_NA where EventType = 3 and SubdeviceID IS NULL and LinkedID = 0"))
                alarmEvents.AddRange(alarms.Tables[0].Rows.Cast<DataRow>().Select(dr => new KeyValuePair<int, int>((int)dr["EventID"], Convert.ToInt32(dr["ControllerID"]))));

            return alarmEvents;
        }

        /// <summary>
        /// Returns a dataset of alarm events together with the serial numbers of their associated controllers
        /// </summary>
        /// <returns>A list of event IDs and device addresses</returns>
        public static DataSet GetUnacknowledgeAlarmEventsWithSerialNo()
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            // The inner join drops any alarm whose ControllerID has no matching
            // c_Controller.DeviceID, so this set can hold fewer rows than
            // GetUnacknowledgedAlarmEvents(). The caller owns the returned DataSet and should
            // dispose it.
            return DataProvider.GetDataSet("select EventID, ControllerID, SerialNumber, EventSubType from Event_NA join c_Controller on ControllerID = c_Controller.DeviceID where eventType = 3 and SubdeviceID IS NULL and LinkedID = 0");
        }

        /// <summary>
        /// Updates an Event record, setting the LinkedId 
        /// </summary>
        /// <param name="opName">Operator name</param>
        /// <param name="linkedEventID">Linked event ID</param>
        /// <param name="Events">List of event IDs to update</param>
        /// <returns>Whether the events were updated successfully or not</returns>
        public static bool UpdateLinkedEvent(string opName, int linkedEventID, List<int> Events)
        {
            string callingAssemblyFullName = System.Reflection.Assembly.GetCallingAssembly().FullName;
            int lastIndexOfComma = callingAssemblyFullName.LastIndexOf(",", StringComparison.Ordinal);
            if (0 != ApplicationInitialisationParent.ZallerenPublicKeyToken.CompareTo(callingAssemblyFullName.Substring(lastIndexOfComma + ",".Length)))
            {
                _logger.Error("Static method was called from an unauthorised assembly");
                throw new System.Security.Authentication.AuthenticationException();
            }

            // Acknowledging does three things in one statement: it links each alarm to the
            // acknowledging event, changes its type to AlarmAcknowledged so the EventType = 3
            // queries no longer match it, and stores the operator name as the detail.
            string strCmd = "UPDATE Events_NA SET LinkedID = {0}, EventType = {1}, TextDetail = '{2}' WHERE EventID IN ({3})";
            // Single quotes in opName are doubled so the name stays inside its SQL string literal;
            // a null opName formats as an empty string. Events is joined as "12,15,20", so an
            // empty list yields "IN ()", which SQL Server rejects.
            DataProvider.ExecuteNonQuery(String.Format(strCmd, linkedEventID, (int)Net2EventTypes.AlarmAcknowledged, opName?.Replace("'", "''"), String.Join(",", Events)));
            // The result is always true; a failed update only shows as an exception from
            // ExecuteNonQuery.
            return true;
        }

        /// <summary>
        /// The logger is named after EventManager, so log4net configuration for that type controls
        /// these error entries.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
    #endregion
}
