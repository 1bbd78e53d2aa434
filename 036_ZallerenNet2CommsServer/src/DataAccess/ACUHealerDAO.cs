/*
 * Repairs user records in the database for one controller, given its serial number and a card
 * number. It runs three stored procedures in a fixed order over one connection. The static lock
 * makes concurrent calls in this process run one at a time, so the steps of two calls never
 * interleave. Any exception, whether from opening the connection or from any procedure, is logged
 * and swallowed. Callers get no sign of failure, and the steps after a failing one do not run.
 */
using log4net;
using Zalleren.Net2.Utils;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Zalleren.Net2.CommsServer.DataAccess
{
    internal static class ACUHealerDAO
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly object _lock = new object();

        /// <summary>
        /// The serial number is sent as ARC_ID to every procedure. The card number is used only by
        /// the external keyswitch step.
        /// </summary>
        internal static void FixUserRecord(uint serialNumber, uint cardNumber)
        {
            // Both settings are read once, before the lock, so every step of one call sees the
            // same values even if the settings change while it waits.
            bool IsAlarmIntegrated = Settings.IsAlarmIntegrated;
            bool IsMultizoneAlarmsEnabled = Settings.IsMultizoneAlarmsEnabled;

            try
            {
                lock (_lock)
                {
                    using (SqlConnection sqlConnection = new SqlConnection(DataProvider.ConnectionString))
                    {
                        sqlConnection.Open();
                        // Update all the ARC/IO Board references
                        using (SqlCommand sqlCommand = new SqlCommand("net2_spFixUsersForARCRemoval", sqlConnection))
                        {
                            sqlCommand.CommandType = CommandType.StoredProcedure;
                            sqlCommand.Parameters.Add(new SqlParameter("ARC_ID", SqlDbType.Int));
                            sqlCommand.Parameters["ARC_ID"].Value = serialNumber;
                            sqlCommand.ExecuteNonQuery();
                        }
                        //  set the user permission bits for Ext Keyswitch to false
                        using (SqlCommand sqlCommand = new SqlCommand("net2_spFixUsersForExtKeyRemoval", sqlConnection))
                        {
                            sqlCommand.CommandType = CommandType.StoredProcedure;
                            sqlCommand.Parameters.Add(new SqlParameter("ARC_ID", SqlDbType.Int));
                            sqlCommand.Parameters.Add(new SqlParameter("CARDNO", SqlDbType.Int));
                            sqlCommand.Parameters.Add(new SqlParameter("EXTKEYEN_ACU", SqlDbType.Bit));
                            sqlCommand.Parameters.Add(new SqlParameter("ALARM", SqlDbType.Bit));
                            sqlCommand.Parameters["ARC_ID"].Value = serialNumber;
                            sqlCommand.Parameters["CARDNO"].Value = cardNumber;
                            // The alarm-integration setting goes to the EXTKEYEN_ACU bit and the
                            // multizone setting goes to ALARM.
                            sqlCommand.Parameters["EXTKEYEN_ACU"].Value = IsAlarmIntegrated;
                            sqlCommand.Parameters["ALARM"].Value = IsMultizoneAlarmsEnabled;
                            sqlCommand.ExecuteNonQuery();
                        }
                        // blank card numbers where they cause dupes
                        using (SqlCommand sqlCommand = new SqlCommand("net2_spFixUsersForDupeCards", sqlConnection))
                        {
                            sqlCommand.CommandType = CommandType.StoredProcedure;
                            sqlCommand.Parameters.Add(new SqlParameter("ARC_ID", SqlDbType.Int));
                            sqlCommand.Parameters.Add(new SqlParameter("FACILITY_CODE", SqlDbType.Int));
                            sqlCommand.Parameters["ARC_ID"].Value = serialNumber;
                            // The facility code is always passed as -1 in this step.
                            sqlCommand.Parameters["FACILITY_CODE"].Value = -1;
                            sqlCommand.ExecuteNonQuery();
                        }

                        sqlConnection.Close(); // This needs trapping in case the ARC has a db problem
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("SQLError in ACUHealerDAO.FixUserRecord: ", ex);
            }
        }
    }
}
