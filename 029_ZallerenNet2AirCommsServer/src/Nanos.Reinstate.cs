/*
 * Runs reinstatement of the nanos in this collection and the timers that decide which nanos can be
 * reached. InitListenThread starts two background threads. One lowers each nano's online countdown
 * about once a second. The other lowers its asleep countdown about once every 65 seconds.
 * Reinstate only acts on nanos whose online countdown is above 2. For such a nano it takes the
 * command lock, sets the clock and checks firmware; on a mismatch it resets the nano, reloads
 * configuration, time slots, access levels, users and holidays from the database, then copies the
 * firmware image.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using log4net;
using Zalleren.Net2.CommsServer.DataAccess;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Utils.Resources;

namespace Zalleren.Net2.AirCommsServer
{
    public sealed partial class Nanos
    {

        #region LifeCicle
        /// <summary>
        /// Starts both countdown threads once. The null check looks only at the online thread, and
        /// both threads are created and started together, so a second call does nothing. Both
        /// threads are background threads, so they do not keep the process alive.
        /// </summary>
        private void InitListenThread()
        {
            if (_decrementOnlineStatusCountdownThread == null)
            {
                // The flag must be set before Start, or the loops could see false and exit at
                // once. The asleep worker reads this same flag to know when to stop.
                _runDecrementOnlineStatusCountdown = true;
                _decrementOnlineStatusCountdownThread = new Thread(DecrementOnlineStatusCountdownThreadWorker)
                {
                    Name = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType + ".Thread",
                    IsBackground = true
                };
                _decrementAsleepStatusCountdownThread = new Thread(DecrementAsleepStatusCountdownThreadWorker)
                {
                    Name = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType + ".Thread",
                    IsBackground = true
                };
                _decrementOnlineStatusCountdownThread.Start();
                _decrementAsleepStatusCountdownThread.Start();
            }
        }
        private void DecrementOnlineStatusCountdownThreadWorker()
        {
            try
            {
                // Stops when the shared run flag is cleared or the application begins shutting
                // down.
                while (_runDecrementOnlineStatusCountdown && !App.ShuttingDown)
                {
                    try
                    {
                        //Monitoring
                        foreach (var nano in this.Values)
                        {

                            // Countdowns stop at zero and never go negative.
                            if (nano.OnlineStatusCountdown > 0)
                            {
                                nano.UpdateOnlineStatusCountdown(nano.OnlineStatusCountdown - 1, false);
                            }
                        }

                        // Called once per pass, after every nano has been decremented.
                        SignalStrengthStats.SubmitNanoCountdown(0, 0, true);
                        //WARNING- Do not change how this loop decrements. This MUST decrement in 1 second intervals to operate properly
                        for (int seconds = 0; seconds < 1000; seconds = seconds + 1)
                        {
                            // The second is split into 1 ms sleeps so that shutdown is noticed
                            // within one sleep and the thread does not wait out the full second.
                            if (Zalleren.Net2.Utils.App.ShuttingDown)
                            {
                                return;
                            }
                            Thread.Sleep(1);
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        _logger.Debug(ARStrings.AnError, ex);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ARStrings.AnError, ex);
                    }
                }
            }
            finally
            {
                _logger.InfoFormat("DecrementOnlineStatusCountdownThreadWorker has stopped. RunDecrementOnlineStatusCountdown: {0}", _runDecrementOnlineStatusCountdown);
            }
        }
        /// <summary>
        /// Lowers each nano's asleep countdown every 65th pass of a loop that sleeps one second per
        /// pass. It stops only when the online worker's run flag is cleared and does not check
        /// App.ShuttingDown.
        /// </summary>
        private void DecrementAsleepStatusCountdownThreadWorker()
        {
            byte offset = 0;
            while (_runDecrementOnlineStatusCountdown)
            {
                // offset counts passes. On pass 65 the test is true and the counter goes back to
                // 0, so with one-second sleeps each countdown drops by 1 about every 65 seconds.
                if ((offset += 1) >= 65)
                {
                    offset = 0;

                    try
                    {
                        //Monitoring
                        foreach (var nano in Values)
                        {
                            // PhoneK nanos are skipped, so their asleep countdown is never lowered
                            // here.
                            if (nano.Type == Nano.NanoType.PhoneK)
                            {
                                continue;
                            }
                            if (nano.AsleepStatusCountdown > 0)
                            {
                                nano.UpdateAsleepStatusCountdown(nano.AsleepStatusCountdown - 1, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in this pass, including the collection changing during
                        // enumeration, is logged, and the loop carries on to the next pass.
                        _logger.Error(ARStrings.ErrorDecrementingTtlCounter_Items, ex);
                    }
                }

                //WARNING- Do not change how this loop decrements. This MUST decrement in 1 second intervals to operate properly
                Thread.Sleep(new TimeSpan(0, 0, 1));
            }
            _logger.Info("DecrementAsleepStatusCountdownThreadWorker has stopped.");
        }
        /// <summary>
        /// Limits keep-awake pings to one every two seconds per nano. When a ping is not yet due it
        /// returns true, so callers treat "not due" as success. When a ping is due it returns the
        /// ping's result. Reinstate sets the first due time, so the first ping here comes at least
        /// two seconds after the nano's clock was set.
        /// </summary>
        private bool KeepEasyProxNanoAwake(ulong address)
        {
            var result = true;
            var pingMessage = new byte[] { 153, 137 };

            if (this[address].TimeForNextKeepAwakeMessageDuringReinstate < DateTime.Now)
            {
                _logger.InfoFormat(ARStrings.KeepEasyProxNanoAwakeAt, EUI64MAC.MacAddressToSerialNumber(address));
                // The next due time is set before the ping is sent, so a failed ping still waits
                // two seconds before it can be tried again.
                this[address].TimeForNextKeepAwakeMessageDuringReinstate = DateTime.Now.AddSeconds(2);
                result = this[address].Ping(pingMessage);
            }

            return result;
        }
        /// <summary>
        /// Works through the addresses in order and returns the result of the last nano that was
        /// handled. A break in any failure branch leaves the foreach completely, so later addresses
        /// are not processed, and the finally still frees that nano's session and lock. A
        /// reinstatement event is written only for a nano whose firmware copy succeeded.
        /// </summary>
        public bool Reinstate(IEnumerable<ulong> nanoAddresses)
        {
            bool result = false;
            bool firmwareVersionChecked;
            bool firmwareVersionMatches;

            foreach (ulong reinstateAddress in nanoAddresses)
            {
                if (ContainsKey(reinstateAddress))
                {
                    // Reset for each known address, so success is never carried over from an
                    // earlier nano that is in the collection.
                    result = false;
                    //only send reinstate requests to nanos that are not asleep
                    if (this[reinstateAddress].OnlineStatusCountdown > 2)
                    {
                        // If another thread holds the command lock, this nano is skipped with an
                        // info log and result stays false.
                        if (this[reinstateAddress].RequestProcessingCommandLock())
                        {
                            try
                            {
                                this[reinstateAddress].ClearFirmwareVersionCheckFlag();
                                this[reinstateAddress].UpdateNanoTime();

                                // If setting the time did not give TimeSetOnBind, the nano is
                                // treated as unresponsive and the whole batch stops.
                                if (!this[reinstateAddress].TimeSetOnBind)
                                {
                                    _logger.ErrorFormat("Nano: {0}, attempted to set the nanaos time, but failed to get a response from the nano - Reason- TimeSetOnbind= {1}", EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                    break;
                                }
                                else
                                    this[reinstateAddress].TimeForNextKeepAwakeMessageDuringReinstate = DateTime.Now.Add(new TimeSpan(0, 0, 2));

                                // The full reset-and-reload runs only when the version check
                                // succeeded and found a mismatch. When the versions match, or the
                                // check itself failed, an error is logged and nothing is written
                                // to the nano.
                                firmwareVersionChecked = this[reinstateAddress].FirmwareVersionCheck(out firmwareVersionMatches);
                                this[reinstateAddress].StartCopyImageSession();

                                if (firmwareVersionChecked && !firmwareVersionMatches)
                                {
                                    _logger.InfoFormat(ARStrings.FirmwareImageCheck, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                    // Each step below runs only if the one before succeeded. The
                                    // order is reset, time slots, access levels, users, holidays,
                                    // firmware copy. Each loader gets false, so it works inside
                                    // the copy-image session started above and does not open its
                                    // own. A failure at any step breaks out of the batch, except a
                                    // failed reset, which moves on to the next address.
                                    if (DataResetAndConfigNano(reinstateAddress))
                                    {
                                        //add time slots from database
                                        if (AddTimeSlotsFromDatabase(false, reinstateAddress))
                                        {
                                            //set access levels from database
                                            if (SetAccessLevelsFromDatabase(false, reinstateAddress))
                                            {
                                                //set user records from database
                                                if (SetUserRecordFromDatabase(false, 0, reinstateAddress))
                                                {
                                                    //set public holidays from database
                                                    if (SetPublicHolidaysFromDatabase(false, new EUI64MAC(reinstateAddress)))
                                                    {
                                                        //copy firmware image to nano
                                                        result = this[reinstateAddress].CopyImageToNano();
                                                        if (result)
                                                        {
                                                            //Nano reinstate complete
                                                            _logger.InfoFormat(ARStrings.FirmwareImageSuccess, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                                        }
                                                        else
                                                        {
                                                            //error copying firmware image to nano
                                                            _logger.ErrorFormat(ARStrings.FirmwareImageFail, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //error setting public holidays
                                                        _logger.ErrorFormat(ARStrings.PublicHolidayReinstateError, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    //error setting user records
                                                    _logger.ErrorFormat(ARStrings.UserReinstateError, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                //error setting access levels
                                                _logger.ErrorFormat(ARStrings.AccessLevelReinstateError, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            //error adding time slots
                                            _logger.ErrorFormat(ARStrings.TimeSlotReinstateError, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        //error resetting nano
                                        _logger.ErrorFormat(ARStrings.DataResetReinstateError, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                    }
                                }
                                else
                                {
                                    //firmware versions are the same, or the check failed
                                    _logger.ErrorFormat(firmwareVersionChecked ? ARStrings.FirmwareVersionMismatch : ARStrings.FirmwareImageLoadFail, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                                }
                            }
                            finally
                            {
                                // Runs on every path, including break, so the nano's session is
                                // always invalidated and its lock always released.
                                this[reinstateAddress].InvalidateSession();
                                this[reinstateAddress].ClearProcessingCommandLock();
                            }
                        }
                        else
                        {
                            _logger.InfoFormat(ARStrings.FailedToClearProcessingLockReinstate, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                        }
                    }
                    else
                    {
                        _logger.WarnFormat(ARStrings.AttemtedReinstateOfOfflineNanoMessage, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                    }
                }
                else
                {
                    _logger.WarnFormat(ARStrings.AttemtedReinstateOfMissingNanoMessage, EUI64MAC.AddressToFormattedValue(reinstateAddress), EUI64MAC.MacAddressToSerialNumber(reinstateAddress));
                }

                // Only a successful firmware copy sets result to true, so the event marks that
                // this nano finished the whole sequence.
                if (result)
                {
                    Net2EventDAO.WriteEventToDB(new Net2Event((uint)reinstateAddress)
                    {
                        EventType = Net2EventTypes.Reinstatement,
                        EventSubType = Net2EventSubTypes.Reinstate_Requested
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Despite its name, this overload only sets ShouldReinstateFlag to 1 on the tblNano row of
        /// every nano in the collection, matched by serial number. An exception ends the loop and
        /// returns false, and rows already updated stay updated.
        /// </summary>
        public bool SetAccessLevelsFromDatabase()
        {
            bool result = false;
            try
            {
                foreach (var nano in this)
                {
                    DataProvider.ExecuteNonQuery(string.Format("UPDATE [tblNano] SET ShouldReinstateFlag = 1 WHERE SerialNumber = {0}", nano.Value.Eui64Mac.SerialNumber));
                }
                result = true;
            }
            catch (Exception ex)
            {
                _logger.Warn(ARStrings.ErrorRequestingReinstateNanos_Items, ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Pushes access levels to one nano and, when the nano is not reinstating, also syncs its
        /// users. Pass createNewSession as true to run inside a new session; Reinstate passes false
        /// so the work stays in its copy-image session. Early returns still go through the finally,
        /// and because they return the literal false, anything EndOrInvalidateSession does to
        /// result cannot change what is returned.
        /// </summary>
        public bool SetAccessLevelsFromDatabase(bool createNewSession, ulong nanoAddress)
        {
            var result = false;
            List<uint> userIdList = null;
            try
            {
                EUI64MAC eui64Mac = new Zalleren.Net2.CommsServerUtils.EUI64MAC(nanoAddress);
                uint serialNumber = eui64Mac.SerialNumber;
                if (createNewSession)
                {
                    this[nanoAddress].StartSession();
                }

                result = ReadAndSetNanoAccessLevelFromDatabase(eui64Mac);
                if (!result)
                {
                    return false;
                }

                // The user sync is skipped while the nano is reinstating, because Reinstate loads
                // users in its own later step.
                if (!this[nanoAddress].Reinstating)
                {
                    NanoDbInfo nanoDbInfo = new NanoDbInfo();
                    userIdList = new List<uint>();
                    result = this[nanoAddress].ReadNanoUsersFromDatabase(nanoDbInfo, userIdList);
                    if (!result)
                    {
                        _logger.ErrorFormat(ARStrings.NanoUserListReadFail, serialNumber);
                        // If reading users fails, a reinstate is requested for the nano and the
                        // method still returns false. The second log line only records that the
                        // request also failed.
                        if (!(result = this[nanoAddress].RequestReinstate()))
                        {
                            _logger.ErrorFormat(ARStrings.NanoUserListReadFailRetry, serialNumber);
                        }
                        return false;
                    }
                    if (nanoDbInfo.Users.Count > 0)
                    {
                        if (!(result = ApplyUserSetToNano(nanoAddress, nanoDbInfo)))
                        {
                            _logger.ErrorFormat(ARStrings.NanoUserPopulateFail, serialNumber);
                            return false;
                        }
                    }
                    // Each id that ReadNanoUsersFromDatabase placed in userIdList is deleted from
                    // the nano after the user set has been applied. The first failed delete stops
                    // the loop.
                    foreach (uint userId in userIdList)
                    {
                        if (!(result = this[nanoAddress].DeleteUser(false, userId)))
                        {
                            _logger.ErrorFormat(ARStrings.NanoUserDeleteFail, userId, serialNumber);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ARStrings.ErrorListingAccessLevels, ex);
            }
            finally
            {
                this[nanoAddress].EndOrInvalidateSession(createNewSession, ref result);
            }
            return result;
        }

        /// <summary>
        /// Sends every qualifying combination code for the nano as an access level, giving its
        /// ACOverrideFlags for both flag arguments. The query leaves out deleted rows, rows with
        /// bit 128 of ACOverrideFlags set, and access levels not restricted to this nano. It
        /// returns false if any set fails or the keep-awake ping fails. It also returns false when
        /// no row gets sent, for example when the only ids are 0, 1 and 300.
        /// </summary>
        private bool ReadAndSetNanoAccessLevelFromDatabase(EUI64MAC macAddress)
        {
            bool result = false;
            byte retry = 0;
            uint comboCode;
            ushort acOverrideFlags;
            SqlParameter[] parameters = new SqlParameter[1]
            {
                new SqlParameter("@NanoSerialNumber", SqlDbType.BigInt)
            };
            _logger.InfoFormat(ARStrings.ReadingNanoAccessLevels, macAddress.FormattedValue);
            parameters[0].Value = macAddress.SerialNumber;
            DataSet ds = DataProvider.GetDataSet("SELECT pkID, ACOverrideFlags FROM tblCombinationCode WHERE DeletedOnNano = 0 AND CONVERT(tinyint, ACOverrideFlags) & CONVERT(tinyint,128) = 0 AND fkAccessLevel IN(SELECT fkAccessLevel FROM tblAccessLevelRestriction WHERE fkNano = (SELECT pkID FROM tblNano WHERE SerialNumber = @NanoSerialNumber))", parameters);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                comboCode = Convert.ToUInt32(row["pkID"]);
                acOverrideFlags = Convert.ToUInt16(row["ACOverrideFlags"]);
                // The keep-awake check runs for every row, including rows skipped below, so the
                // nano keeps getting pinged during long result sets.
                if (!KeepEasyProxNanoAwake(macAddress.Value))
                {
                    _logger.WarnFormat(ARStrings.AbortAccessLevelSetFromDifferentThreadMessage, macAddress.SerialNumber);
                    return false;
                }
                // Only ids from 2 to 255 are sent. Ids above 255 are logged at debug level, and
                // ids 0 and 1 are skipped without a log.
                if (comboCode > 255)
                {
                    _logger.DebugFormat(ARStrings.AccessLevelIdDebugMessage, comboCode);
                    continue;
                }
                if (comboCode <= 1)
                {
                    continue;
                }
                // retry starts at 0, and 0 < 0 is false, so the do-while runs the set exactly
                // once.
                do
                {
                    if (result = this[macAddress.Value].SetAccessLevel((ushort)comboCode, acOverrideFlags, acOverrideFlags))
                    {
                        break;
                    }
                } while (retry++ < 0);
                // Stops at the first access level that fails and returns false, so later rows are
                // never sent.
                if (!result)
                {
                    _logger.WarnFormat(ARStrings.AccessLevelsReadFail, macAddress.FormattedValue);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Resets the nano's image to factory state, then reloads its configuration from the
        /// database. The result is that of the configuration reload.
        /// </summary>
        private bool DataResetAndConfigNano(ulong reinstateAddress)
        {
            _logger.InfoFormat(ARStrings.DataResetReinstateDiagMessage, EUI64MAC.AddressToFormattedValue(reinstateAddress));
            this[reinstateAddress].FactoryResetImage();
            bool result = SetConfigFromDatabase(new EUI64MAC(reinstateAddress));
            if (result)
            {
                _logger.InfoFormat(ARStrings.DataResetReinstateSuccessMessage, EUI64MAC.AddressToFormattedValue(reinstateAddress));
            }
            else
            {
                _logger.ErrorFormat(ARStrings.DataResetReinstateSuccessMessage, EUI64MAC.AddressToFormattedValue(reinstateAddress));
            }
            return result;
        }

        /// <summary>
        /// Session wrapper around the address-only overload, using the same createNewSession rule
        /// as SetAccessLevelsFromDatabase. An exception is logged, and result stays false unless
        /// EndOrInvalidateSession changes it.
        /// </summary>
        public bool AddTimeSlotsFromDatabase(bool createNewSession, ulong address)
        {
            bool result = false;
            try
            {
                if (createNewSession)
                {
                    this[address].StartSession();
                }
                result = AddTimeSlotsFromDatabase(address);
            }
            catch (Exception ex)
            {
                _logger.Error(ARStrings.ErrorListingTimeSlots, ex);
            }
            finally
            {
                this[address].EndOrInvalidateSession(createNewSession, ref result);
            }
            return result;
        }
        private static void DeleteActionsForNano(ulong key)
        {
            SqlParameter[] parameters = new SqlParameter[1]
            {
                new SqlParameter(ASCIIParameters.SERIAL_NUMBER, SqlDbType.BigInt)
                {
                    Value = Zalleren.Net2.CommsServerUtils.EUI64MAC.MacAddressToSerialNumber(key)
                }
            };
            DataProvider.ExecuteNonQuery("DELETE FROM tblOutgoingAction WHERE fkNano = (select pkId from tblNano where serialNumber = @nanoserialnumber)", parameters);
        }
        #endregion // LifeCicle
    }
}
