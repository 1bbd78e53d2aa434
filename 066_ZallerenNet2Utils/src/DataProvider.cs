using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Win32;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// The Net2 database. A command text without spaces is a stored procedure name; any other text
    /// is SQL. The connection string is the "Net2" entry of the program's config file when there is
    /// one, otherwise the local server's SqlInstance from the Net2 registry key; a program may also
    /// set ConnectionString itself (the client does after logon).
    /// </summary>
    public static class DataProvider
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string DatabaseName = "Net2";
        private const string ProxyApplication = "Proxy";
        private const string ProxyUser = "System";

        /// <summary>Status literals of the COMMSCHANNEL table, formatted straight into SQL.</summary>
        public const string Online = "1";
        public const string Offline = "0";

        /// <summary>OEM setting that holds whether the server can reach the internet.</summary>
        public const string InternetId = "Net2Services_InternetConnectivity";

        public const string TableNameAcuDealer = "AcuDealer";
        public const string TableNameAcuDealerDownloaded = "AcuDealerDownloaded";
        public const string AcuDealerAcuNumberField = "AcuNumber";
        public const string DealerwareDealerNumberField = "DealerwareNumber";
        public const string AcuDealerAcuNumberDownloadedField = "AcuNumber";
        public const string AcuDealerDealerNumberDownloadedField = "DealerwareNumber";

        private static string _connectionString;

        public static string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    _connectionString = DefaultConnectionString();
                }
                return _connectionString;
            }
            set { _connectionString = value; }
        }

        /// <summary>
        /// The same server as ConnectionString, on the master database (for maintenance work).
        /// </summary>
        public static string ConnectionStringNet2Master
        {
            get
            {
                return new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "master" }.ConnectionString;
            }
        }

        /// <summary>
        /// An open connection to the Net2 database; the caller disposes it.
        /// </summary>
        public static SqlConnection HardwareControlConnection
        {
            get
            {
                SqlConnection connection = new SqlConnection(ConnectionString);
                connection.Open();
                return connection;
            }
        }

        private static string DefaultConnectionString()
        {
            ConnectionStringSettings configured = ConfigurationManager.ConnectionStrings[DatabaseName];
            if (configured != null && !string.IsNullOrEmpty(configured.ConnectionString))
            {
                return configured.ConnectionString;
            }
            string instance = RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, RegistryFunctions.GetRegistryKey(RegistryFunctions.Net2SoftwareRegKey), "SqlInstance");
            return new SqlConnectionStringBuilder
            {
                DataSource = string.IsNullOrEmpty(instance) ? "." : @".\" + instance,
                InitialCatalog = DatabaseName,
                IntegratedSecurity = true
            }.ConnectionString;
        }

        /// <summary>
        /// True when the Net2 database can be opened.
        /// </summary>
        public static bool DatabaseReady()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Database is not ready", ex);
                return false;
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string commandText, IEnumerable<SqlParameter> parameters)
        {
            SqlCommand command = new SqlCommand(commandText, connection);
            command.CommandType = commandText.Trim().IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) < 0 ? CommandType.StoredProcedure : CommandType.Text;
            if (parameters != null)
            {
                foreach (SqlParameter parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        private static IEnumerable<SqlParameter> ToParameters(IDictionary<string, object> values)
        {
            return values.Select(pair => new SqlParameter(pair.Key.StartsWith("@") ? pair.Key : "@" + pair.Key, pair.Value ?? DBNull.Value));
        }

        #region ExecuteNonQuery
        public static int ExecuteNonQuery(string commandText)
        {
            return ExecuteNonQuery(commandText, (IEnumerable<SqlParameter>)null);
        }

        public static int ExecuteNonQuery(string commandText, params SqlParameter[] parameters)
        {
            return ExecuteNonQuery(commandText, (IEnumerable<SqlParameter>)parameters);
        }

        public static int ExecuteNonQuery(string commandText, IDictionary<string, object> parameters)
        {
            return ExecuteNonQuery(commandText, ToParameters(parameters));
        }

        public static int ExecuteNonQuery(string commandText, IEnumerable<SqlParameter> parameters)
        {
            return ExecuteNonQuery(commandText, parameters, ConnectionString, 30);
        }

        public static int ExecuteNonQuery(SqlParameter[] parameters, string commandText)
        {
            return ExecuteNonQuery(commandText, (IEnumerable<SqlParameter>)parameters);
        }

        /// <summary>
        /// Runs commandText on the given connection string with a command timeout in seconds.
        /// </summary>
        public static int ExecuteNonQuery(string commandText, IEnumerable<SqlParameter> parameters, string connectionString, int commandTimeoutSeconds)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = CreateCommand(connection, commandText, parameters))
            {
                command.CommandTimeout = commandTimeoutSeconds;
                connection.Open();
                int result = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return result;
            }
        }
        #endregion

        #region GetDataSet
        public static DataSet GetDataSet(string commandText)
        {
            return GetDataSet(commandText, null, ConnectionString);
        }

        public static DataSet GetDataSet(string commandText, string connectionString)
        {
            return GetDataSet(commandText, null, connectionString);
        }

        public static DataSet GetDataSet(string commandText, params SqlParameter[] parameters)
        {
            return GetDataSet(commandText, parameters, ConnectionString);
        }

        public static DataSet GetDataSet(string commandText, IEnumerable<SqlParameter> parameters)
        {
            return GetDataSet(commandText, parameters, ConnectionString);
        }

        public static DataSet GetDataSet(SqlParameter[] parameters, string commandText)
        {
            return GetDataSet(commandText, parameters, ConnectionString);
        }

        public static DataSet GetDataSet(SqlParameter[] parameters, string commandText, string connectionString)
        {
            return GetDataSet(commandText, parameters, connectionString);
        }

        public static DataSet GetDataSet(string commandText, IDictionary<string, object> parameters)
        {
            return GetDataSet(commandText, ToParameters(parameters), ConnectionString);
        }

        private static DataSet GetDataSet(string commandText, IEnumerable<SqlParameter> parameters, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand command = CreateCommand(connection, commandText, parameters))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
            {
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                command.Parameters.Clear();
                return dataSet;
            }
        }

        /// <summary>
        /// Queries passed through from SDK (OEM) clients.
        /// </summary>
        public static DataSet ExecuteSdkQuery(string commandText, params SqlParameter[] parameters)
        {
            return GetDataSet(commandText, parameters, ConnectionString);
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// The first column of the first row as an int, or 0 when there is no row or it is NULL.
        /// </summary>
        public static int ExecuteScalar(string commandText)
        {
            return ExecuteScalar(commandText, 0);
        }

        /// <summary>
        /// The first column of the first row as an int; defaultValue when there is no row or it is NULL.
        /// </summary>
        public static int ExecuteScalar(string commandText, int defaultValue)
        {
            object value = ExecuteScalarObject(commandText, null);
            return value == null || value == DBNull.Value ? defaultValue : Convert.ToInt32(value);
        }

        /// <summary>
        /// The first column of the first row converted to type; null when there is no row or it is NULL.
        /// </summary>
        public static object ExecuteScalar(string commandText, Type type)
        {
            object value = ExecuteScalarObject(commandText, null);
            return value == null || value == DBNull.Value ? null : Convert.ChangeType(value, type);
        }

        /// <summary>
        /// The first column of the first row as an int, or 0 when there is no row or it is NULL.
        /// </summary>
        public static int ExecuteScalar(string commandText, params SqlParameter[] parameters)
        {
            return ExecuteScalar(commandText, (IEnumerable<SqlParameter>)parameters);
        }

        public static int ExecuteScalar(string commandText, IEnumerable<SqlParameter> parameters)
        {
            object value = ExecuteScalarObject(commandText, parameters);
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static int ExecuteScalar(string commandText, IDictionary<string, object> parameters)
        {
            return ExecuteScalar(commandText, ToParameters(parameters));
        }

        private static object ExecuteScalarObject(string commandText, IEnumerable<SqlParameter> parameters)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = CreateCommand(connection, commandText, parameters))
            {
                connection.Open();
                object value = command.ExecuteScalar();
                command.Parameters.Clear();
                return value;
            }
        }
        #endregion

        #region XML
        /// <summary>
        /// The result of commandText as the XML of its DataSet.
        /// </summary>
        public static string ObtainXmlFromDatabase(string commandText, params SqlParameter[] parameters)
        {
            using (DataSet dataSet = GetDataSet(commandText, parameters, ConnectionString))
            {
                return dataSet.GetXml();
            }
        }

        public static string ObtainXmlFromDatabase(string commandText, IDictionary<string, object> parameters)
        {
            using (DataSet dataSet = GetDataSet(commandText, ToParameters(parameters), ConnectionString))
            {
                return dataSet.GetXml();
            }
        }

        /// <summary>
        /// Reads classXml into the typed data set and makes one parameter "@name" per element
        /// name from the first row; a missing value gives DBNull.
        /// </summary>
        public static SqlParameter[] ObtainSqlFromXmlParameters(string[] elementList, string classXml, DataSet dataSet)
        {
            dataSet.ReadXml(new StringReader(classXml));
            DataTable table = dataSet.Tables[0];
            DataRow row = table.Rows.Count > 0 ? table.Rows[0] : null;
            return elementList.Select(name => new SqlParameter("@" + name,
                row != null && table.Columns.Contains(name) ? row[name] : DBNull.Value)).ToArray();
        }
        #endregion

        #region Settings
        /// <summary>
        /// The stored value of an application setting, or null when there is none.
        /// </summary>
        public static byte[] GetApplicationSetting(string applicationName, string settingName, string userName)
        {
            object value = ExecuteScalarObject(
                "SELECT [Value] FROM [ApplicationSettings] WHERE [ApplicationName] = @ApplicationName AND [SettingName] = @SettingName AND [UserName] = @UserName",
                ApplicationSettingParameters(applicationName, settingName, userName));
            return value as byte[];
        }

        /// <summary>
        /// The setting as (UTF-16) text, or an empty string when there is none.
        /// </summary>
        public static string GetApplicationSettingString(string applicationName, string settingName, string userName)
        {
            byte[] value = GetApplicationSetting(applicationName, settingName, userName);
            return value == null ? string.Empty : Encoding.Unicode.GetString(value);
        }

        public static int SaveApplicationSetting(string applicationName, string settingName, string userName, byte[] value)
        {
            List<SqlParameter> parameters = ApplicationSettingParameters(applicationName, settingName, userName);
            parameters.Add(new SqlParameter("@Value", SqlDbType.VarBinary) { Value = (object)value ?? DBNull.Value });
            return ExecuteNonQuery(
                "UPDATE [ApplicationSettings] SET [Value] = @Value WHERE [ApplicationName] = @ApplicationName AND [SettingName] = @SettingName AND [UserName] = @UserName; " +
                "IF @@ROWCOUNT = 0 INSERT INTO [ApplicationSettings] ([ApplicationName], [SettingName], [UserName], [Value]) VALUES (@ApplicationName, @SettingName, @UserName, @Value)",
                parameters);
        }

        private static List<SqlParameter> ApplicationSettingParameters(string applicationName, string settingName, string userName)
        {
            return new List<SqlParameter>
            {
                new SqlParameter("@ApplicationName", SqlDbType.NVarChar) { Value = (object)applicationName ?? string.Empty },
                new SqlParameter("@SettingName", SqlDbType.NVarChar) { Value = (object)settingName ?? string.Empty },
                new SqlParameter("@UserName", SqlDbType.NVarChar) { Value = (object)userName ?? string.Empty }
            };
        }

        /// <summary>
        /// The stored OEM setting, or null when there is none.
        /// </summary>
        public static byte[] GetOemSetting(string name)
        {
            return ExecuteScalarObject("SELECT [Data] FROM [OemSettings] WHERE [Name] = @Name",
                new[] { new SqlParameter("@Name", SqlDbType.NVarChar) { Value = name } }) as byte[];
        }

        /// <summary>
        /// Stores (adds or replaces) an OEM setting; returns the rows written.
        /// </summary>
        public static int UpdateOemSetting(string name, byte[] data)
        {
            return ExecuteNonQuery(
                "UPDATE [OemSettings] SET [Data] = @Data WHERE [Name] = @Name; " +
                "IF @@ROWCOUNT = 0 INSERT INTO [OemSettings] ([Name], [Data]) VALUES (@Name, @Data)",
                new SqlParameter("@Name", SqlDbType.NVarChar) { Value = name },
                new SqlParameter("@Data", SqlDbType.VarBinary) { Value = (object)data ?? DBNull.Value });
        }

        public static bool DeleteOemSetting(string name)
        {
            return ExecuteNonQuery("DELETE FROM [OemSettings] WHERE [Name] = @Name",
                new SqlParameter("@Name", SqlDbType.NVarChar) { Value = name }) > 0;
        }

        /// <summary>
        /// Whether web requests use the system's proxy; true unless the "Proxy" application
        /// settings say otherwise.
        /// </summary>
        public static bool GetUseSystemProxy()
        {
            string value = GetApplicationSettingString(ProxyApplication, "UseSystemProxy", ProxyUser);
            return value.Length == 0 || bool.Parse(value);
        }

        /// <summary>
        /// The proxy held in the "Proxy" application settings (Address, and Username/Password when
        /// it needs credentials).
        /// </summary>
        public static IWebProxy GetWebProxy()
        {
            string address = GetApplicationSettingString(ProxyApplication, "Address", ProxyUser);
            if (address.Length == 0)
            {
                return null;
            }
            WebProxy proxy = new WebProxy(address, true);
            string userName = GetApplicationSettingString(ProxyApplication, "Username", ProxyUser);
            if (userName.Length > 0)
            {
                proxy.Credentials = new NetworkCredential(userName, Net2Encryption.RijndaelDecrypt(GetApplicationSettingString(ProxyApplication, "Password", ProxyUser)));
            }
            return proxy;
        }
        #endregion
    }
}
