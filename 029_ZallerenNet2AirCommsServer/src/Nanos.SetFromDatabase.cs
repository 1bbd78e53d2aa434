/*
 * Pushes database-held settings to the controllers kept in this dictionary, which is keyed by a
 * ulong address. Time slots and entry codes are kept in step by reading what a device already
 * holds, adding what the database has and the device lacks, then removing what the database no
 * longer lists. SetConfigFromDatabase reads one SCHEDULEDEVICE row into a DeviceConfigRecord and
 * applies it in a fixed order, up to three tries: device config, entry codes, alarm config, then
 * Wiegand config. The wrappers that take createNewSession optionally open a device session first,
 * and always close it in a finally block through EndOrInvalidateSession, passing the success flag.
 * Every step reports success as a bool and logs failures rather than throwing.
 */
namespace Zalleren.Net2.AirCommsServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using Zalleren.Net2.CommsServerUtils;
    using Zalleren.Net2.Utils;

    public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
    {
        /// <summary>
        /// Returns true only when the device's time slots end up matching the period rows from the
        /// database. If any read, add, keep-awake or delete step fails, it stops at that point and
        /// returns false.
        /// </summary>
        private bool AddTimeSlotsFromDatabase(ulong address)
        {
            uint serialNumber = EUI64MAC.MacAddressToSerialNumber(address);

            _logger.Info("Reading timesheets from DataBase");

            // Both data sets are loaded up front. The first supplies the time zone ids whose slots
            // are read from the device, and the second supplies the periods that should exist.
            var dataSet = DataProvider.GetDataSet("getTimeZonesForNanoController");
            var timeZonePeriodData = DataProvider.GetDataSet("getTimeZonesPeriodsForTimesheet");
            var deviceTimeSlots = new TimeSlotRecord[0];
            TimeSlotRecord[] dummyData;

            var timezoneResult = false;

            _logger.Info("Reading time zones from DataBase");

            // If the time zone table has no rows, this loop never runs and timezoneResult stays
            // false, so the method goes straight to the error branch below.
            foreach (System.Data.DataRow timezoneRow in dataSet.Tables[0].Rows)
            {
                var timezoneId = (int)timezoneRow[0];
                var timeZone = timezoneId.ToString();

                dummyData = new TimeSlotRecord[0];
                // The integer id goes through its decimal string only to reach Convert.ToUInt16.
                // For example, 3 becomes "3" and then 3. An id outside the ushort range throws
                // here.
                timezoneResult = this[address].GetTimeSlots(Convert.ToUInt16(timeZone), ref dummyData);

                // One failed read aborts the whole sync, because timezoneResult is false when the
                // loop ends.
                if (!timezoneResult)
                {
                    _logger.WarnFormat("DataSet from timezone table is empty for nano:{0}", EUI64MAC.AddressToFormattedValue(address));
                    break;
                }

                _logger.InfoFormat("No valid time zones found for Nano:{0}", EUI64MAC.AddressToFormattedValue(address));

                // Grows deviceTimeSlots and copies this zone's slots onto its end. For example,
                // with 4 slots already collected and 2 new ones, the array grows to 6 and the copy
                // starts at index 4.
                Array.Resize(ref deviceTimeSlots, deviceTimeSlots.Length + dummyData.Length);
                Array.Copy(dummyData, 0, deviceTimeSlots, deviceTimeSlots.Length - dummyData.Length, dummyData.Length);
            }

            // Reached only when every time zone read succeeded and at least one row was read.
            if (timezoneResult)
            {
                // Reset so that an empty period table can be told apart below.
                timezoneResult = false;

                _logger.Info("Reading timesheets period data from DataBase");

                foreach (System.Data.DataRow row in timeZonePeriodData.Tables[0].Rows)
                {
                    var timezoneId = Convert.ToInt32(row["TimezoneID"]);
                    // Start and end are stored as minutes since midnight. The date part of the
                    // column is ignored.
                    var start = ConvertMinutesSinceMidnight((DateTime)row["StartTime"]);
                    var end = ConvertMinutesSinceMidnight((DateTime)row["EndTime"]);
                    var weekday = Convert.ToInt32(row["DayID"]);

                    TimeSlotRecord matchingRecord = new TimeSlotRecord(timezoneId, weekday, start, end);

                    // The array is passed by ref so the call can change it. Whatever is still in
                    // deviceTimeSlots after this loop is deleted from the device further down.
                    if (!matchingRecord.FindAndDeleteInArrayArray(ref deviceTimeSlots))
                    {
                        // A period the device does not already hold is sent to it, with up to
                        // three tries. The first success ends the retry loop.
                        for (byte attempts = 0; attempts < 3; attempts++)
                        {
                            timezoneResult = this[address].AddTimeSlot(timezoneId, weekday, start, end);

                            if (timezoneResult)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        timezoneResult = true;
                    }

                    _logger.InfoFormat("Added TimezoneID:{0} to Nano:{1}, SUCCESS:{2}", timezoneId, EUI64MAC.AddressToFormattedValue(address), timezoneResult);

                    // A period that still cannot be added stops the loop. The deletion step is
                    // then skipped and the failure is logged.
                    if (!timezoneResult)
                    {
                        _logger.WarnFormat("Unable to add time slot for nano:{0}", this[address].Eui64Mac.FormattedValue);
                        break;
                    }

                    // Runs after each period row. If it fails, the method returns at once and
                    // leaves the device partly updated.
                    if (!this.KeepEasyProxNanoAwake(address))
                    {
                        _logger.WarnFormat("Unable to Update timesheet setup for nano-{0}", serialNumber);
                        return false;
                    }
                }

                // With no period rows the loop never ran and the result is still false. That case
                // is treated as nothing to change rather than as a failure.
                if (!timezoneResult && timeZonePeriodData.Tables[0].Rows.Count <= 0)
                {
                    _logger.InfoFormat("Not updating timesheets on nano:{0}", serialNumber);
                    timezoneResult = true;
                }

                if (timezoneResult)
                {
                    // An empty leftover array means every slot on the device matched a database
                    // period. The result then stays true and nothing is deleted.
                    if (deviceTimeSlots.Length != 0)
                    {
                        timezoneResult = false;

                        // These are the slots the device holds that no database period matched.
                        // Deleting stops at the first failure.
                        foreach (var timeSlot in deviceTimeSlots)
                        {
                            timezoneResult = this[address].DeleteTimeSlot(timeSlot);

                            if (!timezoneResult)
                            {
                                _logger.InfoFormat("Unable to delete device time slot for nano:{0} ", EUI64MAC.AddressToFormattedValue(address));
                                break;
                            }
                        }
                    }

                    if (!timezoneResult)
                    {
                        _logger.WarnFormat("Unable to delete timeslots from Nano :{0}", this[address].Eui64Mac.FormattedValue);
                    }
                }
                else
                {
                    _logger.WarnFormat("Unable to update time zone data for nano:{0}", this[address].Eui64Mac.FormattedValue);
                }
            }
            else
            {
                _logger.ErrorFormat("Unable to Search for Time Zones on Nano :{0} as no valid time zones are found", this[address].Eui64Mac.FormattedValue);
            }

            // Returns the result of the last stage that ran: the read, the add, or the delete.
            return timezoneResult;
        }

        /// <summary>
        /// Drops seconds and the date. For example, 13:45 gives 13*60+45 = 825. The largest value
        /// is 23:59, which gives 1439 and fits in a ushort.
        /// </summary>
        private static ushort ConvertMinutesSinceMidnight(DateTime date)
        {
            return (ushort)((date.Hour * 60) + date.Minute);
        }

        /// <summary>
        /// Session wrapper around the code sync. Any exception is logged and leaves ok false.
        /// </summary>
        private bool SetCodesFromDatabase(bool createNewSession, EUI64MAC nanoMacAddress)
        {
            bool ok = false;

            try
            {
                if (createNewSession)
                {
                    // A session is opened here only when asked for. When createNewSession is
                    // false, the caller is expected to have opened one already.
                    this[nanoMacAddress.Value].StartSession();
                }

                ok = SetCodesFromDatabase(nanoMacAddress);
            }
            catch (System.Exception e)
            {
                _logger.Error("Uploading Codes for Nano failed", e);
            }
            finally
            {
                // Runs even after an exception. The flag is passed by ref, and the value returned
                // is whatever ok holds after this call.
                this[nanoMacAddress.Value].EndOrInvalidateSession(createNewSession, ref ok);
            }

            return ok;
        }

        /// <summary>
        /// Makes the device's entry codes equal to the codes of users linked to this serial number
        /// in SCHEDULEDEVICE. It deletes extras first, then adds missing ones, and invalidates the
        /// session on the first device failure.
        /// </summary>
        private bool SetCodesFromDatabase(EUI64MAC nanoMacAddress)
        {
            // Set device user codes
            string query = "SELECT EntryCode FROM [USER] AS USER1 INNER JOIN SCHEDULEDEVICE ON USER1.com_Id = SCHEDULEDEVICE.com_id WHERE (USER1.EntryCode IS NOT NULL) AND (USER1.EntryCode <> 0) AND (USER1.EntryCode <> - 1) AND (USER1.OtcCode IS NULL OR USER1.OtcCode = 0) AND SCHEDULEDEVICE.SerialNo = @serialNo ORDER BY EntryCode";
            // The query leaves out null, 0 and -1 entry codes and users with a non-zero OtcCode.
            // Results are ordered by EntryCode.
            var newCodes = new List<UInt32>();

            using (var conn = new System.Data.SqlClient.SqlConnection(DataProvider.ConnectionString))
            {
                conn.Open();

                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@serialNo", nanoMacAddress.SerialNumber.ToString());

                    using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The column is read as an int, then cast to UInt32 so it can be
                            // compared with the codes parsed from the device.
                            newCodes.Add((UInt32)(int)reader["EntryCode"]);
                        }
                    }

                    conn.Close();
                }
            }

            bool ok = false;
            var currentCodes = new CodeRecord[0];
            // Reads every code currently stored on the device. If the read fails, nothing is added
            // or deleted.
            ok = this[nanoMacAddress.Value].GetKeyCodes(ref currentCodes);

            if (ok)
            {
                var existingCodes = new List<UInt32>();

                // Each device code is turned into its decimal text, stripped of leading zeros and
                // parsed as a UInt32, so it compares by value with the database list.
                for (int i = 0; i < currentCodes.Length; i++)
                {
                    var text = Convert.ToString(currentCodes[i].Code, 10);

                    while (text.Substring(0, 1) == "0")
                    {
                        text = text.Substring(1);
                    }

                    existingCodes.Add(UInt32.Parse(text));
                }

                // Codes that the device holds but the database no longer lists are removed.
                foreach (UInt32 code in existingCodes.Where(code => !newCodes.Contains(code)))
                {
                    ok = this[nanoMacAddress.Value].DeleteCode(code.ToString());

                    if (!ok)
                    {
                        _logger.ErrorFormat("Unable to delete codes for Nano:{0}", nanoMacAddress.FormattedValue);
                        // The session is invalidated here, so a caller's EndOrInvalidateSession
                        // runs after it has already been invalidated.
                        this[nanoMacAddress.Value].InvalidateSession();
                        break;
                    }
                }

                // Browse new list of people
                if (ok)
                {
                    // The add step runs only when every delete succeeded. It sends only codes the
                    // device does not already hold, so codes present in both lists are left alone.
                    foreach (UInt32 code in newCodes.Where(code => !existingCodes.Contains(code)))
                    {
                        ok = this[nanoMacAddress.Value].AddKeyCode(code.ToString(), 1, false);

                        if (!ok)
                        {
                            _logger.ErrorFormat("Unable to Upload codes to nano: {0}", nanoMacAddress.FormattedValue);
                            this[nanoMacAddress.Value].InvalidateSession();
                            break;
                        }
                    }
                }
            }
            else
            {
                _logger.ErrorFormat("Unable to Read existing Codes on Nano:{0}", nanoMacAddress.FormattedValue);
            }

            _logger.InfoFormat("SetCodesFromDatabase returning:{0}", ok);

            return ok;
        }

        #region Device Setup

        /// <summary>
        /// Reads this device's SCHEDULEDEVICE row and applies it along with codes, alarm and
        /// Wiegand settings. Returns false if the device is not in the dictionary or if all three
        /// tries fail.
        /// </summary>
        public bool SetConfigFromDatabase(EUI64MAC nanoMacAddress)
        {
            // The indexer is used here, before the ContainsKey check below.
            ExDeviceType exTypeOfDevice = this[nanoMacAddress.Value].ExType;

            bool ok = false;

            _logger.InfoFormat("Setting configuration data  for Nano:{0}", nanoMacAddress.FormattedValue);

            if (this.ContainsKey(nanoMacAddress.Value))
            {
                string query = "SELECT * FROM SCHEDULEDEVICE WHERE SerialNo=@serialNo";

                // These defaults, and a freshly constructed DeviceConfigRecord, are what get
                // applied when the query returns no row.
                bool goodCodeModeSetting = true;
                bool finalSilentOperation = true;
                bool dualAlarmSetting = true;
                bool lowPowerMode = true;

                DeviceConfigRecord deviceConfig;

                // Read from SQL Database
                using (var conn = new System.Data.SqlClient.SqlConnection(DataProvider.ConnectionString))
                {
                    conn.Open();

                    using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(query, conn))
                    {
                        command.Parameters.AddWithValue("@serialNo", nanoMacAddress.SerialNumber.ToString());

                        using (System.Data.SqlClient.SqlDataReader reader = command.ExecuteReader())
                        {
                            // Only the first row is read. Any further rows with the same serial
                            // number are ignored.
                            deviceConfig = new DeviceConfigRecord();

                            if (reader.Read())
                            {
                                deviceConfig._doorOpenTime = (UInt32)(Int64)reader["open_time"];

                                // EasyLatchPro devices read a larger set of columns. Other types
                                // only take their exit button setting from SwitchControl.
                                switch (exTypeOfDevice)
                                {
                                    case ExDeviceType.EasyLatchPro:
                                        deviceConfig._entryBottonMode = (UInt16)(int)reader["Entrybuttonmode"];
                                        deviceConfig._timedReaderConfig = (byte)(short)reader["TimedReaderControl"];
                                        deviceConfig._lockConfig = (byte)(short)reader["Doors"];
                                        deviceConfig._relayConfig = (byte)(short)reader["Relays"];
                                        deviceConfig._alarmConfig = (byte)(short)reader["Alarms"];
                                        deviceConfig._timedDoorOpening = (UInt16)(int)reader["TimedDoorOpeningControl"];
                                        deviceConfig._defaultReaderConfig = (byte)(short)reader["DefaultReaderControl"];
                                        deviceConfig._timezoneReader = (UInt16)(int)reader["TimeZoneReaderControl"];
                                        deviceConfig._disabledDoorOpenTime = (UInt32)(Int64)reader["disabled_open_time"];
                                        // Collapses ReaderSecondaryInput to 0 or 1. For example, a
                                        // stored 2 becomes 1.
                                        deviceConfig._exitButtonConfig = (byte)(((short)reader["ReaderSecondaryInput"] == 0) ? 0 : 1);
                                        break;
                                    default:
                                        deviceConfig._exitButtonConfig = (byte)(short)reader["SwitchControl"];
                                        break;
                                }

                                deviceConfig._doorContactAlarmConfig = (byte)(short)reader["DoorContactControl"];
                                deviceConfig._cardFormat = (byte)(short)reader["cardFormat"];
                                // Two separate columns are read. Sleep is kept locally for
                                // SetAlarmConfig, while LowPowerMode goes into the record.
                                lowPowerMode = (bool)reader["Sleep"];
                                deviceConfig._lowPowerMode = (bool)reader["LowPowerMode"];
                                goodCodeModeSetting = (bool)reader["PinSequenceCheck"];
                                dualAlarmSetting = (bool)reader["PSUAlarm"];
                                deviceConfig._psuAlarmConfig = (byte)(short)reader["PSUAlarmControl"];
                                deviceConfig._tamperAlarmConfig = (byte)(short)reader["TamperAlarmControl"];
                                deviceConfig._secondaryChannelIndex = (byte)reader["SecondaryChannelIndex"];
                                deviceConfig._readerType = (byte)(short)reader["ReaderType"];

                                int customReadForwardOrdinal = reader.GetOrdinal("CustomReadForward");
                                deviceConfig._customReadForward = reader.GetBoolean(customReadForwardOrdinal);

                                // The decode type is derived from the record as it stands at this
                                // point. Card format, reader type and custom read forward are
                                // already set, but the fields assigned below are not.
                                deviceConfig._decodeType = Nano.DeriveDecodeType(deviceConfig);

                                UInt16 wakeIntervalInSeconds = Nano.GetScheduledWakeIntervalFromRegistry();

                                deviceConfig._ScheduledWakeInterval = wakeIntervalInSeconds;
                                finalSilentOperation = (bool)reader["SilentOperation"];
                                deviceConfig._silentOperation = finalSilentOperation;
                                // Privacy mode is true only for the exact value 1, unlike the
                                // 0-or-1 collapse used for EasyLatchPro above.
                                deviceConfig._privacyMode = (byte)(short)reader["ReaderSecondaryInput"] == 1;
                                int customStartOrdinal = reader.GetOrdinal("CustomStart");
                                deviceConfig._customStart = Convert.ToByte(reader.GetInt16(customStartOrdinal));
                                int customNumOfDigitsOrdinal = reader.GetOrdinal("CustomNumOfDigits");
                                deviceConfig._customNumberOfDigits = Convert.ToByte(reader.GetInt16(customNumOfDigitsOrdinal));
                                _logger.InfoFormat("SerialNo={0} setting Sched Wake Interval to {1} seconds", nanoMacAddress.SerialNumber, deviceConfig._ScheduledWakeInterval);
                                deviceConfig._validateTimezoneAccess = (bool)reader["ValidateTimezones"];
                            }
                        }

                        conn.Close();
                    }
                }

                // Up to three full attempts, with each one repeating every step from
                // SetDeviceConfig onward. The loop stops at the first attempt that ends with ok
                // true.
                for (byte attempts = 0; attempts < 3; attempts++)
                {
                    // In the reinstating path, every call passes false for its session argument
                    // and the code sync opens no session of its own. In the other path, true is
                    // passed throughout.
                    if (this[nanoMacAddress.Value].Reinstating)
                    {
                        ok = this[nanoMacAddress.Value].SetDeviceConfig(deviceConfig);

                        if (ok)
                        {
                            // must be done explicitly as it is not included in the Device Settings Bytes
                            this[nanoMacAddress.Value].LowPowerMode = deviceConfig._lowPowerMode;

                            this[nanoMacAddress.Value].PrivacyMode = deviceConfig._exitButtonConfig;
                            ok = this.SetCodesFromDatabase(false, nanoMacAddress);

                            if (ok)
                            {
                                // Here the Wiegand step runs only if the alarm step succeeded, so
                                // either failure leaves ok false and leads to a retry.
                                ok = this[nanoMacAddress.Value].SetAlarmConfig(false, goodCodeModeSetting, finalSilentOperation, dualAlarmSetting, lowPowerMode);

                                if (ok)
                                {
                                    ok = this[nanoMacAddress.Value].SetCustomWiegandConfig(false, deviceConfig._cardFormat);
                                    if (!ok)
                                    {
                                        _logger.ErrorFormat("Unable to configure custom weigand for nano during reinstatement for :{0}", nanoMacAddress.SerialNumber);
                                    }
                                }
                                else
                                {
                                    _logger.ErrorFormat("Unable to set alarm config for nano during reinstatement :{0}", nanoMacAddress.SerialNumber);
                                }
                            }
                        }
                    }
                    else
                    {
                        ok = this[nanoMacAddress.Value].SetDeviceConfig(true, deviceConfig);

                        if (ok)
                        {
                            // must be done explicitly as it is not included in the Device Settings Bytes
                            this[nanoMacAddress.Value].LowPowerMode = deviceConfig._lowPowerMode;

                            this[nanoMacAddress.Value].PrivacyMode = deviceConfig._exitButtonConfig;
                            ok = this.SetCodesFromDatabase(true, nanoMacAddress);

                            if (ok)
                            {
                                // In this path the alarm result is only logged. The Wiegand call
                                // below runs anyway and overwrites ok, so an alarm failure alone
                                // does not cause a retry.
                                ok = this[nanoMacAddress.Value].SetAlarmConfig(true, goodCodeModeSetting, finalSilentOperation, dualAlarmSetting, lowPowerMode);

                                if (!ok)
                                {
                                    _logger.ErrorFormat("Unable to configure alarm details for nano :{0}", nanoMacAddress.SerialNumber);
                                }

                                ok = this[nanoMacAddress.Value].SetCustomWiegandConfig(true, deviceConfig._cardFormat);
                                if (!ok)
                                {
                                    _logger.ErrorFormat("Unable to configure custom weigand for nano during outside reinstatement for :{0}", nanoMacAddress.SerialNumber);
                                }
                            }
                        }
                    }

                    if (!ok)
                    {
                        // The attempt number logged is zero-based, so the third try logs Try:2.
                        _logger.ErrorFormat("Setup Nano Fail (Try:{1}) for Nano:{0} and Reinstatement set to:{2}", nanoMacAddress.ToString(), attempts, this[nanoMacAddress.Value].Reinstating);
                    }

                    if (ok)
                    {
                        break;
                    }
                }
            }
            else
            {
                _logger.WarnFormat("Unable to configure nano due to missing nano :{0}", nanoMacAddress.FormattedValue);
            }

            return ok;
        }

        /// <summary>
        /// Writes selectUserId into the reinst column of the SCHEDULEDEVICE row for every device in
        /// the dictionary. Returns false if any update throws; rows updated before the exception
        /// keep their new value.
        /// </summary>
        public bool SetUserRecordFromDatabase(int selectUserId)
        {
            var sucesssOnAnyNano = true;

            try
            {
                foreach (var nano in this)
                {
                    DataProvider.ExecuteNonQuery(string.Format("update SCHEDULEDEVICE set reinst={0} where serialno={1}", selectUserId, nano.Value.Eui64Mac.SerialNumber));
                }
            }
            catch (Exception e)
            {
                _logger.Warn("SetUserRecordFromDatabase failed", e);
                sucesssOnAnyNano = false;
            }

            return sucesssOnAnyNano;
        }

        /// <summary>
        /// Session wrapper around the per-device user record update. How the session is closed
        /// depends on the workflag returned through the out parameter.
        /// </summary>
        public bool SetUserRecordFromDatabase(bool createNewSession, int selectUserId, ulong nanoAddress)
        {
            bool ok = false;

            uint workflag = 0;

            try
            {
                if (createNewSession)
                {
                    this[nanoAddress].StartSession();
                }

                // workflag stays 0 if this call throws before setting it.
                ok = this.SetUserRecordFromDatabase(selectUserId, nanoAddress, out workflag);
            }
            catch (Exception e)
            {
                _logger.Error("SetUserRecordFromDatabase failed", e);
            }
            finally
            {
                // A positive workflag means the record was handled, so the session is closed
                // according to ok.
                if (workflag > 0)
                {
                    this[nanoAddress].EndOrInvalidateSession(createNewSession, ref ok);
                }
                else
                {
                    _logger.WarnFormat("UserRecord not updated fror user:{0} on nano:{1}", selectUserId, nanoAddress);

                    // When workflag is 0, a separate false flag is passed, so the session is
                    // treated as failed while the ok returned to the caller is left unchanged.
                    var noOk = false;
                    this[nanoAddress].EndOrInvalidateSession(createNewSession, ref noOk);
                }
            }

            return ok;
        }

        #endregion Device Setup
    }
}
