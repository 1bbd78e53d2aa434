#pragma warning disable 1591
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Xml.Linq;
using log4net;
using Zalleren.Net2.OemClientLibrary;
using Zalleren.Net2.Utils;

#endregion

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Every public member first checks the calling assembly and throws AuthenticationException
    /// before any database work. The private helpers for timezone actions do no such check and are
    /// reached only through UpdateTimezone.
    /// </summary>
    public static class AccessLevelManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extracts an '|' delimited list of individual access levels (specific readerID's and timezones) from an XML string.
        /// Upon finding the relevant query parameter data, it will be added to the parameterised query.
        /// </summary>
        /// <param name="userClassXml">XML Document containing UserClass Parameters.</param>
        /// <param name="newUserParams">Query parameters for a new user.</param>
        public static void ExtractIndividualAccessLevels(string userClassXml,
            List<SqlParameter> newUserParams)
        {
            StringReader reader = null;
            IndividualReaderAreasSet individualReaderAreasSet = null;
            StringBuilder strBuilder;
            string individualLevels;
            DataSet ds = new DataSet();
            // GetCallingAssembly has to be read here, in the public method itself. Moved into a
            // shared helper, it would return this assembly instead of the caller, and every caller
            // would pass or fail alike.
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            // Pre-exec

            // Load IndividualReaderAreas XmlData into a DataTable
            reader = new StringReader(userClassXml);
            // The DataSet supplies the row values, with column types inferred from the data. The
            // table name "IndividualReaderAreas" comes from the element name. The XDocument below
            // is used only to see whether that element exists and has children.
            ds.ReadXml(reader, XmlReadMode.InferTypedSchema);
            individualReaderAreasSet = new IndividualReaderAreasSet();

            // An empty namespace matches only elements with no namespace. In a namespaced document
            // no IndividualReaderAreas is found, and the result is null.
            XNamespace xmlNamespace = string.Empty;
            List<XElement> areaElements = XDocument.Parse(userClassXml)
                .Descendants(xmlNamespace + "IndividualReaderAreas")
                .Select(element => element)
                .ToList();

            // Three outcomes reach @IndividualLevels. No IndividualReaderAreas element gives null,
            // an element with child elements gives the list, and an element with no children gives
            // an empty string. "Absent" and "present but empty" stay distinct.
            if (!areaElements.Any())
            {
                individualLevels = null;
            }
            else if (areaElements.Descendants().Any())
            {
                // Do standard query processing
                DataTableReader tableReader = new DataTableReader(ds.Tables["IndividualReaderAreas"]);
                individualReaderAreasSet.IndividualReaderAreas.Load(tableReader);

                // Each row adds "AreaID:SelectedTimezoneID|", trailing bar included: areas 3 and 5
                // with timezones 1 and 2 give "3:1|5:2|".
                strBuilder = new StringBuilder();
                foreach (IndividualReaderAreasSet.IndividualReaderAreasRow row in individualReaderAreasSet.IndividualReaderAreas.Rows)
                    strBuilder.AppendFormat(@"{0}:{1}|", row.AreaID, row.SelectedTimezoneID);
                tableReader.Dispose();
                individualLevels = strBuilder.ToString();
            }
            else
            {
                individualLevels = string.Empty;
            }

            individualReaderAreasSet.Dispose();
            ds.Dispose();

            //
            // Processing Parameters - the processing required on any parameters to get them ready for the query
            //
            var accessLevelListParam = newUserParams.Find(t => t.ParameterName == "@IndividualLevels");
            // When the caller supplied no @IndividualLevels parameter, the list is worked out and
            // dropped. Size -1 makes the parameter nvarchar(max), so a long list is not cut.
            if (accessLevelListParam != null)
            {
                accessLevelListParam.SqlDbType = SqlDbType.NVarChar;
                accessLevelListParam.Size = -1;
                accessLevelListParam.Value = individualLevels;
            }
        }

        /// <summary>
        /// Extracts an '|' delimited list of access levels from an XML string.
        /// Upon finding the relevant query parameter data, it will be added to the parameterised query.
        /// </summary>
        /// <param name="userClassXml">XML Document containing UserClass Parameters.</param>
        /// <param name="newUserParams">Query parameters for a new user.</param>
        public static void ExtractAccessLevels(string userClassXml,
            List<SqlParameter> newUserParams)
        {
            StringReader reader = null;
            AccessLevelsSet accessLevelsSet = null;
            SqlParameter pAccessLevelList;
            AccessLevelsSet.AccessLevelDataTable accessLevelTbl;
            int accessLevel;
            StringBuilder strBuilder;
            string accessLevelList;
            DataSet ds = new DataSet();
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            // Pre-exec
            reader = new StringReader(userClassXml);
            ds.ReadXml(reader, XmlReadMode.InferTypedSchema);
            accessLevelsSet = new AccessLevelsSet();

            // Without an @AccessLevelID parameter, the id in the first row of the "AccessLevel"
            // table is placed first in the list. The XML must then contain at least one
            // AccessLevel row with an AccessLevelId, or this throws.
            if (newUserParams.Find(t => t.ParameterName == "@AccessLevelID") == null)
            {
                ds.Tables.Add(new AccessLevelsSet.AccessLevelDataTable());
                accessLevel = Convert.ToInt32(ds.Tables["AccessLevel"].Rows[0]["AccessLevelId"]);
                accessLevelTbl = accessLevelsSet.AccessLevel;
                accessLevelTbl.AddAccessLevelRow(accessLevel, "");
            }
            // After this call the caller's list never holds @AccessLevel, whether or not an access
            // level list is built.
            var paramToRemove = newUserParams.Find(t => t.ParameterName == "@AccessLevel");
            if (paramToRemove != null)
            {
                newUserParams.Remove(paramToRemove);
            }

            XNamespace xmlNamespace = string.Empty;
            List<XElement> accessLevelElements = XDocument.Parse(userClassXml)
                .Descendants(xmlNamespace + "AccessLevels")
                .Select(element => element)
                .ToList();

            // The same three outcomes as for individual levels: null, a list, or an empty string.
            // The id seeded above appears in the result only when AccessLevels has child elements;
            // otherwise it is discarded.
            if (!accessLevelElements.Any())
            {
                accessLevelList = null;
            }
            else if (accessLevelElements.Descendants().Any())
            {
                // Do standard query processing
                DataTableReader tableReader = new DataTableReader(ds.Tables["AccessLevels"]);
                accessLevelsSet.AccessLevel.Load(tableReader);

                // Each id is followed by "|": a seeded 4 followed by rows 2 and 7 gives "4|2|7|".
                strBuilder = new StringBuilder();
                foreach (AccessLevelsSet.AccessLevelRow row in accessLevelsSet.AccessLevel.Rows)
                    strBuilder.AppendFormat(@"{0}|", row.AccessLevelID);
                tableReader.Dispose();
                accessLevelList = strBuilder.ToString();
            }
            else
            {
                accessLevelList = string.Empty;
            }

            accessLevelsSet.Dispose();
            ds.Dispose();

            //
            // Processing Parameters - the processing required on any parameters to get them ready for the query
            //
            pAccessLevelList = newUserParams.Find(t => t.ParameterName == "@AccessLevelList");
            // With no @AccessLevelList parameter the built list is dropped. Size -1 makes it
            // nvarchar(max).
            if (pAccessLevelList != null)
            {
                pAccessLevelList.SqlDbType = SqlDbType.NVarChar;
                pAccessLevelList.Size = -1;
                pAccessLevelList.Value = accessLevelList;
            }
        }

        /// <summary>
        /// Returns an XML string containing information regarding all Access Levels.
        /// </summary>
        /// <returns>
        /// XML string containing table data.
        /// </returns>
        public static string ViewAccessLevels()
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMGetAccessLevelInfo");
        }
        
        /// <summary>
        /// Returns a bool to determine whether Advanced Permissions are enabled.
        /// </summary>
        /// <returns>True if advanced permissions are enabled, otherwise false.</returns>
        public static bool AdvancedPermissionsEnabled()
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            // Main executable body
            byte[] result = DataProvider.GetApplicationSetting("Application Options", "Access Control", "Enable Advanced Permissions");
            // A missing setting reads as false. Otherwise only the first byte counts, and any
            // non-zero value is true. An empty array throws here.
            return (result != null ? BitConverter.ToBoolean(result, 0) : false);
        }

        /// <summary>
        /// Validates a delimited list of Access Levels.
        /// </summary>
        /// <param name="accessLevelListCsv">Comma separated string of Access Level IDs.</param>
        /// <remarks>Delimiting characters are expected to have no spaces.</remarks>
        /// <returns>
        /// NULL if none are valid, otherwise returns the valid list.
        /// </returns>
        public static string ValidateAccessLevels(string accessLevelListCsv)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            //
            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            //
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            // Null or empty input returns an empty string, not null, and never reaches the
            // database.
            if (string.IsNullOrEmpty(accessLevelListCsv))
                return string.Empty;

            // Each comma-separated part must parse as an int, so "1,,2" or a trailing comma throws
            // FormatException. Duplicates are kept.
            List<int> accessLevels = accessLevelListCsv.Split(',').Select(int.Parse).ToList<int>();
            // "3,7" becomes <NETComment><AccessLevels><AccessLevel ID="3" /><AccessLevel ID="7"
            // /></AccessLevels></NETComment>, sent as one nvarchar value.
            XDocument xDoc = new XDocument(new XElement("NETComment", new XElement("AccessLevels")));
            foreach (int accessLevel in accessLevels)
                xDoc.Descendants("AccessLevels").First().Add(new XElement("AccessLevel", new XAttribute("ID", accessLevel)));

            SqlParameter[] sqlParams =
            {
                new SqlParameter("@XADAccessList", SqlDbType.NVarChar) {Value = xDoc.ToString()},
                new SqlParameter("@ValidList", SqlDbType.Int) {Direction = ParameterDirection.Output}
            };

            //
            // Main executable body
            //
            return DataProvider.ObtainXmlFromDatabase("spValidateXADAccessList", sqlParams);
        }

        public static string ViewUserIndividualAccessAdvancedPermissions(uint userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            // A user id of 0 goes out as a null Value rather than as 0. SqlClient then sends the
            // parameter as DEFAULT, so the procedure's own default for @UserID applies.
            sqlParams[0] = new SqlParameter(@"@UserID", SqlDbType.Int)
            { Value = userId == 0 ? (object)null : userId };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMGetUserIndividualAccessAdvancedPermissions", sqlParams);
        }

        /// <summary>
        /// Returns an XML string containing access level information (name and id).
        /// </summary>
        /// <param name="userId">Users id</param>
        /// <returns>
        /// XML String containing the users Access Levels.
        /// </returns>
        public static string ViewAccessLevels(uint userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            // A user id of 0 goes out as a null Value, so the procedure's default for @UserID
            // applies instead of 0.
            sqlParams[0] = new SqlParameter(@"@UserID", SqlDbType.Int)
            { Value = userId == 0 ? (object)null : userId };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMGetOperatorAccess", sqlParams);
        }

        public static string ViewUserAccessLevelsAdvancedPermissions(uint userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            // A user id of 0 goes out as a null Value, so the procedure's default for @UserID
            // applies instead of 0.
            sqlParams[0] = new SqlParameter(@"@UserID", SqlDbType.Int)
            { Value = userId == 0 ? (object)null : userId };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMGetUserAccessLevelAdvancedPermissions", sqlParams);
        }

        public static string ViewAccessLevelDetail(uint accessLevelId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            // Unlike the user id lookups, an id of 0 is sent as the number 0.
            sqlParams[0] = new SqlParameter(@"@accessLevelId", SqlDbType.Int) { Value = accessLevelId };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMGetAccessLevel", sqlParams);

        }

        /// <summary>
        /// Adds a new access level.
        /// </summary>
        /// <param name="accessLevelName">Name of the new access level.</param>
        /// <param name="timezoneList">List of timezones.</param>
        /// <param name="userId">Current operator user id.</param>
        public static bool AddAccessLevel(string accessLevelName, string timezoneList, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[3];
            // Because Size is set, a name longer than 30 characters is cut to 30 when sent. The
            // timezone list, at size -1, has no such limit.
            sqlParams[0] = new SqlParameter("@AccessLevelName", SqlDbType.NVarChar, 30)
              { Value = accessLevelName };
            sqlParams[1] = new SqlParameter("@TimezoneList", SqlDbType.NVarChar, -1)
              { Value = timezoneList };
            sqlParams[2] = new SqlParameter("@UserId", SqlDbType.Int)
              { Value = userId };

            DataProvider.ExecuteNonQuery("spOEMAddAccessLevel", sqlParams);
            // True is returned on every path that returns; a failure can show up only as an
            // exception.
            return true;
        }

        /// <summary>
        /// Updates details of already existing access level.
        /// </summary>
        /// <param name="accessLevelId">Id of the access level.</param>
        /// <param name="accessLevelName">Name of the new access level.</param>
        /// <param name="timezoneList">List of timezones.</param>
        /// <param name="userId">Current operator user id.</param>
        public static bool UpdateAccessLevel(uint accessLevelId, string accessLevelName, string timezoneList, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter sqlParam;
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            // A null or empty name or timezone list leaves that parameter out of the call, so an
            // empty string cannot be used to clear either one here.
            if (!string.IsNullOrEmpty(accessLevelName))
            {
                sqlParam = new SqlParameter("@AccessLevelName", SqlDbType.NVarChar, 30)
                  { Value = accessLevelName };
                sqlParams.Add(sqlParam);
            }
            if (!string.IsNullOrEmpty(timezoneList))
            {
                sqlParam = new SqlParameter("@TimezoneList", SqlDbType.NVarChar, -1)
                  { Value = timezoneList };
                sqlParams.Add(sqlParam);
            }
            sqlParam = new SqlParameter("@AccessLevelId", SqlDbType.Int)
              { Value = accessLevelId };
            sqlParams.Add(sqlParam);
            sqlParam = new SqlParameter("@UserId", SqlDbType.Int)
              { Value = userId };
            sqlParams.Add(sqlParam);

            DataProvider.ExecuteNonQuery("spOEMUpdateAccessLevel", sqlParams.ToArray());
            return true;
        }

        /// <summary>
        /// Deletes an access level.
        /// </summary>
        /// <param name="accessLevelId">Id of the access level.</param>
        /// <param name="userId">Current operator user id.</param>
        public static bool DeleteAccessLevel(uint accessLevelId, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[2];
            sqlParams[0] = new SqlParameter("@accessLevelId", SqlDbType.Int) { Value = accessLevelId };
            sqlParams[1] = new SqlParameter("@UserId", SqlDbType.Int) { Value = userId };

            DataProvider.ExecuteNonQuery("spOEMDeleteAccessLevel", sqlParams);
            return true;
        }

        /// <summary>
        /// Returns an XML string containing all defined timezones
        /// </summary>
        /// <param name="tzOnly">Gets timezones only</param>
        /// <returns>
        /// XML string containing table data.
        /// </returns>
        public static string ViewTimezones(bool tzOnly)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = new SqlParameter("@TimezoneOnly", SqlDbType.Bit) { Value = tzOnly };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMListAllTimeZones", sqlParams);
        }

        /// <summary>
        /// Returns an XML string containing all timezone definition for the selected timezone
        /// </summary>
        /// <param name="timeZoneId">Timezone identification</param>
        /// <returns>
        /// XML string containing table data.
        /// </returns>
        public static string ViewTimezones(int timeZoneId, bool tzOnly)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[2];
            sqlParams[0] = new SqlParameter("@TimeZoneID", SqlDbType.Int) { Value = timeZoneId };
            sqlParams[1] = new SqlParameter("@TimezoneOnly", SqlDbType.Bit) { Value = tzOnly };

            // Main executable body
            return DataProvider.ObtainXmlFromDatabase("spOEMCheckTimeZone", sqlParams);
        }

        /// <summary>
        /// Adds a new timezone.
        /// </summary>
        /// <param name="newTimezoneName">Name of the new timezone.</param>
        /// <param name="timeslotDefinition">Timezone definition.</param>
        /// <param name="userId">Current operator user id.</param>
        public static void AddTimezone(string newTimezoneName, string timeslotDefinition, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter[] sqlParams = new SqlParameter[3];
            sqlParams[0] = new SqlParameter("@TimezoneName", SqlDbType.NVarChar, 30)
              { Value = newTimezoneName };
            // Because Size is set, a definition longer than 168 characters is cut to 168 when
            // sent.
            sqlParams[1] = new SqlParameter("@TimeslotDefinition", SqlDbType.NVarChar, 168)
              { Value = timeslotDefinition };
            sqlParams[2] = new SqlParameter("@UserId", SqlDbType.Int)
              { Value = userId };

            DataProvider.ExecuteNonQuery("spOEMAddTimezone", sqlParams);
        }

        /// <summary>
        /// Updates details of already existing timezone.
        /// </summary>
        /// <param name="timezoneId">Id of the timezone.</param>
        /// <param name="newTimezoneName">New name of an existing timezone.</param>
        /// <param name="timeslotDefinition">Timezone definition.</param>
        /// <param name="userId">Current operator user id.</param>
        public static void UpdateTimezone(int timezoneId, string newTimezoneName, string timeslotDefinition, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            SqlParameter sqlParam;
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            // The name is left out when null or empty, but the timeslot definition only when null,
            // so an empty definition is passed through.
            if (!string.IsNullOrEmpty(newTimezoneName))
            {
                sqlParam = new SqlParameter("@TimezoneName", SqlDbType.NVarChar, 30)
                  { Value = newTimezoneName };
                sqlParams.Add(sqlParam);
            }
            if (timeslotDefinition != null)
            {
                sqlParam = new SqlParameter("@TimeslotDefinition", SqlDbType.NVarChar, 168)
                  { Value = timeslotDefinition };
                sqlParams.Add(sqlParam);
            }
            sqlParam = new SqlParameter("@TimezoneId", SqlDbType.Int)
              { Value = timezoneId };
            sqlParams.Add(sqlParam);
            sqlParam = new SqlParameter("@UserId", SqlDbType.Int)
              { Value = userId };
            sqlParams.Add(sqlParam);

            DataProvider.ExecuteNonQuery("spOEMUpdateTimezone", sqlParams.ToArray());

            // Runs only after the update returns, so the rules using this timezone are requeued
            // after the change is saved. If the update throws, their queued actions stay as they
            // were.
            UpdateActions(timezoneId);
        }

        /// <summary>
        /// Deletes an timezone.
        /// </summary>
        /// <param name="timezoneId">Id of the timezone.</param>
        /// <param name="userId">Current operator user id.</param>
        public static void DeleteTimezone(int timezoneId, int userId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }
            SqlParameter[] sqlParams = new SqlParameter[2];
            sqlParams[0] = new SqlParameter("@TimeZoneID", SqlDbType.Int) { Value = timezoneId };
            sqlParams[1] = new SqlParameter("@UserId", SqlDbType.Int) { Value = userId };

            DataProvider.ExecuteNonQuery("spOEMDeleteTimezone", sqlParams);
        }

        public static int AddCustomOperatorTemplate(string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            int customTemplateId = 0;

            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }
            _logger.InfoFormat("Creating new custom operator template '{0}'. Processing...", templateName);

            SqlParameter[] sqlParams = new SqlParameter[5];
            sqlParams[0] = new SqlParameter("@TemplateName", SqlDbType.NVarChar, 30) { Value = templateName };
            sqlParams[1] = new SqlParameter("@DepartmentList", SqlDbType.NVarChar, -1) { Value = departmentList };
            sqlParams[2] = new SqlParameter("@AccessLevelList", SqlDbType.NVarChar, -1) { Value = accessLevelList };
            // The Bit parameter receives 1 or 0 from showEvents.
            sqlParams[3] = new SqlParameter("@Events", SqlDbType.Bit) { Value = showEvents ? 1 : 0 };
            sqlParams[4] = new SqlParameter("@TemplateId", SqlDbType.Int) { Direction = ParameterDirection.Output };

            // The command is built here so that the output value of @TemplateId can be read from
            // its Parameters after ExecuteNonQuery.
            using (SqlConnection con = new SqlConnection(DataProvider.ConnectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("spOEMAddOperatorTemplate", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddRange(sqlParams);

                    cmd.ExecuteNonQuery();
                    // If the procedure leaves @TemplateId unset, its Value is DBNull and this cast
                    // throws.
                    customTemplateId = (int)cmd.Parameters["@TemplateId"].Value;
                }
            }

            return customTemplateId;
        }

        public static bool DeleteCustomOperatorTemplate(int templateId)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            _logger.InfoFormat("Deleting custom operator template Id {0}. Processing...", templateId);

            SqlParameter[] sqlParams = new SqlParameter[1];
            sqlParams[0] = new SqlParameter("@TemplateId", SqlDbType.Int) { Value = templateId };

            DataProvider.ExecuteNonQuery("spOEMDeleteOperatorTemplate", sqlParams);

            return true;
        }

        public static bool UpdateCustomOperatorTemplate(int templateId, string templateName, string departmentList, string accessLevelList, bool showEvents)
        {
            string assemblyName = Assembly.GetCallingAssembly().FullName;
            int index = assemblyName.LastIndexOf(", Version=", StringComparison.Ordinal);

            // Authentication - are we allowed to access this method
            // You need to define the constant THIS_ASSEMBLY_NAME in Properties.Settings to be the same as
            // the assembly name defined in this assembly's AssemblyInfo.cs
            if (!Properties.Settings.Default.THIS_ASSEMBLY_NAME.Equals(assemblyName.Substring(index + @", Version=".Length)))
            {
                _logger.Error("Rejecting request, assembly not authenticated");
                throw new AuthenticationException();
            }

            _logger.InfoFormat("Updating custom operator template '{0}'. Processing...", templateName);

            SqlParameter[] sqlParams = new SqlParameter[5];
            sqlParams[0] = new SqlParameter("@TemplateId", SqlDbType.Int) { Value = templateId };
            sqlParams[1] = new SqlParameter("@TemplateName", SqlDbType.NVarChar, 30) { Value = templateName };
            sqlParams[2] = new SqlParameter("@DepartmentList", SqlDbType.NVarChar, -1) { Value = departmentList };
            sqlParams[3] = new SqlParameter("@AccessLevelList", SqlDbType.NVarChar, -1) { Value = accessLevelList };
            sqlParams[4] = new SqlParameter("@Events", SqlDbType.Bit) { Value = showEvents ? 1 : 0 };

            DataProvider.ExecuteNonQuery("spOEMUpdateOperatorTemplate", sqlParams);

            return true;
        }

        /// <summary>
        /// Returns the earliest DayInstance date on or after today with the given day type. Only
        /// the date part of now reaches the query, so a matching date today counts.
        /// DateTime.MinValue, not null, stands for "none found", and callers compare against it.
        /// </summary>
        private static DateTime? GetNextPublicHoliday(DateTime now, int customDayTypeID = 0)
        {
            DataTable dt = DataProvider.GetDataSet($@"
                SELECT Min([Date]) as Holiday
                FROM DayInstance
                WHERE [Date] >= '{now.BeginningOfDay().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}' 
                    and DayType = {customDayTypeID}").Tables[0];

            return dt.Rows.Count == 0 || dt.Rows[0].IsNull("Holiday") ? DateTime.MinValue : dt.Rows[0].Field<DateTime>("Holiday");
        }

        /// <summary>
        /// Compares year, month and day only, so the time of day in date is ignored. Any day type
        /// above 0 counts as a holiday.
        /// </summary>
        private static bool isPublicHoliday(DateTime date) => DataProvider.GetDataSet($@"
                select top 1 * From DayInstance
                Where Year([Date]) = {date.Year} 
	                and Month([Date]) = {date.Month} 
	                and Day([Date]) = {date.Day} 
                    and DayType > 0
                ").Tables[0].Rows.Count > 0;

        /// <summary>
        /// Recalculates the queued actions of every enabled rule that uses this timezone. Disabled
        /// rules keep whatever actions they already have.
        /// </summary>
        private static void UpdateActions(int timezoneID)
        {
            DataTable dt = DataProvider.GetDataSet($@"
                Select * from TimeZoneRule 
                Where TimeZoneID = {timezoneID} and Enabled = 1 ").Tables[0];

            foreach (DataRow row in dt.Rows)
            {
                ApplyTimeZoneActions(row.Field<int>("TimeZoneRuleID"), row.Field<int>("TimeZoneRuleTypeID"));
            }
        }

        /// <summary>
        /// Rebuilds the queued actions of one rule. Every action inserted here carries
        /// ActionStatus.RuleLoadDefault, and the first step deletes exactly those for this rule.
        /// Calling it again therefore replaces the rule's actions instead of adding a second copy.
        /// Plan rows that yield no date, or a time not later than now, queue nothing.
        /// </summary>
        private static void ApplyTimeZoneActions(int RuleID, int ruleType)
        {
            short Weekday;
            DateTime runOnce, dt;

            // Delete all previous actions for this rule id
            DataProvider.ExecuteNonQuery($@"
                            DELETE FROM TimeZoneAction
                            WHERE TimeZoneActionTypeID = {(short)Constants.ActionStatus.RuleLoadDefault} 
                                AND TimeZoneRuleID = {RuleID}");

            // Grab the schedule
            DataTable dtSchedule = DataProvider.GetDataSet($"Select * from TimeZoneScheduleRule Where TimeZonePlan_K = {RuleID} and TimeZonePlanType = {(byte)Constants.TimeZonePlanType.Scheduled}").Tables[0];
            // Rows[0] requires at least one scheduled TimeZoneScheduleRule row for the rule. With
            // none, this throws after the old actions have already been deleted and before
            // anything new is inserted.
            string retryTime = dtSchedule.Rows[0].Field<string>("RetryTime");
            bool isPlanOnce = (ruleType == Constants.TimeZoneRuleType.Planned);
            // Planned rules read their times from TimeZonePlannedRule and every other rule type
            // from TimeZoneScheduledRule. Both are read for DayType and SchedTime.
            string planType = (isPlanOnce ? "TimeZonePlannedRule" : "TimeZoneScheduledRule");

            // Get the plan once/scheduled rules and work out the next runtime
            foreach (DataRow row in DataProvider.GetDataSet(@"
                                            Select * from " + planType + @"
                                            Where TimeZonePlan_K = " + retryTime).Tables[0].Rows)
            {
                // DayType selects the branch below. 1 to 7 is a day of the week, 0 is the next
                // DayInstance of type 0, and any other value is looked up as that day type in
                // DayInstance. Field<short> needs the column to come back as smallint.
                Weekday = row.Field<short>("DayType");
                dt = row.Field<DateTime>("SchedTime");

                // 1 maps to Sunday because DayOfWeek counts Sunday as 0, so 2 is Monday and 7 is
                // Saturday.
                if (Weekday > 0 && Weekday <= 7)
                {
                    // Weekday
                    runOnce = GetNextWeekday(DateTime.Today, (DayOfWeek)(Weekday - 1));
                    // Keeps the date found above and takes only hour, minute and second from
                    // SchedTime; the date part of SchedTime is ignored.
                    runOnce = DateTime.Parse(string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", runOnce.Year, runOnce.Month, runOnce.Day, dt.Hour, dt.Minute, dt.Second), CultureInfo.InvariantCulture);
                    if (runOnce < DateTime.Now)
                        runOnce = runOnce.AddDays(7);

                    // Steps forward one day at a time past any run of consecutive holiday dates,
                    // so a weekday rule never lands on a date with a DayType above 0.
                    while (isPublicHoliday(runOnce))
                        runOnce = runOnce.AddDays(1);
                }
                else if (Weekday == 0)
                {
                    // Check for next available float
                    DateTime? holiDate = GetNextPublicHoliday(DateTime.Now, 0);
                    // DateTime.MinValue from the lookup means no matching day exists, and this
                    // plan row is skipped.
                    runOnce = holiDate.Value;
                    if (runOnce == DateTime.MinValue)
                        continue;
                    // As for weekdays, the date comes from the lookup and the time of day from
                    // SchedTime.
                    runOnce = DateTime.Parse(string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", runOnce.Year, runOnce.Month, runOnce.Day, dt.Hour, dt.Minute, dt.Second), CultureInfo.InvariantCulture);
                }
                else                        //holidays
                {
                    //Check for next public holiday
                    DateTime? picDate = GetNextPublicHoliday(DateTime.Now, Weekday);
                    // Negative DayType values also land in this branch and are looked up as that
                    // day type.
                    runOnce = picDate.Value;
                    if (runOnce == DateTime.MinValue)
                        continue;
                    runOnce = DateTime.Parse(string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", runOnce.Year, runOnce.Month, runOnce.Day, dt.Hour, dt.Minute, dt.Second), CultureInfo.InvariantCulture);
                }

                //However we found it assess whether it's a "future" dt
                if (runOnce > DateTime.Now)
                {
                    // Counted from 1900-01-01: no re-run for this row, or a week for a weekday.
                    DateTime ReRunTime = (Weekday <= 0 || Weekday >= 7)
                        ? new DateTime(1900, 1, 1)
                        : new DateTime(1900, 1, 1).AddDays(7);

                    // Insert it into the time zone actions list.
                    SqlParameter[] sqlParams = new SqlParameter[9]
                    {
                        new SqlParameter("@ActionStatusID", SqlDbType.SmallInt)
                          { Value = (short)Constants.ActionStatus.RuleLoadDefault },
                        new SqlParameter("@ActionTypeId", SqlDbType.Int)
                           { Value = (byte)Constants.TimeZoneAction.UpdateTimeZone },
                        new SqlParameter("@NextActionTime", SqlDbType.DateTime)
                           { Value = runOnce },
                        new SqlParameter("@DeleteLaterTime", SqlDbType.DateTime)
                           { Value = runOnce.AddSeconds(1) },
                        new SqlParameter("@ReRunTime", SqlDbType.DateTime)
                           { Value = ReRunTime},
                        new SqlParameter("@ApplicationId", SqlDbType.Int)
                           { Value = 0},
                        new SqlParameter("@TimeZoneRuleID", SqlDbType.Int)
                            { Value = RuleID},
                        new SqlParameter("@CommandLine", SqlDbType.NVarChar)
                            { Value = $"spOEMChangeTimezone {RuleID}"},
                        new SqlParameter("@Active", SqlDbType.Bit)
                           { Value = 0}
                    };

                    // The @ names in the statement are matched to sqlParams by name, so their
                    // order in the array does not matter. DeleteLaterTime is always one second
                    // after NextActionTime.
                    DataProvider.ExecuteNonQuery(@"
                        INSERT INTO TimeZoneAction (
                            ActionStatusID,
                            ActionTypeID,
                            NextActionTime,
                            DeleteLaterTime,
                            ReRuntime,
                            ApplicationID,
                            TimeZoneRuleID,
                            CommandLine,
                            Active
                        ) VALUES (
                            @ActionStatusID,
                            @ActionTypeID,
                            @NextActionTime,
                            @DeleteLaterTime,
                            @ReRunTime,
                            @ApplicationID,
                            @TimeZoneRuleID,
                            @CommandLine,
                            @Active);
                    ", sqlParams);
                }
            }
        }

        /// <summary>
        /// Returns start itself when it already falls on day. Example: start on a Wednesday (3) and
        /// day Monday (1) gives (1 - 3 + 7) % 7 = 5, so five days later.
        /// </summary>
        private static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
        {
            // The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
            int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
            return start.AddDays(daysToAdd);
        }
    }
}
