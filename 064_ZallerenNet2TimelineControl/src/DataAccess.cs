/*
 * Runs queries against SQL Server and hands the results back as DataTables, single values or
 * stored setting strings. Initialise must run first: it sets a static connection string and proves
 * it by opening and closing a throwaway instance. Every instance built after that copies the
 * string into its own SqlConnection. Each data method opens that connection, runs one stored
 * procedure or text query, logs any exception through log4net instead of throwing, and closes the
 * connection in finally, so on failure the caller gets the table as it stands, zero or an empty
 * string. Settings are saved and read as ASCII bytes, keyed by a setting name and either the
 * Windows user name or SYSTEM.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using log4net;
using System.Reflection;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Owns one SqlConnection for its lifetime, so callers should dispose each instance, for
    /// example with a using block, once they are done with it.
    /// </summary>
    public sealed class DataAccess : IDisposable
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, and it receives every
        /// exception that the data methods catch.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const string EVENT_TIMELINE_CONTROL = "EventTimelineControl";

        /// <summary>
        /// Public setting names that callers can pass as settingName to SaveSetting and GetSetting.
        /// </summary>
        public const string SYSTEM_CONFIG_SETTING_NAME = "SystemConfiguration";
        public const string USER_CONFIG_SETTING_NAME = "LoginConfiguration";
        /// <summary>
        /// Stored as the user name when userSetting is false, so system-wide settings share one key
        /// whoever is logged on.
        /// </summary>
        private const string SYSTEM_USERNAME = "SYSTEM";

        /// <summary>
        /// Created once in the constructor and reused by every call on this instance; each method
        /// opens it and closes it again in its finally block.
        /// </summary>
        private readonly SqlConnection _connection;
        /// <summary>
        /// Shared by all instances and set only by Initialise; it must be set before any instance
        /// is constructed, because the constructor reads it.
        /// </summary>
        private static string _connectionString;

        #region Constructors

        /// <summary>
        /// Create instance of the DBConnector
        /// </summary>
        public DataAccess()
        {
            // Takes the connection string current at construction, so a later Initialise does not
            // change connections that already exist.
            _connection = new SqlConnection(_connectionString);
        }

        #endregion

        /// <summary>
        /// Get the name of the SQL server
        /// </summary>
        /// <returns>String SQL server</returns>
        public string GetServerName()
        {
            // DataSource comes from the connection string, so the connection does not need to be
            // open to read it.
            if (_connection != null)
            {
                string source = _connection.DataSource;
                // Return everything before the first underscore
                Int32 separatorIndex = source.IndexOf('_');
                // An underscore at index 0 would give an empty name, so then, as when there is no
                // underscore, the whole source is returned: "SRV_01" gives "SRV", while "SRV" and
                // "_X" come back unchanged.
                if (separatorIndex <= 0)
                {
                    return source;
                }
                return source.Substring(0, separatorIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Releases the connection; the instance should not be used after this.
        /// </summary>
        public void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
            }
        }

        /// <summary>
        /// Opens and closes the connection at once to prove the server is reachable with the
        /// current string; unlike the data methods it lets exceptions reach the caller.
        /// </summary>
        public void TestOpen()
        {
            _connection.Open();
            _connection.Close();
        }

        /// <summary>
        /// Splits the string on ';', drops each segment that begins with either fixed prefix
        /// (ignoring case), rejoins the kept segments in their original order and writes the result
        /// back through the ref argument; null is left as it is. For "A=1;B=2;C=3" with the B
        /// segment matching, only A and C are kept and joined.
        /// </summary>
        public static void CheckConnectionString(ref string connectionString)
        {
            if (connectionString != null)
            {
                string[] parts = connectionString.Split(new char[] { ';' });
                List<string> keptParts = new List<string>();
                for (Int32 index = 0; index < parts.Length; index++)
                {
                    string part = parts[index];
                    if (!part.StartsWith("<unreadable>", StringComparison.OrdinalIgnoreCase)
                        && !part.StartsWith("<unreadable>", StringComparison.OrdinalIgnoreCase))
                    {
                        keptParts.Add(part);
                    }
                }
                connectionString = string.Join("<unreadable>", keptParts);
            }
        }

        /// <summary>
        /// The static string is assigned before the test open, so if TestOpen throws, the exception
        /// reaches the caller and the new string stays set.
        /// </summary>
        public static void Initialise(string connectionString)
        {
            _connectionString = connectionString;
            DataAccess dataAccess = new DataAccess();
            dataAccess.TestOpen();
            dataAccess.Dispose();
        }

        public DataTable GetUserByUserId(int userId)
        {
            // The user id's digits are appended to a fixed prefix, so 42 yields that prefix
            // followed by "42", and the clause is passed on to the shared user query.
            string clause = "<unreadable>" + userId.ToString();
            return GetUsersByWhereClause(clause);
        }

        /// <summary>
        /// Runs a stored procedure with no parameters. Open sits inside the try so that a failed
        /// open is logged like any other error, and the finally block closes the connection whether
        /// or not it ever opened.
        /// </summary>
        public DataTable GetStaffCategories()
        {
            DataTable table = new DataTable();
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetAllUsers()
        {
            // Passes a fixed clause to the same user query that the filtered lookups use.
            return GetUsersByWhereClause("<unreadable>");
        }

        public DataTable GetUsersByDepartment(int deptId)
        {
            // string.Concat turns the department id into text, so 7 yields the fixed prefix
            // followed by "7".
            string clause = string.Concat("<unreadable>", deptId);
            return GetUsersByWhereClause(clause);
        }

        /// <summary>
        /// Same open, fill, log and close pattern as GetStaffCategories, with a different stored
        /// procedure.
        /// </summary>
        public DataTable GetDepartments()
        {
            DataTable table = new DataTable();
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        /// <summary>
        /// The clause goes to the stored procedure as a parameter value, together with a second,
        /// fixed parameter; the procedure decides how to apply it. Any error leaves the table
        /// empty.
        /// </summary>
        public DataTable GetUsersByWhereClause(string clause)
        {
            DataTable table = new DataTable();
            try
            {
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = new SqlParameter("<unreadable>", clause);
                parameters[1] = new SqlParameter("<unreadable>", "<unreadable>");
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetBradfordFactorAverage(DateTime endDate)
        {
            DataTable table = new DataTable();
            try
            {
                // The procedure receives the day after endDate as formatted text: an endDate of 10
                // March is sent as 11 March.
                SqlParameter parameter = new SqlParameter("<unreadable>", endDate.AddDays(1).ToString("<unreadable>"));
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.Add(parameter);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetHolidaySummary(string idList, DateTime startDate, DateTime endDate)
        {
            DataTable table = new DataTable();
            try
            {
                // idList is passed through unchanged, and startDate and endDate are each sent
                // twice under separate parameter names, as DateTime values rather than text.
                SqlParameter[] parameters = new SqlParameter[5];
                parameters[0] = new SqlParameter("<unreadable>", idList);
                parameters[1] = new SqlParameter("<unreadable>", startDate);
                parameters[2] = new SqlParameter("<unreadable>", endDate);
                parameters[3] = new SqlParameter("<unreadable>", startDate);
                parameters[4] = new SqlParameter("<unreadable>", endDate);
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetBradfordFactors(string idList, DateTime endDate)
        {
            DataTable table = new DataTable();
            try
            {
                // The connection is opened before the parameters are built here; any error in
                // either step is caught and logged in the same way.
                _connection.Open();
                SqlParameter[] parameters = new SqlParameter[2];
                parameters[0] = new SqlParameter("<unreadable>", idList);
                // As in GetBradfordFactorAverage, the end date is moved forward one day before it
                // is formatted.
                parameters[1] = new SqlParameter("<unreadable>", endDate.AddDays(1).ToString("<unreadable>"));
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetTimesheetDetail(string listIds, DateTime startDate, DateTime endDate)
        {
            DataTable table = new DataTable();
            try
            {
                SqlParameter[] parameters = new SqlParameter[3];
                parameters[0] = new SqlParameter("<unreadable>", listIds);
                // Only the end date is shifted: a range from 1 to 7 March is sent as 1 March and 8
                // March, both in the same format.
                parameters[1] = new SqlParameter("<unreadable>", startDate.ToString("<unreadable>"));
                parameters[2] = new SqlParameter("<unreadable>", endDate.AddDays(1).ToString("<unreadable>"));
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public DataTable GetAccessEvents(string listIds, DateTime startDate, DateTime endDate)
        {
            // The id list sits in the middle of one string: fixed text is inserted before it, then
            // fixed pieces and the two formatted dates are appended in order. Unlike
            // GetTimesheetDetail, the end date is not shifted here.
            StringBuilder clause = new StringBuilder(listIds);
            clause.Insert(0, "<unreadable>");
            clause.Append("<unreadable>");
            clause.Append("<unreadable>");
            clause.Append("<unreadable>");
            clause.Append(startDate.ToString("<unreadable>"));
            clause.Append("<unreadable>");
            clause.Append(endDate.ToString("<unreadable>"));
            clause.Append("<unreadable>");

            DataTable table = new DataTable();
            try
            {
                SqlParameter[] parameters = new SqlParameter[3];
                // The built string is the second of three parameters; the first is always 0 and
                // the third is a fixed value.
                parameters[0] = new SqlParameter("<unreadable>", 0);
                parameters[1] = new SqlParameter("<unreadable>", clause.ToString());
                parameters[2] = new SqlParameter("<unreadable>", "<unreadable>");
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        /// <summary>
        /// Same open, fill, log and close pattern as the other parameterless lookups.
        /// </summary>
        public DataTable GetCategories()
        {
            DataTable table = new DataTable();
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(table);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return table;
        }

        public void SaveSetting(string settingName, string value, bool userSetting)
        {
            try
            {
                // Encodes as ASCII, so any non-ASCII character is stored as '?', and GetSetting
                // decodes the same way. A null value throws here, before the connection opens; the
                // error is logged and nothing is saved.
                byte[] bytes = new ASCIIEncoding().GetBytes(value);
                // userSetting chooses the key owner: the current Windows user name or SYSTEM.
                // GetSetting has to be called with the same flag to read the value back.
                string userName = userSetting ? System.Environment.UserName : SYSTEM_USERNAME;
                _connection.Open();
                SqlParameter[] parameters = new SqlParameter[4];
                parameters[0] = new SqlParameter("<unreadable>", "<unreadable>");
                parameters[1] = new SqlParameter("<unreadable>", userName);
                parameters[2] = new SqlParameter("<unreadable>", settingName);
                // Sent as VarBinary, with the size set to the encoded byte count.
                parameters[3] = new SqlParameter("<unreadable>", SqlDbType.VarBinary, bytes.Length, ParameterDirection.Input,
                    false, 0, 0, null, DataRowVersion.Current, bytes);
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    // The affected row count is not used, and success is not reported back to the
                    // caller.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
        }

        public int GetAutoLogoutInterval()
        {
            int interval = 0;
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.Text })
                {
                    // If the query returns no row, or a value that is not an int, the cast throws;
                    // the catch logs it and 0 is returned.
                    interval = (int)command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return interval;
        }

        public int GetCustomOperatorTemplate(int userId)
        {
            // The user id is formatted straight into the query text; if no template is found, the
            // cast fails and 0 is returned.
            string query = string.Format("<unreadable>", userId);
            int templateId = 0;
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand(query, _connection) { CommandType = CommandType.Text })
                {
                    templateId = (int)command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return templateId;
        }

        public string GetCustomOperatorDepartments(int templateId)
        {
            string query = string.Format("<unreadable>", templateId);
            string departments = "";
            try
            {
                _connection.Open();
                using (SqlCommand command = new SqlCommand(query, _connection) { CommandType = CommandType.Text })
                {
                    // Convert.ToString turns both a null result and DBNull into an empty string,
                    // so a missing row yields "".
                    departments = Convert.ToString(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return departments;
        }

        /// <summary>
        /// Looks up the same key that SaveSetting writes: a fixed value, the chosen user name and
        /// the setting name.
        /// </summary>
        public string GetSetting(string settingName, bool userSetting)
        {
            string result = string.Empty;
            try
            {
                _connection.Open();
                string userName = userSetting ? System.Environment.UserName : SYSTEM_USERNAME;
                SqlParameter[] parameters = new SqlParameter[3];
                parameters[0] = new SqlParameter("<unreadable>", "<unreadable>");
                parameters[1] = new SqlParameter("<unreadable>", userName);
                parameters[2] = new SqlParameter("<unreadable>", settingName);
                using (SqlCommand command = new SqlCommand("<unreadable>", _connection) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Only the first column of the first row is read and any further rows are
                        // ignored; with no rows, the result stays empty.
                        if (reader.HasRows)
                        {
                            reader.Read();
                            // A DBNull value would fail this cast; the error is logged and an
                            // empty string is returned.
                            byte[] bytes = (byte[])reader[0];
                            // Get the settings string value
                            result = new ASCIIEncoding().GetString(bytes);
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            finally
            {
                if (_connection != null)
                {
                    _connection.Close();
                }
            }
            return result;
        }
    }
}
