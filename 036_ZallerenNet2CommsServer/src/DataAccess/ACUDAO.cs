using log4net;
using Zalleren.Net2.CommsServer.DealerServices;
using Zalleren.Net2.Language;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Zalleren.Net2.CommsServer.DataAccess
{
    internal static class ACUDAO
    {
        
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly object _lock = new object();

        private const string _NSP_ADD_ACU2_TEMPLATE = @"exec nsp_AddACU2 @Address = {0}, @Version = {1}, @Type = {2}, @Comport = {3}, @AcuName = '{4}', @ReaderName1 = '{5}', @ReaderName2 = '{6}', @AreaName1 = '{7}', @AreaName2 = '{8}', @PsuName = '{9}', @TamperName = '{10}', @ExitButtonName = '{11}', @DoorContactName = '{12}', @AlarmOutputName = '{13}', @TimedDoorOpeningName = '{14}', @TimedOpeningRelay2Name = '{15}', @PollingSlot = {16}, @Revision = {17}";

        /// <summary>
        ///     Retrieves acus that are a part of another CommsChannel on the system.
        /// </summary>
        /// <param name="channelID"> The broken channel ID. This filters out acus that are not a part of this channel. </param>
        /// <returns></returns>
        internal static ACUs GetACUsFromOtherChannels(uint channelID)
        {
            const string SQL = @"SELECT [CommsChannel], [Normal], [Address], [Owned], [Type], [Version], [PollingSlot], [Last_Updated], [Changed], [Revision] FROM dbo.ACU WHERE CommsChannel <> {0}";

            ACUs acus = new ACUs();

            using (SqlConnection conn = new SqlConnection(Zalleren.Net2.Utils.DataProvider.ConnectionString))
            {
                conn.Open();

                using (SqlCommand cmd = new SqlCommand(String.Format(CultureInfo.InvariantCulture, SQL, channelID), conn))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            uint acuAddress = UInt32.Parse(reader["Address"].ToString());

                            // If several rows share an address, the last row read sets the values.
                            if (!acus.ContainsKey(acuAddress))
                                acus.Add(acuAddress, new ACU(acuAddress, false));

                            // ACUs found on other channels get no channel object here, because
                            // their channel is not the one passed in.
                            acus[acuAddress].CommsChannel = null;
                            acus[acuAddress].Type = UInt16.Parse(reader["Type"].ToString());
                            acus[acuAddress].Version = Int32.Parse(reader["Version"].ToString());
                            acus[acuAddress].PollingSlot = UInt32.Parse(reader["PollingSlot"].ToString());
                            acus[acuAddress].Revision = Int32.Parse(reader["Revision"].ToString());
                        }
                    }
                }
            }

            return acus;
        }

        /// <summary>
        /// Add an ACU type and associated inputs/outputs to the datbase table
        /// </summary>
        /// <param name="acu"></param>
        internal static void AddACUToDatabase(ACU acu)
        {
            _logger.InfoFormat("Adding ACU {0}.", acu.Address);

            // If no name is set, the address is padded to five digits, so address 12 becomes "Acu
            // 00012".
            var acuName = String.IsNullOrEmpty(acu.Name)
                              ? "Acu " + acu.Address.ToString(CultureInfo.InvariantCulture).PadLeft(5, '0')
                              : acu.Name;

            // Every value goes into the SQL text by String.Format, so the name strings must pass
            // through EscapeSqlLiteral first. The numbers use the invariant culture so they never
            // pick up a locale separator.
            String commandString = String.Format(
                CultureInfo.InvariantCulture,
                _NSP_ADD_ACU2_TEMPLATE,
                acu.Address,
                acu.Version,
                acu.Type,
                acu.CommsChannel != null ? acu.CommsChannel.ID : 0,
                EscapeSqlLiteral(acuName),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eReaderName0).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eReaderName1).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eReaderName0).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eReaderName1).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.ePsuName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eTamperName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eExitButtonName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eDoorContactName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eAlarmOutputName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", Lang.LoadString(ID_NAME.eTimedDoorOpeningName).Replace("%N ", ""))),
                EscapeSqlLiteral(acuName + String.Format(CultureInfo.InvariantCulture, " {0}", String.IsNullOrEmpty(Lang.LoadString(ID_NAME.eTimedOpeningRelay2Name)) ? "Button" : Lang.LoadString(ID_NAME.eTimedOpeningRelay2Name).Replace("%N ", ""))),
                acu.PollingSlot,
                acu.Revision);

            using (SqlConnection conn = new SqlConnection(Zalleren.Net2.Utils.DataProvider.ConnectionString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand(commandString, conn))
                {
                    // The lock only covers the execute step, so within this process only one
                    // nsp_AddACU2 call runs at a time. Opening the connection happens outside the
                    // lock.
                    lock (_lock)
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside its quoted literal, so "O'Neil"
            // becomes "O''Neil". A null value passes through, and String.Format then writes it as
            // an empty string.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Delete the ACU type from the database table
        /// </summary>
        /// <param name="acu"></param>
        /// <returns></returns>
        internal static void DeleteDatabaseRecord(ACU acu)
        {
            // The removal is queued rather than run now, so the row may still exist when this
            // method returns.
            string commandString = String.Format(CultureInfo.InvariantCulture, "exec nsp_RemoveACU @Address = {0}", acu.Address);
            //No need to check the return type
            PersistentSQLQueue.Instance.EnqueueExecuteNonQuery(commandString);
        }

        /// <summary>
        /// Set the database online status of the specified acu
        /// </summary>
        /// <param name="acuAddrs">The ACU address</param>
        /// <param name="online">Is the ACU online?</param>
        internal static bool SetOnlineStatus(uint acuAddrs, bool online)
        {
            //Update the Database
            string commandString = String.Format(CultureInfo.InvariantCulture, "UPDATE ACU SET Online = {0} WHERE Address = {1}", online ? "1" : "0", acuAddrs);
            // This returns true only when exactly one row was updated, so an unknown address gives
            // false.
            return Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(commandString) == 1;
        }

        /// <summary>
        /// Sync the database from the ACUInfo hash table. We need this so we don't hang the comms server
        /// </summary>
        /// <param name="upd"></param>
        internal static void UpdateDatabaseRecord(ACU acu)
        {
            SqlParameter[] param = new SqlParameter[] 
            {                    
                new SqlParameter("@Address", SqlDbType.Int)          { Value = acu.Address },
                new SqlParameter("@Online", SqlDbType.Bit)           { Value = acu.Online },
                new SqlParameter("@Type", SqlDbType.Int)             { Value = acu.Type },
                new SqlParameter("@CommsChannel", SqlDbType.Int)     { Value = acu.CommsChannel != null ? acu.CommsChannel.ID : 0 },
                new SqlParameter("@Status", SqlDbType.Int)           { Value = acu.Status },
                new SqlParameter("@Version", SqlDbType.Int)          { Value = acu.Version },
                new SqlParameter("@Revision", SqlDbType.SmallInt)    { Value = acu.Revision.GetValueOrDefault(3) }
            };

            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery("UPDATE ACU SET Online=@Online, Type=@Type, CommsChannel=@CommsChannel, Status=@Status, Version=@Version, Revision=@Revision WHERE Address=@Address", param);
        }

        /// <summary>
        /// Obtains a readers current operating mode from the database.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="subaddr"></param>
        /// <param name="evtDate"></param>
        /// <returns></returns>
        public static int CurrentReaderOperatingMode(int addr, int subaddr, DateTime evtDate)
        {
            int mode = 0;

            using (SqlConnection cn = new SqlConnection(Zalleren.Net2.Utils.DataProvider.ConnectionString))
            {
                cn.Open();

                SqlParameter[] Workingparamiters = new SqlParameter[]
                {
                    new SqlParameter("@ACUIndex", SqlDbType.Int ) { Value = addr },
                    new SqlParameter("@SubIndex", SqlDbType.Int ) { Value = subaddr },                    
                    new SqlParameter("@EvtDate", SqlDbType.DateTime ) { Value = evtDate },
                    new SqlParameter("@ReaderMode", SqlDbType.Int) { Direction = ParameterDirection.Output }
                };

                using (SqlCommand cmd = new SqlCommand("dbo.[nsp_GetCurrentReaderOperatingMode]", cn) { CommandType = CommandType.StoredProcedure })
                {
                    cmd.Parameters.AddRange(Workingparamiters);
                    // The output parameter is only filled in once the reader is closed, so Close
                    // must run before @ReaderMode is read.
                    using (SqlDataReader rTmp = cmd.ExecuteReader())
                    {
                        rTmp.Close();
                        // If the procedure leaves @ReaderMode as DBNull, Convert.ToInt32 returns
                        // 0.
                        mode = Convert.ToInt32(cmd.Parameters["@ReaderMode"].Value);
                    }
                    cn.Close();
                }
            }

            return mode;
        }

        /// <summary>
        /// Determines if a fire alarm auto reset event has taken place previously on this ACU.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        internal static bool HasFireAlarmAutoReset(int address)
        {
            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@ACUIndex", SqlDbType.Int ) { Value = address }
            };

            // Only a scalar result of exactly 1 counts as a previous reset.
            return Zalleren.Net2.Utils.DataProvider.ExecuteScalar("nsp_HasFireAlarmAutoReset", param) == 1;
        }
        /// <summary>
        /// 	Determine if this ACU has previously had a fire alarm auto reset event.
        /// </summary>
        /// <param name="acu"> ACU object.</param>
        /// <returns> if the acu has had previously an auto reset has previously occured.</returns>
        internal static bool HasFireAlarmAutoReset(ACU acu)
        {
            return HasFireAlarmAutoReset((int)acu.Address);
        }

        /// <summary>
        /// Issue a fire alarm auto reset.
        /// </summary>
        /// <param name="address">The ACU address.</param>
        /// <param name="forceReset"> Force the Fire Alarm Auto Reset, even if there has not been any previous reset events.</param>
        /// <returns></returns>
        internal static int FireAlarmAutoReset(int address, bool forceReset = false)
        {
            SqlParameter[] param = new SqlParameter[] 
            {
                new SqlParameter("@ACUIndex", SqlDbType.Int ) { Value = address },
                new SqlParameter("@ForceReset", SqlDbType.Bit ) { Value = forceReset }
            };

            // Return the number of successful auto reset events.
            return Zalleren.Net2.Utils.DataProvider.ExecuteScalar("fireAlarmAutoReset", param);
        }

        /// <summary>
        /// Issue a fire alarm auto reset of this acu, without forcing it.
        /// </summary>
        /// <param name="acu"></param>
        /// <returns></returns>
        internal static int FireAlarmAutoReset(ACU acu)
        {
            return FireAlarmAutoReset((int)acu.Address, false);
        }

        /// <summary>
        /// Mark All USBACUS offline between startups.
        /// </summary>
        internal static void MarkUSBACUSOffline()
        {
            // This runs the stored procedure with no arguments.
            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "EXEC nsp_MarkUSBACUSOffline"));
        }

        /// <summary>
        /// Mark USBACUS offline between startups if their USB port have been disabled or enabled.
        /// </summary>
        internal static void MarkOrphanedACUSOffline(List<Int32> disabledPorts, List<Int32> enabledPorts)
        {
            // Mark disabled USGACUS offline if their ports have been disabled on the previous startup.
            // Message sent to Net2 stating offline.
            if (disabledPorts.Count > 0)
            {
                StringBuilder commaSeparatedPorts = new StringBuilder();
                // The loop joins every port but the last with ", ", and the last port is added
                // after it, so [3, 5] becomes "3, 5". The Count check above keeps the list from
                // being empty here.
                for (int i = 0; i < disabledPorts.Count - 1; i += 1)
                {
                    commaSeparatedPorts.Append(disabledPorts[i].ToString(CultureInfo.InvariantCulture));
                    commaSeparatedPorts.Append(", ");
                }
                commaSeparatedPorts.Append(disabledPorts[disabledPorts.Count - 1].ToString(CultureInfo.InvariantCulture));
                Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "UPDATE dbo.ACU SET Online = 0, PollingSlot = '3000' WHERE (CommsChannel IN (SELECT ID FROM dbo.CommsChannel WHERE (Port IN({0})))) AND (Type IN (4, 5, 7, 8, 16, 17, 29));",
                        commaSeparatedPorts));
            }

            // Mark USGACUS offline if their ports have been enabled on the previous startup.
            // Message sent to Net2 stating online but USB Data Disabled.
            if (enabledPorts.Count > 0)
            {
                // This builds the list the same way as the disabled-port list above.
                StringBuilder commaSeparatedPorts = new StringBuilder();
                for (int i = 0; i < enabledPorts.Count - 1; i += 1)
                {
                    commaSeparatedPorts.Append(enabledPorts[i].ToString(CultureInfo.InvariantCulture));
                    commaSeparatedPorts.Append(", ");
                }
                commaSeparatedPorts.Append(enabledPorts[enabledPorts.Count - 1].ToString(CultureInfo.InvariantCulture));
                Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "UPDATE dbo.ACU SET Online = 0, PollingSlot = '3000' WHERE (CommsChannel IN (SELECT ID FROM dbo.CommsChannel WHERE (Port IN({0})))) AND (Type = 29);",
                        commaSeparatedPorts));
            }
        }

        /// <summary>
        /// Retrieve the pending firmware update status of an ACU from the database.
        /// </summary>
        /// <param name="acuAddress"></param>
        /// <returns></returns>
        internal static FirmwareUpdateRequiredMode GetACUFirmwareUpdatePending(UInt32 acuAddress)
        {
            string selectStatement = String.Format(CultureInfo.InvariantCulture, "SELECT [FirmwareUpdatePending] FROM [ACU] WHERE Address = {0}", acuAddress);

            // A missing row gives the default of -1. Any value other than 1, including that -1,
            // counts as No.
            int pending = Zalleren.Net2.Utils.DataProvider.ExecuteScalar(selectStatement, -1);

            return pending == 1 ? FirmwareUpdateRequiredMode.Yes : FirmwareUpdateRequiredMode.No;
        }

        /// <summary>
        /// Set the pending firmware status of an ACU in the database.
        /// </summary>
        /// <param name="acu"></param>
        /// <param name="required"></param>
        internal static void SetACUFirmwareUpdatePending(UInt32 acuAddress, bool required)
        {
            // This message is logged when required is true, even though its text says False.
            if (required)
                _logger.InfoFormat("Firmware update status of ACU: {0} was successfully set to False.", acuAddress);

            // A bool is formatted as "True" or "False", and the column gets that text inside
            // quotes.
            string updateStatement = String.Format(CultureInfo.InvariantCulture, "UPDATE [ACU] SET [FirmwareUpdatePending] = '{1}' WHERE Address = {0}", acuAddress, required);

            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(updateStatement);
        }

        /// <summary>
        /// Sets the firwmware update mode in the DB for the connected USB ACU for the next reset/startup.
        /// </summary>
        /// <param name="acuAddrs"></param>
        /// <param name="firmwareUpdateMode">To FW or not to FW?</param>
        internal static void SetFirmwareUpdateMode(UInt32 acuAddrs, FirmwareUpdateMode firmwareUpdateMode)
        {
            // The enum is stored as its int value.
            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery(string.Format(CultureInfo.InvariantCulture, "UPDATE [dbo].[ACU] SET FirmwareUpdateMode={1} WHERE Address={0}", acuAddrs, (int)firmwareUpdateMode));
            _logger.InfoFormat("[StartupFirmwareUpdate] : acuAddress: {0}, firmwareUpdateMode: {1}", acuAddrs, firmwareUpdateMode);
        }

        internal static FirmwareUpdateMode GetFirmwareUpdateModeFromDB(ACU acu)
        {
            FirmwareUpdateMode ret = FirmwareUpdateMode.NotSet;
            _logger.Info("[StartupFirmwareUpdate]: Getting FW Update from DB");
            try
            {
                // A missing row gives -1, and that number is cast to the enum without any check.
                // If the read throws, the result stays NotSet.
                ret = (FirmwareUpdateMode)Zalleren.Net2.Utils.DataProvider.ExecuteScalar(string.Format(CultureInfo.InvariantCulture, "SELECT [FirmwareUpdateMode] from [dbo].[ACU] WHERE Address={0}", acu.Address), -1);
            }
            catch (Exception ex)
            {
                _logger.Error("[StartupFirmwareUpdate]: Exception getting the Firmware Update Mode from DB.", ex);
            }

            _logger.InfoFormat("[StartupFirmwareUpdate]: FirmwareUpdateMode from DB: {0}", ret);
            return ret;
        }

        internal static FirmwareUpdateMode GetFirmwareUpdateModeFromDBOriginal(ACU acu)
        {
            FirmwareUpdateMode ret = FirmwareUpdateMode.NotSet;
            _logger.Info("[StartupFirmwareUpdate]: Getting FW Update from DB - START.");
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(Zalleren.Net2.Utils.DataProvider.ConnectionString))
            {
                _logger.Info("[StartupFirmwareUpdate]: Opening Connection to DB. START.");
                conn.Open();
                _logger.Info("[StartupFirmwareUpdate]: Opening Connection to DB. END.");
                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(string.Format(CultureInfo.InvariantCulture, "SELECT [FirmwareUpdateMode] from [dbo].[ACU] WHERE Address={0}", acu.Address), conn))
                using (System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        // Only the first row is read, and a NULL column maps to NotSet.
                        ret = reader.IsDBNull(0) ? FirmwareUpdateMode.NotSet : (FirmwareUpdateMode)reader.GetInt32(0);
                    }
                }

                conn.Close();
            }
            _logger.Info("[StartupFirmwareUpdate]: Getting FW Update from DB - END.");
            return ret;
        }
        
        /// <summary>
        /// Looks up which channel this acu needs to be on, and assigns a polling slot to it.
        /// </summary>
        /// <param name="acu"></param>
        internal static void AssignPollingSlot(ACU acu)
        {
            int pollingSlot = 0;

            using (SqlConnection conn = new SqlConnection(Zalleren.Net2.Utils.DataProvider.ConnectionString))
            {
                conn.Open();

                //First we check if the polling slot was hard-coded in the hardware.
                object pollingSlotObj; 
                using (SqlCommand cmd = new SqlCommand(String.Format(CultureInfo.InvariantCulture, @"SELECT [PollingSlot] FROM [ACU] WHERE Address={0}", acu.Address), conn))
                    pollingSlotObj = cmd.ExecuteScalar();

                //If it was, then we make sure it's pre-0.1.2.9 polling address is zeroed.
                if (pollingSlotObj is Int32 && ((int)pollingSlotObj) > 1)
                {
                    using (SqlCommand cmd = new SqlCommand(String.Format(CultureInfo.InvariantCulture, @"UPDATE [ACU] SET [PollingSlot]=0 WHERE Address={0}", acu.Address), conn))
                        cmd.ExecuteScalar();
                }

                //Get the polling slot, if the user has been assigned one previously, in this channel.
                using (SqlCommand cmd = new SqlCommand(String.Format(CultureInfo.InvariantCulture, @"SELECT [PollingSlot] FROM [ACU] WHERE Address={0}", acu.Address), conn))
                    pollingSlotObj = cmd.ExecuteScalar();

                // Like the first read, this second check treats a missing row (null) or a
                // non-Int32 value the same as zero and falls through to slot assignment.
                if (pollingSlotObj is Int32 && ((int)pollingSlotObj) != 0)
                {
                    //The polling slot was already assigned last startup.
                    pollingSlot = (int)pollingSlotObj;

                    _logger.DebugFormat("Using stored acu polling slot {0} for: {1}", pollingSlot, acu.Address);
                }
                else
                {
                    //Find the next available slot on this channel
                    for (int tmpPollingSlot = 1; tmpPollingSlot <= 99; tmpPollingSlot += 1)
                    {
                        using (SqlCommand cmd = new SqlCommand(string.Format(CultureInfo.InvariantCulture, @"SELECT TOP 1 [PollingSlot] FROM [ACU] WHERE CommsChannel = {0} AND PollingSlot = {1}", acu.CommsChannel.ID, tmpPollingSlot), conn))
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                // PollingSlot was not taken on this channel.
                                pollingSlot = tmpPollingSlot;

                                _logger.DebugFormat("Assigning acu polling slot {0} for: {1}", pollingSlot, acu.Address);
                                break;
                            }
                        }
                    }
                    
                }
            }

            // The chosen slot is only set on the object here; nothing in this method writes it
            // back to the ACU table.
            acu.PollingSlot = (UInt32)pollingSlot;
        }

        #region Heartbeats
        public static void UpdateReaderConfig(uint acuAddr, int subAddr)
        {
            _logger.InfoFormat("Heartbeat:: sent readerconfig. ACUAddr: {0}, Subaddr: {1}", acuAddr, subAddr);

            int enableHBFlag;

            // This reads the first row of the table, so an ACU and sub-address with no ReaderInfo
            // row throw here.
            using (DataSet ds = GetReaderConfig(acuAddr, subAddr))
            using (DataTable tbl = ds.Tables[0])            
                enableHBFlag = Convert.ToInt32(tbl.Rows[0]["ConfigInFlash"].ToString());
            
            // The update only happens when ConfigInFlash is 0, so a reader config that is already
            // recorded is never overwritten.
            if (enableHBFlag != 0)
                return;

            SqlParameter[] parameters = new SqlParameter[] 
            {
                new SqlParameter("@ACUIndex", SqlDbType.Int) { Value = (int)acuAddr },
                new SqlParameter("@SubIndex", SqlDbType.Int) { Value = subAddr },
                new SqlParameter("@Name", SqlDbType.NVarChar, 1) { Value = "" },
                new SqlParameter("@ConfigInFlash", SqlDbType.Int) { Value = 2 }
            };

            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery("UPDATE dbo.ReaderInfo SET ConfigInFlash=@ConfigInFlash WHERE ACUIndex=@ACUIndex AND SubIndex=@SubIndex" , parameters);
        }

        public static void UpdateKeypadConfig(uint acuAddr, int subAddr)
        {
            _logger.InfoFormat("Heartbeat:: sent keypadconfig. ACUAddr: {0}, Subaddr: {1}", acuAddr, subAddr);

            int enableHBFlag;
            using (DataSet ds = GetReaderConfig(acuAddr, subAddr))
            using (DataTable tbl = ds.Tables[0])            
                enableHBFlag = Convert.ToInt32(tbl.Rows[0]["ConfigInFlash"].ToString());
            
            // The update and the paging action only happen when ConfigInFlash was 0.
            if (enableHBFlag != 0)
                return;

            SqlParameter[] parameters = new SqlParameter[] 
            {
                new SqlParameter("@ACUIndex", SqlDbType.Int) { Value = (int)acuAddr },
                new SqlParameter("@SubIndex", SqlDbType.Int) { Value = subAddr },
                new SqlParameter("@Name", SqlDbType.NVarChar, 1) { Value = "" },
                new SqlParameter("@ConfigInFlash", SqlDbType.Int) { Value = 1 }
            };

            Zalleren.Net2.Utils.DataProvider.ExecuteNonQuery("UPDATE dbo.ReaderInfo SET ConfigInFlash=@ConfigInFlash WHERE ACUIndex=@ACUIndex AND SubIndex=@SubIndex" , parameters);

            // The action is queued only after ConfigInFlash is set to 1, and with DeleteCurrent
            // set.
            ActionsManager mgr = new ActionsManager();
            mgr.AddAction(new Net2Action() { ActionType = ActionTypeEnum.eHubHRT_SetPagingTemplateAction, ActionPriority = ActionPriorityEnum.eActionPriorityLow, DeleteCurrent = true, AcuAddr = new List<UInt32> { acuAddr } });
        }

        private static DataSet GetReaderConfig(uint acuAddr, int subAddr)
        {
            const string GET_READER_CONFIG_SQL = @"SELECT ConfigInFlash FROM dbo.ReaderInfo WHERE ACUIndex = @ACUIndex and SubIndex = @SubIndex";
            SqlParameter[] parameters = new SqlParameter[] 
            {
                new SqlParameter("@ACUIndex", SqlDbType.Int) { Value = (int)acuAddr },
                new SqlParameter("@SubIndex", SqlDbType.Int) { Value = subAddr },
                new SqlParameter("@ConfigInFlash", SqlDbType.NVarChar, 1) { Value = "0" }
            };

            return Zalleren.Net2.Utils.DataProvider.GetDataSet(GET_READER_CONFIG_SQL, parameters);
        }
        #endregion
    }
}
