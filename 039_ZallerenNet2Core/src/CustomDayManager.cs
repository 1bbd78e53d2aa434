using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Authentication;
using System.Text;
using log4net;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.Core
{
    public static class CustomDayManager
    {

        private const string cXML = "<Dates><HolidayID>{0}</HolidayID><Date>{1}</Date><Name>{2}</Name><Active>{3}</Active><Added>{4}</Added><CustomDayTypeID>{5}</CustomDayTypeID><Repeated>{6}</Repeated></Dates>";
        
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static int maxHolidayId;

        #region API Functions

        /// <summary>
        /// Adds a new custom day type to the TCustomDayType table
        /// </summary>
        /// <param name="name">The custom day type name (String)</param>
        /// <returns>Whether the insertion was a success</returns>
        public static bool AddCustomDayType(string name)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Axiom, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyBeginning.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Axiom.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            var parameters = new SqlParameter[]{ 
				new SqlParameter( "@Name", SqlDbType.NVarChar, 100 ) { Value = name },
				new SqlParameter( "@ID", SqlDbType.Int ) { Direction = ParameterDirection.Output}
			};

            DataProvider.ExecuteNonQuery( "NET2_AddCustomDayType", parameters );

            return true;
        }

        /// <summary>
        /// Removes a custom day type from the TCustomDayType table, also removing any days of that type from the THolidays table.
        /// </summary>
        /// <param name="id">The id of the custom day type to be removed</param>
        /// <returns>Whether the removal was a success</returns>
        public static bool RemoveCustomDayType(int id, int op_id)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Axis, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxis.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Axis.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var parameters = new SqlParameter[]
                {
                    new SqlParameter("@CUSTOMDAYTYPEID", SqlDbType.Int) {Value = id},
                    new SqlParameter("@OPID", SqlDbType.Int) {Value = op_id},
                };
            DataProvider.ExecuteNonQuery("NET2_RemoveCustomDayType", parameters);

            return true;
        }

        /// <summary>
        /// Renames a custom day type in the TCustomDayType table
        /// </summary>
        /// <param name="id">The id of the custom day type to rename</param>
        /// <param name="name">The new name</param>
        /// <returns>Whether the rename was a success</returns>
        public static bool RenameCustomDayType(int id, string name)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Axis, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxis.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Axis.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var parameters = new SqlParameter[]
                {
                    new SqlParameter("@NAME", SqlDbType.NVarChar, 100) {Value = name ?? string.Empty},
                    new SqlParameter("@ID", SqlDbType.Int) {Value = id}
                };
            DataProvider.ExecuteNonQuery("update TCustomDayType set name = @NAME where customdaytypeid = @ID", parameters);

            // always return true
            return (1 == 1);
        }

        /// <summary>
        /// Obtains the list of custom day types from TCustomDayType
        /// </summary>
        /// <returns>The list of custom day types as XML</returns>
        public static string ViewCustomDayTypes(bool showAll = false)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.CommsServer, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyCommsServer.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.CommsServer.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            return DataProvider.ObtainXmlFromDatabase(String.Format("NET2_ViewCustomDayTypes '{0}'", showAll ? "" : "1"));
        }


        /// <summary>
        /// Checks if a custom day type is in use by any dates in the THolidays table
        /// </summary>
        /// <param name="id">id of the custom day type to check (int)</param>
        /// <returns>Whether or not the day is used</returns>
        public static bool IsCustomDayTypeInUse(int id)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.AxisClient, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxisClient.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.AxisClient.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            return DataProvider.ExecuteScalar(String.Format("select count(*) from tholiday where customdaytypeid = {0}", id), -1) > 0;
        }

        /// <summary>
        /// Checks if a custom day type name is in use by a custom day type other then itself with the same name
        /// prevents renaming a custom day to a name already in use by another custom day
        /// </summary>
        /// <param name="id">The id of the custom day type to rename</param>
        /// <param name="name">The new custom day type name</param>
        /// <returns>If the name already exists on a custom day type</returns>
        public static bool IsCustomDayTypeNameInUse(int id, string name)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.AxisProvisioning, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxisProvisioning.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.AxisProvisioning.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            var parameters = new SqlParameter[]
                {
                    new SqlParameter("@NAME", SqlDbType.NVarChar, 100) {Value = name ?? string.Empty},
                    new SqlParameter("@ID", SqlDbType.Int) {Value = id}
                };
            using (DataSet ds = DataProvider.GetDataSet("select count(1) from tcustomDayType where name = @NAME and customdaytypeid != @ID", parameters))
                return Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>
        /// Checks if the custom day type limit has been reached.
        /// </summary>
        /// <returns>If the limit has been reached</returns>
        public static bool CustomDayTypeLimitReached()
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Audit, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAudit.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Audit.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            return DataProvider.ExecuteScalar("select count(*) from tcustomdaytype", -1) >= 10;
        }

        /// <summary>
        /// Adds a new custom day to the THolidays table
        /// </summary>
        /// <param name="dte">The date of the new custom day</param>
        /// <param name="name">The day name</param>
        /// <param name="customDayType">The id of the custom day type (0 for a bank holiday)</param>
        /// <returns>Whether the addition was a success</returns>
        public static bool AddCustomDay(DateTime dte, string name, int customDayType, bool repeating, int op_id)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Commissioning, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyCommissioning.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Commissioning.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var sb = new StringBuilder();

            sb.Append("<DATAPACKET>");
            sb.Append(BuildExistingCustomDayXML());
            sb.AppendFormat(cXML, maxHolidayId + 1, dte.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), SecurityElement.Escape(name), 1, 1, customDayType, repeating ? "1" : "0");
            sb.Append("</DATAPACKET>");

            return UpdateCustomDaysInDB(sb.ToString(), op_id);
        }

        /// <summary>
        /// Adds a range of custom days to the THolidays table
        /// </summary>
        /// <param name="dteStart">The start date</param>
        /// <param name="dteEnd">The end date</param>
        /// <param name="name">The name of the days</param>
        /// <param name="customDayType">The type of custom day (pass in 0 for a bank holiday)</param>
        /// <param name="repeating">Whether the days repeat every year</param>
        /// <returns>Whether the addition was a success</returns>
        public static bool AddCustomDay(DateTime dteStart, DateTime dteEnd, string name, int customDayType, bool repeating, int op_id)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.AssetManagement, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAssetManagement.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.AssetManagement.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            var sb = new StringBuilder();

            sb.Append("<DATAPACKET>");
            sb.Append(BuildExistingCustomDayXML());

            // loop round the days between the two dates & insert them into the table
            for (int i = 0; i <= (dteEnd - dteStart).Days; i++)
            {
                sb.AppendFormat(cXML, maxHolidayId + i + 1, dteStart.AddDays(i).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), SecurityElement.Escape(name), 1, 1, customDayType, repeating ? "1" : "0");
            }
            sb.Append("</DATAPACKET>");

            return UpdateCustomDaysInDB(sb.ToString(), op_id);

        }

        /// <summary>
        /// Removes a custom day from the database.
        /// The user passes in a query selecting the holidayid of each day to remove, to allow removal of a range of days.
        /// </summary>
        /// <param name="whereClause">A query returning the holidayid of each day to remove</param>
        /// <returns>Whether the removal was successful</returns>
        public static bool RemoveCustomDay(string whereClause, int op_id)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            // get the index position of the assembly and find out what its name is...
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.ClientSite, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyClientSite.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.ClientSite.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            var deletedDays = new List<int>();
            var sb = new StringBuilder();

            using (DataSet ds = DataProvider.GetDataSet(whereClause))
                deletedDays.AddRange(ds.Tables[0].Rows.Cast<DataRow>().Select(dr => Convert.ToInt32(dr["holidayid"].ToString())));

            sb.Append("<DATAPACKET>");
            sb.Append(BuildExistingCustomDayXML(deletedDays));
            sb.Append("</DATAPACKET>");

            return UpdateCustomDaysInDB(sb.ToString(), op_id);
        }

        /// <summary>
        /// Renames a custom day in the THolidays table
        /// </summary>
        /// <param name="ref id">The id of the custom day</param>
        /// <param name="name">The new name of the custom day</param>
        /// <returns>Whether the change was a success</returns>
        public static bool RenameCustomDay(int id, string name)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Axm, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxm.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Axm.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            var parameters = new SqlParameter[]
                {
                    new SqlParameter("@NAME", SqlDbType.NVarChar, 100) {Value = name ?? string.Empty},
                    new SqlParameter("@ID", SqlDbType.Int) {Value = id}
                };
            return DataProvider.ExecuteNonQuery("update tholidays set holidayname = @NAME where holidayid = @ID", parameters) == 1;
        }

        /// <summary>
        /// Updates the custom days generic userdata in the database
        /// </summary>
        /// <param name="xml">A datapacket containing the changes</param>
        /// <returns>Whether the update was a success</returns>
        private static bool UpdateCustomDaysInDB(string xml, int op_id)
        {
            bool syncUsers = SyncUsers();

            // check sync options so we don't use syncusers if we are not synchronising
            var Up = syncUsers ? Lang.LoadString(ClientMessages.GenericAudit_Add) + "\r\n" + Lang.LoadString(ClientMessages.GenericAudit_Holidays) : string.Empty;
            var Down = syncUsers ? Lang.LoadString(ClientMessages.GenericAudit_Delete) + "\r\n" + Lang.LoadString(ClientMessages.GenericAudit_Holidays) : string.Empty;

            var parameters = new SqlParameter[]
                                 {
                                     new SqlParameter("@XML", SqlDbType.NText) {Value = xml},
                                     new SqlParameter("@SYNCUSERS", SqlDbType.Bit) {Value = syncUsers ? 1 : 0},
                                     new SqlParameter("@OPERATORID", SqlDbType.Int) {Value = op_id},
                                     new SqlParameter("@UP", SqlDbType.NVarChar, 4000) {Value = Up},
                                     new SqlParameter("@DOWN", SqlDbType.NVarChar, 4000) {Value = Down}
                                 };
            DataProvider.ExecuteNonQuery("NET2_UpdateCustomDays", parameters);
            return (1 == 1);
        }
        #endregion API Functions

        #region Getters XML

        /// <summary>
        /// Obtains the list of custom days from THolidays
        /// </summary>
        /// <returns>The list of custom days as XML</returns>
        public static string ViewCustomDays()
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.AxisEnrolment, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyAxisEnrolment.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.AxisEnrolment.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            return DataProvider.ObtainXmlFromDatabase("NET2_ViewHolidays");
        }

        /// <summary>
        /// Checks if the custom days table has reached maximum capacity
        /// </summary>
        /// <param name="numberToAdd">The number to add to the total</param>
        /// <returns></returns>
        public static bool CustomDaysLimitReached(int numberToAdd)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.BioAdmin, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyBioAdmin.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.BioAdmin.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }
            return DataProvider.ExecuteScalar("select count(*) from tholidays where active != 0", -1) + numberToAdd > 170;
        }

        #endregion Getters

        #region Utility Functions

        /// <summary>
        /// Checks the userdata synchronisation options
        /// </summary>
        /// <returns></returns>
        private static bool SyncUsers()
        {
            return RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(@"SOFTWARE\Zalleren\Net2\Server\Options"), "SynchroniseUsers");
        }

        /// <summary>
        /// Builds the existing custom day XML (for update purposes)
        /// </summary>
        /// <param name="deletedDays">A list of days not to undelete</param>
        /// <returns></returns>
        private static string BuildExistingCustomDayXML(ICollection<int> deletedDays = null)
        {
            var sb = new StringBuilder();
            var selectString = String.Format("select holidayid, holidaydate, holidayname, active, dateadded, customdaytypeid, repeated from tholiday where (holidaydate > '{0}' or (repeated = 1 and active = 1) or (active = 1 and dateadded > '{0}')) order by holidayid", DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));

            // first, obtain the highest custom day id
            string id = (string)DataProvider.ExecuteScalar("select max(holidayid) from tholiday", typeof(string));
            maxHolidayId = (String.IsNullOrEmpty(id) ? 0 : Int32.Parse(id));

            using (DataSet ds = DataProvider.GetDataSet(selectString))
            {
                foreach (DataRow period in ds.Tables[0].Rows)
                {
                    int active = 1;
                    if (deletedDays != null)
                        if (deletedDays.Contains(Convert.ToInt32(period["holidayid"].ToString())))
                            active = 0;

                    string newString = String.Format(cXML, period["holidayid"], Convert.ToDateTime(period["holidaydate"].ToString()).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), SecurityElement.Escape(period["holidayname"].ToString()), active, 0, period["customdaytypeid"], period["repeated"]);
                    sb.Append(newString);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks if a custom day exists within the custom day table
        /// </summary>
        /// <param name="dte">The date to search for</param>
        /// <returns>Whether the day exists</returns>
        public static bool CustomDayExists(DateTime dte)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.Interfaces, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyInterfaces.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.Interfaces.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            using (DataSet ds = DataProvider.GetDataSet(String.Format("select holidaydate from tholidays where holidaydate = '{0}'", dte.ToString("yyyy-MM-dd"))))
                return ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Checks if a custom day exists within the custom day table
        /// </summary>
        /// <param name="stDate">The start date to search for</param>
        /// <param name="edDate">The end date to search for</param>
        /// <returns>Whether the custom day range exists</returns>
        public static bool CustomDayExists(DateTime stDate, DateTime edDate)
        {
            string strExecutingAssemblyName = Assembly.GetCallingAssembly().FullName;
            int executingAssemblyStringPosition = strExecutingAssemblyName.LastIndexOf(ProductInformation.InterfacesClient, StringComparison.Ordinal);
            if (!ProductInformation.CallingAssemblyInterfacesClient.Equals(strExecutingAssemblyName.Substring(executingAssemblyStringPosition + ProductInformation.InterfacesClient.Length)))
            {
                _logger.Error("Attempt to use API from un-authorised assembly");
                throw new AuthenticationException();
            }

            using (DataSet ds = DataProvider.GetDataSet(String.Format("select holidaydate from tholidays where holidaydate >= '{0}' and holidaydate <= '{1}'", stDate.ToString("yyyy-MM-dd HH:mm:ss"), edDate.ToString("yyyy-MM-dd HH:mm:ss"))))
                return ds.Tables[0].Rows.Count > 0;
        }

        #endregion Utility Functions
    }
}
