/*
 * Asks the database, through the stored procedure admNet2ValidateAuxiliaryDevice, whether a
 * third-party device named by an identifier, a type code and a user token may be granted access,
 * and packs the answer into a DeviceAccessResult. The caller check runs first, then the three
 * parameters are built and the first returned table is read row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Zalleren.Net2.Utils;
using log4net;

namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Allows specific calls to 'untrusted' third party devices.
    /// </summary>
    static public partial class AuxiliaryDeviceManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Auxiliary device types.
        /// </summary>
        public enum  AuxiliaryDeviceTypes
        {
            /// <summary>
            /// This numeric value, 1, is what gets sent as the TinyInt deviceType parameter.
            /// </summary>
            ANPR = 1
        };

        /// <summary>
        /// This is how the DeviceAccessResult is returned from IsAuxiliaryDeviceAccessValid
        /// </summary>
        public struct DeviceAccessResult
        {
            public bool accessPermitted;
            /// <summary>
            /// Set only when accessPermitted is true; otherwise it keeps its default of 0.
            /// </summary>
            public UInt32 deviceSerialNo;
        }

        /// <summary>
        /// Checks whether a specific device is allowed access without a user token.
        /// </summary>
        /// <returns>DeviceAccessResult</returns>
        static public DeviceAccessResult IsAuxiliaryDeviceAccessValid(String deviceIdentifier, AuxiliaryDeviceTypes deviceType, String userToken)
        {
            CallingAssemblyValidator();

            // A default struct means access denied with serial 0, which is what is returned when
            // the table has no rows.
            DeviceAccessResult deviceResult = new DeviceAccessResult();

            List<SqlParameter> spList = new List<SqlParameter>();
            SqlParameter sp;

            string sqlString = "admNet2ValidateAuxiliaryDevice";

            sp = new SqlParameter("deviceIdentifier", System.Data.SqlDbType.NVarChar, 50);
            sp.Value = deviceIdentifier;
            spList.Add(sp);

            sp = new SqlParameter("deviceType", System.Data.SqlDbType.TinyInt);
            sp.Value = (ushort)deviceType;
            spList.Add(sp);

            sp = new SqlParameter("userToken", System.Data.SqlDbType.NVarChar, 36);
            sp.Value = userToken;
            spList.Add(sp);

            DataTableReader dtr = new DataTableReader(Zalleren.Net2.Utils.DataProvider.GetDataSet(sqlString, spList.ToArray()).Tables[0]);
            int ordinal = 0;

            // With several rows the last one decides access, but a serial read from an earlier
            // permitted row is not cleared.
            while (dtr.Read())
            {
                ordinal = dtr.GetOrdinal("AccessPermitted");
                deviceResult.accessPermitted = dtr.GetBoolean(ordinal);
                if (deviceResult.accessPermitted == true)
                {
                    ordinal = dtr.GetOrdinal("DeviceSerialNo");
                    // Read as a signed int and cast to uint; unchecked, a value of -1 becomes
                    // 4294967295.
                    deviceResult.deviceSerialNo = (uint)dtr.GetInt32(ordinal);
                }
            }
            return deviceResult;
        }
    }
}
