using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Security.Authentication;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Methods for managing io boards
    /// </summary>
    public static class IoBoardManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates an xml representation of each io board in the access system
        /// </summary>
        /// <returns>An xml representation of IO boards</returns>
        public static string ViewIOBoards()
        {
            const string IS_OEM = "IsOEM=true";
            // The check passes only when all text after the last "Version=" in the calling
            // assembly's full name is exactly "IsOEM=true". A caller whose name has no "Version="
            // makes LastIndexOf return -1, so the comparison starts at index 7 of the full name
            // instead.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewIOBoards: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            // The stored procedure builds the whole XML, so this method adds no filtering or
            // shaping of its own.
            return DataProvider.ObtainXmlFromDatabase(@"Con_ViewIOBoards");
        }

        /// <summary>
        /// Sets the state of the relays connected to the given io board
        /// </summary>
        /// <param name="ioBoardId">The unique identifier for the io board</param>
        /// <param name="relaySettingCommand">The command describing the state to set for each relay</param>
        /// <returns>True once the command has been sent</returns>
        public static bool ActivateIoBoardRelays(uint ioBoardId, string relaySettingCommand)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as the other methods. The command is never
            // sent unless the text after the last "Version=" equals "IsOEM=true".
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ActivateIoBoardRelays: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            var commandText = @"Con_ActivateIoBoardRelays";
            var parameters = new System.Collections.Generic.List<SqlParameter>();

            // The unsigned board id goes into an Int parameter. Values above int.MaxValue do not
            // fit that type, so keep ids within the signed 32-bit range.
            var param = new SqlParameter("ioBoardId", SqlDbType.Int);
            param.Value = ioBoardId;
            parameters.Add(param);

            // The relay command is capped at 50 characters by the parameter size. Its format is
            // interpreted only by the stored procedure.
            param = new SqlParameter("relaySettingCommand", SqlDbType.VarChar, 50);
            param.Value = relaySettingCommand;
            parameters.Add(param);

            DataProvider.ExecuteNonQuery(commandText, parameters.ToArray());

            // Success is fixed to true. The procedure's row count is not inspected, so a false
            // result is never produced here and failures surface only as exceptions.
            bool success = true;
            parameters.Clear();
            parameters = null;
            return success;
        }

        /// <summary>
        /// Creates an xml representation of each possible io board input related to the given io board
        /// </summary>
        /// <param name="ioBoardId">The unique identifier for the io board</param>
        /// <returns>An xml representation of IO board inputs</returns>
        public static string ViewIoBoardInputs(uint ioBoardId)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate. A failing caller gets an
            // AuthenticationException before any database access.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewIoBoardInputs: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            var commandText = @"Con_ViewIoBoardInputs";
            var parameters = new System.Collections.Generic.List<SqlParameter>();

            // The uint id is passed as a SQL Int, the same as in the relay and output methods, so
            // all three accept the same id range.
            var param = new SqlParameter("ioBoardId", SqlDbType.Int);
            param.Value = ioBoardId;
            parameters.Add(param);

            var xml = DataProvider.ObtainXmlFromDatabase(commandText, parameters.ToArray());
            parameters.Clear();
            parameters = null;

            return xml;
        }

        /// <summary>
        /// Creates an xml representation of each possible io board output related to the given io board
        /// </summary>
        /// <param name="ioBoardId">The unique identifier for the io board</param>
        /// <returns>An xml representation of IO board outputs</returns>
        public static string ViewIoBoardOutputs(uint ioBoardId)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as ViewIoBoardInputs. Keep both in step if
            // the rule changes.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewIoBoardOutputs: the client executing the method appears to be Oem");
                throw new AuthenticationException();
            }

            var commandText = @"Con_ViewIoBoardOutputs";
            var parameters = new System.Collections.Generic.List<SqlParameter>();

            var param = new SqlParameter("ioBoardId", SqlDbType.Int);
            param.Value = ioBoardId;
            parameters.Add(param);

            var xml = DataProvider.ObtainXmlFromDatabase(commandText, parameters.ToArray());
            parameters.Clear();
            parameters = null;

            return xml;
        }
    }
}
