/*
 * Keeps one process-wide copy of the site's activation details and moves it between memory and the
 * Net2 database through stored procedures. GetInstance hands out the single object.
 * PopulateActivationInfo replaces Details from the first row read, and UpdateDatabase,
 * UpdateSiteKey and UpdateInstallerKey write all of it or part of it back. Each database call
 * reads Net2Activation.Net2ConnectionString when it runs, so CreateConnectionString must run first
 * when the database is on a non-default host. Every path that assigns a whole details object
 * passes it through Blank, so writable string properties start out non-null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Activation
{
    /// <summary>
    /// The site's activation details, read from and written to the Net2 database (on
    /// Net2Activation's connection string, or DataProvider's own when none was made). One per process.
    /// </summary>
    public sealed class ActivationInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Guards the creation of _instance so that concurrent first calls to GetInstance still
        /// make only one object.
        /// </summary>
        private static readonly object _lockObject = new object();
        private static ActivationInfo _instance;
        private ActivationInfoVo _details = Blank(new ActivationInfoVo());

        private ActivationInfo()
        {
        }

        public static ActivationInfo GetInstance
        {
            get
            {
                lock (_lockObject)
                {
                    // The object is created on first use, and every read takes the lock, even
                    // after the instance exists.
                    return _instance ?? (_instance = new ActivationInfo());
                }
            }
        }

        /// <summary>Unset text fields read as empty strings, so callers can take their Length.</summary>
        public ActivationInfoVo Details
        {
            get { return _details; }
            // A null value becomes a fresh details object, so Details is never null. Blank then
            // turns its null string properties into empty strings.
            set { _details = Blank(value ?? new ActivationInfoVo()); }
        }

        /// <summary>
        /// Reads the details from the first row of Activation_GetActivationInfo: each column fills
        /// the property of its name. False when the database can't be read.
        /// </summary>
        public bool PopulateActivationInfo()
        {
            try
            {
                // Exceptions from the query are not caught in GetDataSet; the catch below turns
                // them into false.
                DataSet dataSet = GetDataSet("Activation_GetActivationInfo");
                // A missing data set, no table or an empty first table leaves Details as it was.
                if (dataSet == null || dataSet.Tables.Count < 1 || dataSet.Tables[0].Rows.Count < 1)
                {
                    _logger.Error("Could not read the activation information from the Net2 database.");
                    return false;
                }

                DataRow row = dataSet.Tables[0].Rows[0];
                var details = new ActivationInfoVo();
                // GetProperty matches names case-sensitively. A column with no public property of
                // that name, a read-only property or a NULL cell is skipped, and that property
                // keeps its default. For example, a NULL ProductKey reads as an empty string once
                // Blank runs.
                foreach (DataColumn column in row.Table.Columns)
                {
                    PropertyInfo property = typeof(ActivationInfoVo).GetProperty(column.ColumnName);
                    if (property != null && property.CanWrite && row[column] != DBNull.Value)
                    {
                        // The cell's type must be assignable to the property. Otherwise SetValue
                        // throws, the catch returns false and Details stays unchanged.
                        property.SetValue(details, row[column]);
                    }
                }
                // Assigned through the setter so Blank runs; only a row read without error
                // replaces the cached details.
                Details = details;
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                return false;
            }
        }

        /// <summary>Writes the consents, keys and installer details back to the database.</summary>
        public bool UpdateDatabase()
        {
            // Every value goes through Parameter, so nulls are sent as database NULL. The logo
            // parameter is typed VarBinary explicitly so it stays binary when its value is DBNull.
            // The result is Execute's, which is false on any exception, with the error logged.
            return Execute("Activation_UpdateActivationInfo",
                Parameter("@ProductKey", _details.ProductKey),
                Parameter("@ActivationKey", _details.ActivationKey),
                Parameter("@InstallerKey", _details.InstallerKey),
                Parameter("@DerivedSiteKey", _details.DerivedSiteKey),
                Parameter("@HasGivenDisclosureConsent", _details.HasGivenDisclosureConsent),
                Parameter("@DisplayInstallerDetails", _details.DisplayInstallerDetails),
                Parameter("@BuyTokenUrlReq", _details.BuyTokenUrlReq),
                Parameter("@InstallerDetail", _details.InstallerDetail),
                Parameter("@InstallerTelephone", _details.InstallerTelephone),
                Parameter("@InstallerEmail", _details.InstallerEmail),
                Parameter("@InstallerWebSiteUrl", _details.InstallerWebSiteUrl),
                Parameter("@InstallerBuyTokenUrl", _details.InstallerBuyTokenUrl),
                new SqlParameter("@InstallerLogo", SqlDbType.VarBinary) { Value = (object)_details.InstallerLogo ?? DBNull.Value });
        }

        /// <summary>Stores the derived site key; the cached one is set only when the database took it.</summary>
        public bool UpdateSiteKey(string siteKey)
        {
            // The cached key changes only after the procedure ran without an exception, so a
            // failed write leaves Details as it was.
            if (!Execute("Activation_UpdateSiteKey", Parameter("@DerivedSiteKey", siteKey)))
            {
                return false;
            }
            _details.DerivedSiteKey = siteKey;
            return true;
        }

        public bool UpdateInstallerKey(string installerKey)
        {
            // Unlike UpdateSiteKey, the cache is set before the write and stays set when Execute
            // returns false. Null is cached as an empty string but sent as database NULL.
            _details.InstallerKey = installerKey ?? string.Empty;
            return Execute("Activation_UpdateInstallerKey", Parameter("@InstallerKey", installerKey));
        }

        private static DataSet GetDataSet(string procedure, params SqlParameter[] parameters)
        {
            // The string is read on each call. An empty or null string selects DataProvider's
            // default-connection overload; otherwise the Net2 host's string is passed.
            string connectionString = Net2Activation.Net2ConnectionString;
            return string.IsNullOrEmpty(connectionString)
                ? DataProvider.GetDataSet(procedure, parameters)
                : DataProvider.GetDataSet(parameters, procedure, connectionString);
        }

        /// <summary>
        /// Uses the same connection choice as GetDataSet, but any exception is logged and turned
        /// into false, so callers see only success or failure.
        /// </summary>
        private static bool Execute(string procedure, params SqlParameter[] parameters)
        {
            try
            {
                string connectionString = Net2Activation.Net2ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    DataProvider.ExecuteNonQuery(parameters, procedure);
                }
                else
                {
                    DataProvider.ExecuteNonQuery(procedure, parameters, connectionString, 30);
                }
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
                return false;
            }
        }

        private static SqlParameter Parameter(string name, object value)
        {
            // Null becomes DBNull.Value, so the procedure receives SQL NULL rather than no
            // argument.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static ActivationInfoVo Blank(ActivationInfoVo details)
        {
            // Only public string properties that have a setter and currently hold null are
            // changed; values the caller set stay as they are.
            foreach (PropertyInfo property in typeof(ActivationInfoVo).GetProperties()
                .Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(details) == null))
            {
                property.SetValue(details, string.Empty);
            }
            return details;
        }
    }
}
