/*
 * Records access-control events in the database. It first calls the nsp_WriteEvent stored
 * procedure directly, and when that does not report success it queues the same call as SQL text on
 * a persistent queue. The one-argument WriteEventToDB works out a user ID and sometimes details
 * from the event type, may rewrite the event's type or subtype, and then hands off to the
 * three-argument overload, which does the writing. The event object passed in can stay mutated
 * after the call. A false result covers both events that were skipped and events that were only
 * queued.
 */
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Language;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;

namespace Zalleren.Net2.CommsServer.DataAccess
{
    public static class Net2EventDAO
    {
        /// <summary>
        /// The standard "s" pattern gives an ISO 8601 sortable timestamp with a T separator,
        /// formatted with the invariant culture. SQL Server reads this form the same way under any
        /// language or date-format setting.
        /// </summary>
        private const string SAFE_EVENT_DATETIME_FORMAT            = "s";

        private const string _NSP_WRITE_EVENT_TEMPLATE = "exec nsp_WriteEvent @EventTime = '{0}', @EventType = {1}, @EventSubType = {2}, @Address = {3}, " +
                                                         "@SubAddr = {4}, @CardNo = {5}, @UserID = {6}, @Details = {7}";

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns true only when the direct stored-procedure call returns a value that converts to
        /// true. In every other case the call is queued and false is returned, so false does not
        /// mean the event was lost.
        /// </summary>
        public static bool WriteEventToDB(Net2Event net2Event, int userID, string details)
        {
            bool success = false;

            // Resent events skip the direct call, so success stays false and they always go to the
            // queue.
            if (net2Event.ResentEvent == false)
            {
                try
                {
                    using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
                    {
                        sqlConnection.Open();

                        using (SqlCommand command = new SqlCommand("nsp_WriteEvent", sqlConnection))
                        {
                            command.CommandType = CommandType.StoredProcedure;
                            // The time is sent as "s"-formatted text, matching what the queued SQL
                            // text embeds.
                            command.Parameters.AddWithValue("@EventTime", net2Event.EventDateTime.ToString(SAFE_EVENT_DATETIME_FORMAT, CultureInfo.InvariantCulture));
                            command.Parameters.AddWithValue("@EventType", (int)net2Event.EventType);
                            command.Parameters.AddWithValue("@EventSubType", (int)net2Event.EventSubType);
                            command.Parameters.AddWithValue("@Address", (int)net2Event.Addrs);
                            command.Parameters.AddWithValue("@SubAddr", (int)net2Event.SubAddrs);
                            command.Parameters.AddWithValue("@CardNo", (int)net2Event.CardNumber);
                            command.Parameters.AddWithValue("@UserID", userID);
                            // Null and empty details both become SQL NULL, the same as the "NULL"
                            // literal in the queued form.
                            command.Parameters.AddWithValue("@Details", string.IsNullOrEmpty(details) ? (object)DBNull.Value : details);

                            object result = command.ExecuteScalar();
                            // A null, DBNull, zero or false scalar all count as failure and cause
                            // the event to be queued.
                            success = result != null && result != DBNull.Value && Convert.ToBoolean(result, CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here, from opening the connection to executing the procedure, is
                    // logged and falls through to the queue.
                    _logger.Error("SQLError in Net2EventDAO.WriteEventToDB: ", ex);
                    success = false;
                }
            }

            // This fallback also catches resent events and procedure calls that returned a
            // non-true value.
            if (success == false)
            {
                // Single quotes are doubled because details are embedded in the SQL text as a
                // literal; e.g. O'Neil becomes N'O''Neil'.
                string detailstring = string.IsNullOrEmpty(details) ? "NULL" : "N'" + details.Replace("'", "''") + "'";

                // All values are inlined as literals, with numbers formatted using the invariant
                // culture. The queued text is therefore self-contained and does not depend on
                // parameter objects.
                string sql = string.Format(CultureInfo.InvariantCulture, "EXEC nsp_WriteEvent @EventTime = '{0}', @EventType = {1}, @EventSubType = {2}, @Address = {3}, " +
                                                                         "@SubAddr = {4}, @CardNo = {5}, @UserID = {6}, @Details = {7}",
                                                                        net2Event.EventDateTime.ToString(SAFE_EVENT_DATETIME_FORMAT, CultureInfo.InvariantCulture), 
                                                                        (int)net2Event.EventType, 
                                                                        (int)net2Event.EventSubType, 
                                                                        net2Event.Addrs, 
                                                                        net2Event.SubAddrs, 
                                                                        net2Event.CardNumber, 
                                                                        userID, 
                                                                        detailstring);

                // The event is only enqueued here; it is not executed now, and the method still
                // returns false.
                PersistentSQLQueue.Instance.EnqueueExecuteNonQuery(sql);
            }
            else
            {
                // This line is reached only when the direct call reported success.
                _logger.InfoFormat("SQL Event for ACU {0} time {1} already present will not be added again", net2Event.Addrs.ToString(), net2Event.EventDateTime.ToString(SAFE_EVENT_DATETIME_FORMAT, CultureInfo.InvariantCulture));
            }

            return (success == true? true : false);
        }

        /// <summary>
        /// Resolves the user for the event from its type, then writes it with the three-argument
        /// overload. The boolean result is passed through from that overload, except for IO board
        /// port events, which return false without any write.
        /// </summary>
        public static bool WriteEventToDB(Net2Event net2Event)
        {
            string details = null;
            DataSet _dataSet = null;
            Net2EventTypes eventType;
            
            // IO board port events are never recorded.
            if (net2Event.EventType == Net2EventTypes.EventTypeIOBPort)
            {
                return false;
            }

            int userID = 0;

            // IO board events are written with user -1 and null details, without any user lookup.
            if (net2Event.EventType == Net2EventTypes.EventTypeIOBoard)     // no user will have been detected
            {
                userID = -1;

                return WriteEventToDB(net2Event, userID, details);
            }

            // Login and logout system events look up the user from the address, card number and
            // timestamp. The timestamp is passed as a DateTime rather than formatted text.
            if (net2Event.EventType == Net2EventTypes.EventTypeSystem &&
                (net2Event.EventSubType == Net2EventSubTypes.SysLogin || net2Event.EventSubType == Net2EventSubTypes.SysLogout))
            {
                string sql = "nsp_USR_GetUserID";

                SqlParameter[] sqlParas = new[]
                {
                                          new SqlParameter("@Address", (int)net2Event.Addrs), 
                                          new SqlParameter("@cardnumber", (int)net2Event.CardNumber), 
                                          new SqlParameter("@eventtimestamp", net2Event.EventDateTime)
                                          };

                _dataSet = DataProvider.GetDataSet(sql, sqlParas);

                // If we found a row and there is exactly one row then we have a matched card
                if (_dataSet.Tables[0].Rows.Count == 1)
                {
                    // A single matching row is taken as the user; its ID is read from the column
                    // named by QueryConstants.KEY_PARAM.
                    userID = System.Convert.ToInt32(_dataSet.Tables[0].Rows[0][QueryConstants.KEY_PARAM]);
                }
                else
                {
                    // Zero rows or several rows both mean there is no unique user, so -1 is used.
                    userID = -1;
                }

                _dataSet.Clear();
                _dataSet.Dispose();

                if (Settings.IsMultizoneAlarmsEnabled)  // these are the commands for multizone logins
                {
                    PartitionManagement partMgmt = new PartitionManagement(net2Event);

                    // A verified partition command is rewritten as a user event whose details name
                    // the partition. The change to the event type stays on the caller's object.
                    if (partMgmt.Verification())
                    {
                        net2Event.EventType = Net2EventTypes.EventTypeUser;
                        // If the localized string is missing, the English format is used instead.
                        details = string.Format(Lang.LoadString(1128) ?? "ARM/DISARM PARTITION: {0}", partMgmt.Partition);
                    }
                }

                return WriteEventToDB(net2Event, userID, details);
            }

            // All other event types resolve the user through this procedure, which also takes the
            // subaddress and the event type as an integer.
            string eventSql = "nsp_USR_GetUserIDForEvent";

            SqlParameter[] eventSqlParas = new[]
            {
                                      new SqlParameter("@Address", (int)net2Event.Addrs), 
                                      new SqlParameter("@subaddress", (int)net2Event.SubAddrs), 
                                      new SqlParameter("@cardnumber", (int)net2Event.CardNumber), 
                                      new SqlParameter("@eventtype", net2Event.EventTypeAsInt)
                                      };

            _dataSet = DataProvider.GetDataSet(eventSql, eventSqlParas);

            // Unlike the login path, having no unique match leaves userID at 0, not -1.
            if (_dataSet.Tables[0].Rows.Count == 1)
            {
                userID = System.Convert.ToInt32(_dataSet.Tables[0].Rows[0]["UserID"]);
            }

            if (net2Event.EventType == Net2EventTypes.EventTypeInputPort)
            {
                // Input-port events take their details from the port's Input column. The
                // card-number field is used as the AccessControlUnit key.
                details = (string)DataProvider.ExecuteScalar(string.Format("SELECT [Input] FROM [INPUTPORT] WHERE [AccessControlUnit] = {0}", net2Event.CardNumber), typeof(string));
            }

            // The subtype is saved so it can be restored after a successful write, because the
            // temporary-access check below may overwrite it.
            Net2EventSubTypes originalSubType = net2Event.EventSubType;

            eventType = net2Event.EventType;

            switch (eventType)
            {
                default:
                     break;

                case Net2EventTypes.EventTypeReader:
                case Net2EventTypes.EventTypeDoor:
                case Net2EventTypes.EventTypeKeypad:
                case Net2EventTypes.EventTypeCardReader:
                case Net2EventTypes.EventTypeInputPort:
                case Net2EventTypes.EventTypeProximity:
                     TemporaryAccessProcessor checking = new TemporaryAccessProcessor();
                     // For these reader and door-style events, a user with temporary access at the
                     // event time is recorded with subtype OpenAccessFail.
                     if (checking.UserHasTemporaryAccess(((uint)userID), net2Event.EventDateTime))
                     {
                         net2Event.EventSubType = Net2EventSubTypes.OpenAccessFail;
                     }
                     break;
            }

            // A non-null DetailsEx always takes priority over details worked out above, including
            // the input-port name.
            if (net2Event.DetailsEx != null)
            {
                details = net2Event.DetailsEx;
            }

            _dataSet.Clear();
            _dataSet.Dispose();

            // The original subtype is restored only when the direct write succeeds. After a queued
            // write, the object keeps OpenAccessFail if it was set.
            if (WriteEventToDB(net2Event, userID, details))
            {
                net2Event.EventSubType = originalSubType;

                return true;
            }

            return false;
        }

        private static bool SingleEventForMultipleAcusAlreadyInDb(Net2Event net2Event, string addresses)
        {
            // The addresses are wrapped in commas and single quotes are doubled so the list can be
            // embedded as a literal; for example, "3,7" is sent as N',3,7,'.
            string sql = string.Format(CultureInfo.InvariantCulture, "exec net2_SingleEventForMultipleAcusAlreadyInDb @eventtimestamp=N'{0}', @eventtype={1}, @eventsubtype={2}, @Address=N'{3}'", net2Event.EventDateTime.ToString(SAFE_EVENT_DATETIME_FORMAT, CultureInfo.InvariantCulture), 
                                                                                                                                                                                                  (int)net2Event.EventType, 
                                                                                                                                                                                                  (int)net2Event.EventSubType, 
                                                                                                                                                                                                  ("," + addresses + ",").Replace("'", "''"));
            using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
            {
                sqlConnection.Open();

                using (SqlCommand command = new SqlCommand(sql, sqlConnection))
                {
                    // The scalar must be a boxed bool, because unboxing a null or DBNull result
                    // throws.
                    return (bool)command.ExecuteScalar();
                }
            }
        }
    }
}
