using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// The shared keys that sign the UDP messages to IO boards and air bridges. Distributed keys
    /// are the rows of AirBridgeSecurityKeys (ID, KeysPart1, ValidFromDate); a factory-new device
    /// holds the default key.
    /// </summary>
    public static class RemoteSharedKey
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The devices' factory default key (32 hex characters) is not in the source: zeros stand in
        /// for it.
        /// </summary>
        public const string DEFAULT_SHARED_KEY = "00000000000000000000000000000000";

        private static readonly object _lock = new object();
        private static string[] _cachedAllSharedKeys;

        /// <summary>The key messages are signed with unless a caller names another.</summary>
        public static string PreferedValue { get; set; } = DEFAULT_SHARED_KEY;

        /// <summary>ID of the newest distributed key; 0 when none has been distributed.</summary>
        public static int GetMaxSharedKeyID()
        {
            return DataProvider.ExecuteScalar("SELECT MAX(ID) FROM AirBridgeSecurityKeys");
        }

        /// <summary>The key with the given ID; null when there is no such key.</summary>
        public static string GetMaxSharedKey(int keyId)
        {
            DataTable keys = DataProvider.GetDataSet("SELECT KeysPart1 FROM AirBridgeSecurityKeys WHERE ID = @ID",
                new SqlParameter("@ID", SqlDbType.Int) { Value = keyId }).Tables[0];
            return keys.Rows.Count > 0 ? (string)keys.Rows[0]["KeysPart1"] : null;
        }

        /// <summary>
        /// Every distributed key, oldest first, then the default key; read once. While the
        /// database cannot be read, the default key alone is returned and nothing is kept.
        /// </summary>
        public static string[] CachedAllSharedKeys
        {
            get
            {
                lock (_lock)
                {
                    if (_cachedAllSharedKeys == null)
                    {
                        var keys = new List<string>();
                        try
                        {
                            foreach (DataRow row in DataProvider.GetDataSet("SELECT KeysPart1 FROM AirBridgeSecurityKeys ORDER BY ValidFromDate ASC").Tables[0].Rows)
                            {
                                keys.Add((string)row["KeysPart1"]);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Warn("Shared keys could not be read; using the default key", ex);
                            return new[] { DEFAULT_SHARED_KEY };
                        }
                        keys.Add(DEFAULT_SHARED_KEY);
                        _cachedAllSharedKeys = keys.ToArray();
                    }
                    return _cachedAllSharedKeys;
                }
            }
        }
    }
}
