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
    /// Methods for managing report groups and reports within report groups
    /// </summary>
    public static class ReportManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates a new report group
        /// </summary>
        /// <param name="name">The name of the report group</param>
        /// <returns>True if operation was successful, otherwise returns false</returns>        
        public static bool AddReportGroup(string name)
        {
            const string IS_OEM = "IsOEM=true";
            // The gate compares the text after the last "Version=" in the caller's full name with
            // "IsOEM=true". Any other text throws AuthenticationException before the database is
            // touched.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("AddReportGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // The order matters: the return value reads parameters[1], the ID output parameter.
            // Inserting a parameter before it would make the result read the wrong value.
            var parameters = new[]
            {
                new SqlParameter("Name", SqlDbType.NVarChar, 255){Value = name},
                new SqlParameter("ID", SqlDbType.Int){Direction = ParameterDirection.Output}
            };

            DataProvider.ExecuteNonQuery(@"Con_AddReportGroup", parameters);
            // The procedure reports the new group id through the output parameter. Any id of 0 or
            // more counts as success, while -1 or lower counts as failure.
            return Convert.ToInt32(parameters[1].Value) > -1;
        }

        /// <summary>
        /// Deletes a report group using the unique identifier of the report group
        /// </summary>
        /// <param name="id">The unique identifier for the report group</param>
        /// <returns>True once the delete has been sent</returns>
        public static bool DeleteReportGroup(int id)
        {
            const string IS_OEM = "IsOEM=true";
            // This gate also runs when the name-based overload delegates here. In that case the
            // calling assembly is this library itself rather than the original client.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("DeleteReportGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            var parameters = new[]
            {
                new SqlParameter("ID", SqlDbType.Int){Value = id}
            };

            // The return value of ExecuteNonQuery is ignored, so deleting an id that does not
            // exist still returns true.
            DataProvider.ExecuteNonQuery(@"Con_DeleteReportGroup", parameters);
            return true;
        }

        /// <summary>
        /// Deletes a report group using the name of the report group
        /// </summary>
        /// <param name="name">The name of the report group</param>
        /// <returns>False if no report group has that name, otherwise the result of deleting it</returns>
        public static bool DeleteReportGroup(string name)
        {
            const string IS_OEM = "IsOEM=true";
            // The client is checked here first. The id overload then repeats the check against
            // this library as its caller.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("DeleteReportGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // A null name is treated as empty. Single quotes are doubled so the name stays inside
            // the SQL string literal; for example O'Neil becomes O''Neil.
            using (var dataSet = DataProvider.GetDataSet(String.Format("SELECT ID FROM tbl_ReportGroup WHERE Name = '{0}'", (name ?? String.Empty).Replace("'", "''"))))
            {
                // When no group has the name, the method returns false without calling the delete
                // procedure.
                if (dataSet.Tables[0].Rows.Count == 0)
                {
                    return false;
                }

                // If several groups share the name, only the id in the first returned row is
                // deleted.
                return DeleteReportGroup(Convert.ToInt32(dataSet.Tables[0].Rows[0]["ID"].ToString()));
            }
        }

        /// <summary>
        /// Renames a report group using the unique identifier of the report group and its new name
        /// </summary>
        /// <param name="id">The unique identifier for the report group</param>
        /// <param name="name">The new name of the report group</param>
        /// <returns>True once the rename has been sent</returns>
        public static bool RenameReportGroup(int id, string name)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate. A rejected caller never reaches the rename
            // procedure.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("RenameReportGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // The name is capped at 255 characters by the NVarChar size. True is returned
            // regardless of whether the id exists.
            var parameters = new[]
            {
                new SqlParameter("ID", SqlDbType.Int) {Value = id},
                new SqlParameter("Name", SqlDbType.NVarChar, 255) {Value = name}
            };

            DataProvider.ExecuteNonQuery(@"Con_RenameReportGroup", parameters);
            return true;
        }

        /// <summary>
        /// Adds a report to a report group
        /// </summary>
        /// <param name="reportID">The unique identifier of the report</param>
        /// <param name="groupID">The unique identifier of the report group</param>
        /// <returns>True if the operation was successful, otherwise returns false</returns>
        public static bool AddReportToGroup(int reportID, int groupID)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as the other report methods.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("AddReportToGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // The parameters are named, so their order here does not need to match the method
            // signature; groupID comes first while reportID is the first argument.
            var parameters = new[]
            {
                new SqlParameter("ReportGroupID", SqlDbType.Int) {Value = groupID},
                new SqlParameter("ReportID", SqlDbType.Int) {Value = reportID}
            };

            // Success means DataProvider returned exactly -1, not a positive row count. A
            // procedure that reports affected rows would therefore be treated as a failure.
            return DataProvider.ExecuteNonQuery(@"Con_AddReportToReportGroup", parameters) == -1;
        }

        /// <summary>
        /// Removes a report from a report group
        /// </summary>
        /// <param name="reportID">The unique identifier of the report</param>
        /// <returns>True of the operation was successful, otherwise returns false</returns>        
        public static bool RemoveReportFromGroup(int reportID)
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("RemoveReportFromGroup: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            // Only the report id is given, so the procedure decides which group membership is
            // removed.
            var parameters = new[]
            {
                new SqlParameter("ReportID", SqlDbType.Int) {Value = reportID}
            };

            // As with adding a report, true only when the reported count is -1.
            return DataProvider.ExecuteNonQuery(@"Con_RemoveReportFromReportGroup", parameters) == -1;
        }

        /// <summary>
        /// Creates an xml representation of every report group created in the access system
        /// </summary>
        /// <returns>An xml representation of ReportGroups</returns>
        public static string ViewReportGroups()
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same calling-assembly gate as the other report views.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewReportGroups: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            return DataProvider.ObtainXmlFromDatabase(@"Con_ViewReportGroups");
        }

        /// <summary>
        /// Creates an xml representation of all reports in the system
        /// </summary>
        /// <returns>An xml representation of Reports</returns>
        public static string ViewReports()
        {
            const string IS_OEM = "IsOEM=true";
            // This is the same gate. The log text names ViewReportGroups, so search logs for that
            // name when tracing failures here.
            if (!IS_OEM.Equals(Assembly.GetCallingAssembly().FullName.Substring(Assembly.GetCallingAssembly().FullName.LastIndexOf("Version=", StringComparison.Ordinal) + "Version=".Length)))
            {
                _logger.Error("ViewReportGroups: the client executing the method appears to be Consult");
                throw new AuthenticationException();
            }

            return DataProvider.ObtainXmlFromDatabase(@"Con_ViewReports");
        }
    }
}
