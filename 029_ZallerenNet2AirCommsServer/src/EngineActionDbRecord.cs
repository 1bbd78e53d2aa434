/*
 * Builds one scheduled engine action from the current row of a SqlDataReader and decides whether
 * it targets a single device, a bridge or no particular device. The target comes from
 * Net2ActionID, and AirBridgeSerialNo is read only when that column is null. A device already
 * registered in AirChannels is also treated as a bridge.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using log4net;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.AirCommsServer {
    public class EngineActionDbRecord {
        static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public int ActionId { get; private set; }

        public string ActionCommand { get; private set; }

        public int SerialNo { get; private set; }

        public ulong MacSerialAsLong { get; private set; }

        public DateTime? RunAt { get; private set; }

        public Boolean IsBridge { get; private set; }

        public Boolean IsGeneralisedCommand { get; private set; }

        public Boolean IsLongRunning { get; private set; }

        public Int32 AirBridgeSerialNo { get; private set; }

        /// <summary>
        /// As SqlDataReader does, this throws if a named column is missing or if ActionID or
        /// ActionCommand is NULL.
        /// </summary>
        public EngineActionDbRecord(SqlDataReader dr) {
            int ordinal = dr.GetOrdinal("ActionID");
            ActionId = dr.GetInt32(ordinal);
            ordinal = dr.GetOrdinal("ActionCommand");
            ActionCommand = dr.GetString(ordinal);
            _logger.DebugFormat("Action read from database: {0}", ActionCommand);
            // A plain, case-sensitive substring test on the command text.
            IsLongRunning = ActionCommand.Contains("TriggerEasyproxDiagnosis");
            ordinal = dr.GetOrdinal("Net2ActionID");
            if (!dr.IsDBNull(ordinal)) {
                SerialNo = dr.GetInt32(ordinal);
                // Convert.ToUInt32 throws OverflowException for a negative serial number.
                MacSerialAsLong = EUI64MAC.SerialNumberToMacAddress(System.Convert.ToUInt32(SerialNo));
            } else {
                ordinal = dr.GetOrdinal("AirBridgeSerialNo");
                if (!dr.IsDBNull(ordinal)) {
                    AirBridgeSerialNo = dr.GetInt32(ordinal);
                    IsBridge = true;
                }
            }
            ordinal = dr.GetOrdinal("RunAt");
            if (!dr.IsDBNull(ordinal))
                RunAt = dr.GetDateTime(ordinal);

            // This device has previously forwarded traffic, so even though it's not explicit we should treat it as a bridge
            if (!IsBridge) {
                // When both serial columns are NULL, MacSerialAsLong is still 0, so this looks up
                // key 0.
                IsBridge = AirChannels.Instance.ContainsKey(MacSerialAsLong);
            }
            // True for bridge rows and for rows with neither serial, and also when Net2ActionID
            // holds 0.
            IsGeneralisedCommand = (SerialNo == 0);
        }
    }
}
