namespace Zalleren.Net2.AirCommsServer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using log4net;
    using Zalleren.Net2.CommsServerUtils;
    using Zalleren.Net2.Language;
    using Zalleren.Net2.Utils;

    public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
    {
        public event EventHandler<Net2NotificationEventArgs> Net2EventNotificationEvent;

        /// <summary>
        /// Sets the user record at the nano address from the database.
        /// </summary>
        /// <param name="selectUserId">
        /// The user ID to select. 0 selects all users for the nano; any other value selects with the needs-access information, filtered to the given user if greater than 0.
        /// </param>
        /// <param name="nanoAddress">The nano address.</param>
        /// <param name="userCount">The user count.</param>
        /// <returns>
        /// <c>true</c> if the users was successfully assigned; otherwise <c>false</c>.
        /// </returns>
        private bool SetUserRecordFromDatabase(int selectUserId, ulong nanoAddress, out uint userCount)
        {
            List<SqlParameter> parameters = null;
            uint macAddress = EUI64MAC.MacAddressToSerialNumber(nanoAddress);

            // Zero picks the per-device query. Any other value, negative included, picks the
            // all-users query that returns the NEEDSACCESS column.
            string commandText = selectUserId == 0
                ? NanoQuery.DownloadUsersForNano
                : NanoQuery.DownloadAllUsersForNano;

            parameters = new List<SqlParameter> { new SqlParameter() { SqlDbType = SqlDbType.BigInt, Value = macAddress } };

            // Only a positive ID adds the second parameter, so a negative value runs the all-users
            // query unfiltered.
            if (selectUserId > 0)
            {
                parameters.Add(new SqlParameter() { SqlDbType = SqlDbType.Int, Value = selectUserId });
            }

            NanoDbInfo nanoDb = new NanoDbInfo();

            // The using block closes the connection even when ExecuteReader or the row parsing
            // throws.
            using (SqlConnection conn = new SqlConnection(DataProvider.ConnectionString))
            {
                conn.Open();

                using (SqlCommand command = new SqlCommand(commandText, conn) { CommandType = CommandType.StoredProcedure })
                {
                    command.Parameters.AddRange(parameters.ToArray());

                    using (var reader = command.ExecuteReader())
                    {
                        userCount = BuildNanoDbCollections(selectUserId, reader, nanoDb);
                    }
                }

                conn.Close();
            }

            // userCount is unsigned, so this means no rows. An empty result counts as success and
            // nothing is written to the device.
            if (userCount <= 0)
            {
                _logger.InfoFormat("No users' data found to download for AirComms device {0} - skipping download of user data", macAddress);

                return true;
            }

            return this.ApplyUserSetToNano(nanoAddress, nanoDb);
        }

        /// <summary>
        /// Populates collections with user and card records from the db info.
        /// </summary>
        /// <param name="selectUserId">
        /// The user ID to select. The needs-access flag is read from the database only if greater than 0.
        /// </param>
        /// <param name="reader">
        /// The reader.
        /// </param>
        /// <param name="nanoDb">
        /// The Nano database.
        /// </param>
        /// <returns>
        /// The user count.
        /// </returns>
        private static uint BuildNanoDbCollections(int selectUserId, IDataReader reader, NanoDbInfo nanoDb)
        {
            uint llUser = 0;
            uint llUserCount = 0;
            uint clNdfUser;
            uint clAccessLevel;
            ushort swActivation;
            ushort swExpiry;
            string CLPin;
            uint NumPinDigits;
            UserRecord ltUser;
            CardRecord ltCard;

            while (reader.Read())
            {
                int ixOrd = reader.GetOrdinal("LNetwork2Id");

                clNdfUser = Convert.ToUInt32(reader.GetInt32(ixOrd));

                ixOrd = reader.GetOrdinal("ACCESSLEVEL");

                clAccessLevel = Convert.ToUInt32(reader.GetInt32(ixOrd));

                ixOrd = reader.GetOrdinal("NET2ADATE");

                // A null activation or expiry date is sent as 0.
                swActivation = (ushort)(reader.IsDBNull(ixOrd) ? 0 : ConvertDateFormat(reader.GetDateTime(ixOrd)));

                ixOrd = reader.GetOrdinal("NET2EDATE");

                swExpiry = (ushort)(reader.IsDBNull(ixOrd) ? 0 : ConvertDateFormat(reader.GetDateTime(ixOrd)));

                ixOrd = reader.GetOrdinal("PIN");

                CLPin = reader.GetString(ixOrd);             

                // TryParse into uint also rejects signs and values above 4294967295. Those PINs
                // are dropped and the user is written with no PIN.
                if ((!string.IsNullOrEmpty(CLPin)) && (!UInt32.TryParse(CLPin, out uint result)))
                {
                    // clPin should be a numeric string, if it's not then we will log a warning and ignore it
                    _logger.WarnFormat("Pin is mapped to non numeric value for user {0}, ignoring pin.", clNdfUser);
                    CLPin = null;
                }

                ixOrd = reader.GetOrdinal("CARDBASE");

                // Casting -1 to uint wraps to 4294967295, which marks a row with no card.
                NumPinDigits = (uint)(reader.IsDBNull(ixOrd) ? -1 : reader.GetInt32(ixOrd));

                ixOrd = reader.GetOrdinal("NET2DISABLED");

                var ClNet2Disabled = reader.GetBoolean(ixOrd);

                bool ClNeedsAccess;

                // The NEEDSACCESS column is only read for a positive ID, matching the query chosen
                // by the caller. Otherwise every user is treated as needing access.
                if (selectUserId <= 0)
                {
                    ClNeedsAccess = true;
                }
                else
                {
                    ixOrd = reader.GetOrdinal("NEEDSACCESS");

                    ClNeedsAccess = reader.GetBoolean(ixOrd);
                }

                // This counts rows, not users, so a user with three cards adds three. The caller
                // only tests it against zero.
                llUserCount++;

                // Rows for one user must arrive next to each other: a record is built only when
                // the ID differs from the previous row, and later rows for the same user just add
                // cards. If a user's rows are split by another user's, the second group reaches
                // Dictionary.Add with an existing key and throws.
                if (llUser != clNdfUser)
                {
                    ltUser = new UserRecord(clNdfUser)
                    {
                        ActivationDate = swActivation,
                        ExpiryDate = swExpiry,
                        NeedsAccess = ClNeedsAccess
                    };

                    ltUser.SetDisabledFlag(false);
                    // An access level above the flag value marks the user as time-zone based and
                    // routes them to the individual-permission set below; at or below it, the
                    // level is stored as a ushort allocation.
                    ltUser.SetTimeZoneUserFlag(clAccessLevel > NanoConstants.UserSetReceivedFlag);

                    // Empty or rejected PINs are stored as null so the device write gets no PIN
                    // record.
                    nanoDb.UserPins.Add(clNdfUser, string.IsNullOrEmpty(CLPin) ? null : new PinRecord(CLPin));

                    if (clAccessLevel <= NanoConstants.UserSetReceivedFlag)
                    {
                        // Access level method
                        _logger.DebugFormat("Building access-level based user {0}", clNdfUser);

                        nanoDb.Users.Add(clNdfUser, ltUser);

                        nanoDb.UsersAccessLevels.Add(clNdfUser, new AccessLevelAllocRecord((ushort)clAccessLevel));
                    }
                    else
                    {
                        _logger.DebugFormat("Building individual permission based user {0}", clNdfUser);

                        // Individual permissions method
                        nanoDb.UsersWithIndivPerms.Add(clNdfUser, ltUser);
                    }

                    // Every user gets a card list here, even if empty, because the apply step
                    // indexes UsersCards for every user.
                    nanoDb.UsersCards.Add(clNdfUser, new List<CardRecord>());

                    llUser = clNdfUser;
                }

                _logger.DebugFormat("NumPinDigits: {0}.", NumPinDigits);

                // A null CARDBASE became uint.MaxValue (4294967295) at the cast above, so that row
                // adds no card as long as NanoConstants.UserSetReceivedFlag is below that value;
                // the same bound separates card numbers from the no-card case.
                if (NumPinDigits <= NanoConstants.UserSetReceivedFlag)
                {
                    ltCard = new CardRecord(NumPinDigits);

                    ltCard.SetLostFlag(ClNet2Disabled);
                    nanoDb.UsersCards[clNdfUser].Add(ltCard);
                }
                else
                {
                    _logger.Debug("Does not have a card agement.");
                }
            }

            return llUserCount;
        }

        /// <summary>
        /// Applies the user set to nano.
        /// </summary>
        /// <param name="nanoAddress">The nano address.</param>
        /// <param name="nanoDb">The nano database.</param>
        /// <returns>
        ///   <c>true</c> if set; otherwise, <c>false</c>.
        /// </returns>
        private bool ApplyUserSetToNano(ulong nanoAddress, NanoDbInfo nanoDb)
        {
            CardRecord[] AcrdNet2Cards;
            AccessLevelAllocRecord[] alAvAssign;
            bool success;

            // Only access-level users are in this set. Each gets exactly one allocation, the level
            // read from the database.
            foreach (var item in nanoDb.Users)
            {
                alAvAssign = new AccessLevelAllocRecord[1];

                // Set allocation
                alAvAssign[0] = nanoDb.UsersAccessLevels[item.Key];

                AcrdNet2Cards = nanoDb.UsersCards[item.Key].ToArray();

                int attempt = 0;

                do
                {
                    success = this[nanoAddress].SetUserRecord(item.Value, nanoDb.UserPins[item.Key], alAvAssign, AcrdNet2Cards);

                    _logger.DebugFormat("NCMEM{0}: UserSet:{1},User:{2}", EUI64MAC.AddressToFormattedValue(nanoAddress), success, item.Value.User);

                    // A device that can't be kept awake ends the whole download with false, even
                    // for users already written. A failed write with the device still awake is
                    // tried again.
                    bool wasKept = KeepEasyProxNanoAwake(nanoAddress);

                    if (!wasKept)
                    {
                        _logger.WarnFormat("Unable to download latest data to Nano {0}", EUI64MAC.MacAddressToSerialNumber(nanoAddress));
                        return false;
                    }
                    else if (success)
                    {
                        break;
                    }
                }
                while (attempt++ < 4);
            }

            // And set individual permissions-based users for this nano
            foreach (KeyValuePair<uint, UserRecord> user in nanoDb.UsersWithIndivPerms)
            {
                AcrdNet2Cards = nanoDb.UsersCards[user.Key].ToArray();

                // The scalar defaults to -1 when there is no result, and the ushort cast turns
                // that into 65535.
                var wOBitmap = (ushort)DataProvider.ExecuteScalar(NanoQuery.DetermineSiteFromNano, new SqlParameter("@SerialNumber", (long)this[nanoAddress].Eui64Mac.SerialNumber), new SqlParameter("@UserId", (long)user.Key));

                _logger.DebugFormat("Dynamic O Bitmap: {0}.", wOBitmap);

                _logger.Debug("Applying individual permission user.");

                int attempt = 0;

                do
                {
                    success = this[nanoAddress].SetUserRecord(user.Value, nanoDb.UserPins[user.Key], wOBitmap, AcrdNet2Cards);

                    // if the action was to set a reinstated user then the session is left open
                    if (!this[nanoAddress].Reinstating)
                    {
                        // A failed EndSession overrides a successful write, so the retry loop
                        // sends the user again.
                        success = this[nanoAddress].EndSession();
                    }

                    _logger.InfoFormat("ApplyUserSetToNano {0}, >@ user:{1}, success = {2}", this[nanoAddress].Eui64Mac.FormattedValue, user.Key, success);

                    bool wasKept = KeepEasyProxNanoAwake(nanoAddress);

                    if (!wasKept)
                    {
                        _logger.WarnFormat("Unable to download latest data to Nano {0}", EUI64MAC.MacAddressToSerialNumber(nanoAddress));
                        return false;
                    }
                    else if (success)
                    {
                        break;
                    }
                }
                while (attempt++ < 4);

                if (!success)
                {
                    _logger.ErrorFormat("ApplyUserSetToNano {0} failed to set user {1}", user.Value, this[nanoAddress].Eui64Mac.FormattedValue);
                    // This stops the remaining individual-permission users for this device, and
                    // the method returns false.
                    return false;
                }
            }

            return true;
        }

        private void CorrelateSignalStrengths()
        {
            List<ulong> nanosToPopulate = new List<ulong>();

            try
            {
                _logger.Info("Started CorrelateSignalStrengths");

                // This value is the count of networks across which it 
                // is safe to list responses. It starts at zero and is
                // updated from the count of connected networks
                uint safeListingCount = 0;

                // list of keys for iterating in the main while
                List<ulong> keysList = new List<ulong>();

                while (!App.ShuttingDown)
                {
                    try
                    {
                        keysList.Clear();

                        keysList.AddRange(Instance.Keys);

                        // Except adds only keys not already listed, so existing entries keep their
                        // order. Devices removed from the dictionary stay in this list, which is
                        // why ContainsKey is checked before each call.
                        nanosToPopulate.AddRange(keysList.Except(nanosToPopulate));

                        // Address 0 is never processed.
                        nanosToPopulate.RemoveAll( n => n <= 0 );

                        // Get the count of connected networks according to the AirChannels collection
                        if (AirChannels.HasBeenInited)
                        {
                            var connectedCount = AirChannels.Instance.Count(c => c.Value.IsConnected);

                            var nanosCount = nanosToPopulate.Count;

                            // Rounds up the share of devices per connected network. With 10
                            // devices and 3 networks, 10 / 3 = 3, and 3 * 3 = 9 < 10, so the check
                            // below raises it to 4. Zero connected networks gives 0.
                            var currentSafeListingCount = (connectedCount > 0)
                                                        ? Convert.ToUInt32(nanosCount / connectedCount)
                                                        : 0;

                            // The long cast keeps the product from wrapping before the compare.
                            if (((long)currentSafeListingCount * connectedCount) < nanosCount)
                            {
                                currentSafeListingCount += 1;
                            }

                            // If the current safe listing count is different from that last used
                            // then change it to the new value
                            if (currentSafeListingCount != safeListingCount)
                            {
                                safeListingCount = currentSafeListingCount;
                                _logger.InfoFormat("CorrelateSignalStrengths has updated the safe count to {0}", safeListingCount);
                            }

                            // Call the processing function on each of the Nanos - to handle the 
                            // issue of rebinding and rebalancing networks as required
                            foreach (ulong macAddress in nanosToPopulate)
                            {
                                // If the system is shutting down then bail out immediately
                                if (App.ShuttingDown)
                                {
                                    break;
                                }

                                // Only call the balancer if the Nano is still in the list. It may have
                                // disconnected and been removed since we constructed our list of 
                                // Nanos to try and process.
                                if (this.ContainsKey(macAddress))
                                {
                                    this[macAddress].CorrelateBssResponsesAndRebindIfRequired(currentSafeListingCount);
                                }
                            }
                        }
                    }
                    catch (Exception exg)
                    {
                        _logger.Error(exg);

                        // After any error the working list is rebuilt from the current keys, which
                        // also drops devices that have gone.
                        nanosToPopulate.Clear();
                        nanosToPopulate.AddRange(Instance.Keys);
                    }

                    // Paces the loop to about one pass per second, including after an error.
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                _logger.Info("Stopped CorrelateSignalStrengths");
                // Runs whether the loop ended by shutdown or by an exception escaping the outer
                // try, so the field never points at a stopped correlator.
                _signalStrengthCorrelator = null;
            }
        }

        /// <summary>
        /// Determines whether the specified year is a leap year.
        /// </summary>
        /// <param name="year">
        /// The year.
        /// </param>
        /// <returns>
        /// The year's divisible by 4 unless it's divisible by 100, but is divisible by 400 if it is
        /// divisible by 100.
        /// </returns>
        private static bool LeapYear(int year)
        {
            // 2024 and 2000 are leap years; 1900 is not, since it divides by 100 but not by 400.
            return ((year % 4 == 0) && (year % 100 != 0) || (year % 400 == 0)) ? true : false;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        private void Dispose()
        {
            this.Dispose(true);

            // GC.SuppressFinalize(Object) requests that the system not call the finalizer for the specified object.
            // For example, if an object's Finalize method performs the cleanup operations, 
            // then calling Dispose and then calling GC.SuppressFinalize prevents Finalize
            // from performing the same cleanup operations twice.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether the method should dispose.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Stop the decrement online status thread
                    _runDecrementOnlineStatusCountdown = false;

                    if (this._decrementOnlineStatusCountdownThread != null)
                    {
                        // Each thread gets NanoConstants.ShortDelay to exit before it is aborted,
                        // so shutdown is bounded by about twice that delay.
                        var exitStatus = this._decrementOnlineStatusCountdownThread.Join(NanoConstants.ShortDelay);

                        if (!exitStatus)
                        {
                            this._decrementOnlineStatusCountdownThread.Abort();
                            _logger.ErrorFormat("Force aborted decrement online status countdown thread");
                        }

                        this._decrementOnlineStatusCountdownThread = null;
                    }

                    // Stop the decrement asleep status thread
                    if (this._decrementAsleepStatusCountdownThread != null)
                    {
                        var exitStatus = this._decrementAsleepStatusCountdownThread.Join(NanoConstants.ShortDelay);

                        if (!exitStatus)
                        {
                            this._decrementAsleepStatusCountdownThread.Abort();
                            _logger.ErrorFormat("Force aborted decrement asleep status countdown thread");
                        }

                        this._decrementAsleepStatusCountdownThread = null;
                    }

                    // Kill the real time clock update timer
                    if (this._realTimeClockUpdateTimer != null)
                    {
                        // Disposing the timer here stops further clock updates firing into a
                        // disposed instance.
                        this._realTimeClockUpdateTimer.Dispose();
                        this._realTimeClockUpdateTimer = null;
                    }

                    if (_databaseBatteryEventWriter != null)
                    {
                        _databaseBatteryEventWriter.Dispose();
                        _databaseBatteryEventWriter = null;
                    }
                }
            }

            // Set even when disposing is false, so later calls never attempt the managed cleanup.
            this._disposed = true;
        }

        private void NanoStatusChangeNotificationEvent(object sender, Net2NotificationEventArgs e)
        {
            this.RaiseNet2EventNotificationEvent(e.Notification);
        }

        private void RaiseNet2EventNotificationEvent(Net2Notification notification)
        {
            // Copying to a local means a handler removed between the null check and the call can't
            // cause a null dereference.
            var eventHandler = Net2EventNotificationEvent;

            eventHandler?.Invoke(this, new Net2NotificationEventArgs(notification));
        }
    }
}
