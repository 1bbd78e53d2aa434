/*
 * Tracks the latest entry and exit event for each token-and-area pair in a shared in-memory
 * dictionary, and uses it to predict whether an anti-passback check will allow a new event.
 * Callers record events through Add and remove them through the Clear methods; the per-user,
 * per-token and per-area clears run on thread-pool threads, and the user and area clears first
 * read from the database. PredictAPBEventOutcome reads the area, direction, passback type and
 * lockout from a supplied DataSet, then checks one or two areas through GetEntryOrExitValidity.
 * Clears share one lock and predictions another, while Add and ClearAll take neither.
 */
namespace Zalleren.Net2.CommsServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using log4net;
    using Zalleren.Net2.Utils;

    public static class AntiPassbackVerification
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by UserLocationKey; each value is the last event stored under that key.
        /// </summary>
        private static readonly ConcurrentDictionary<string, UserLocation> _userLocationTracker = new ConcurrentDictionary<string, UserLocation>();
        private static readonly object _lockPrediction = new object();
        /// <summary>
        /// Serialises the token and area clears against each other. Add, ClearAll and the query
        /// methods don't take it and rely on the dictionary's own thread safety.
        /// </summary>
        private static readonly object _userLocationTrackerLock = new object();

        public static void Add(UserLocation userLocation)
        {
            // A second Add with the same key replaces the earlier record, so later events
            // overwrite older ones instead of accumulating.
            _userLocationTracker.AddOrUpdate(userLocation.UserLocationKey, userLocation, (key, oldValue) => userLocation);
        }

        public static void ClearUser(uint userID)
        {
            // Returns at once, because the database lookup and the removal run later on a pool
            // thread. A query made right after this call may still see the user's records.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ClearUserThreadWorker), userID);
        }

        private static void ClearUserThreadWorker(object userID)
        {
            int userId = Convert.ToInt32(userID);
            // Each Token value returned is used as an AcuTableIndex and cleared synchronously in
            // this worker through the int overload of ClearToken.
            DataSet ds = DataProvider.GetDataSet(string.Format(CultureInfo.CurrentCulture, "SELECT Token FROM T_TOKENDATA_NOBLOBS where UserNumber ={0};", userId));
            if (ds != null) {
                if (ds.Tables.Count > 0) {
                    for (int index = 0; index < ds.Tables[0].Rows.Count; index++) {
                        ClearToken(Convert.ToInt32(ds.Tables[0].Rows[index]["Token"]));
                    }
                }
            }
        }

        public static void ClearToken(uint tokenNumber)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ClearTokenThreadWorker), tokenNumber);
        }

        private static void ClearTokenThreadWorker(object tokenNumber)
        {
            // Convert.ToInt32 yields an int, so this call resolves to the private overload below
            // rather than queuing again through the public uint one.
            ClearToken(Convert.ToInt32(tokenNumber));
        }

        private static void ClearToken(int acuTableIndex)
        {
            lock (_userLocationTrackerLock) {
                if (!_userLocationTracker.IsEmpty) {
                    // Copies a snapshot of the values so entries can be removed while iterating.
                    // Values returns a point-in-time copy, so a concurrent Add cannot break it.
                    UserLocation[] tokensForClear = _userLocationTracker.Values.ToArray();
                    // Matches on AcuTableIndex alone, so the entry and exit records for every area
                    // of this token are removed.
                    var removeWhere = from tmp in tokensForClear
                                      where tmp.AcuTableIndex == acuTableIndex
                                      select tmp;
                    foreach (UserLocation location in removeWhere) {
                        try {
                            UserLocation value;
                            _userLocationTracker.TryRemove(location.UserLocationKey, out value);
                        } catch (Exception ex) {
                            _logger.ErrorFormat("Error clearing userLocation {0}", ex);
                        }
                    }
                } else {
                    _logger.InfoFormat("Trying to clear external controller id {0}, but there is no token data", acuTableIndex);
                }
            }
        }

        public static void ClearArea(uint address)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(ClearAreaThreadWorker), address);
        }

        private static void ClearAreaThreadWorker(object address)
        {
            int subAddr = Convert.ToInt32(address);
            // The address lookup passes -1 to ExecuteScalar as its second argument, and the
            // resulting area id selects which records ClearArea removes.
            ClearArea(DataProvider.ExecuteScalar(string.Format(CultureInfo.CurrentCulture, "SELECT AreaID FROM AreaToIO WHERE Address = {0};", subAddr), -1));
        }

        private static void ClearArea(int areaId)
        {
            lock (_userLocationTrackerLock) {
                if (!_userLocationTracker.IsEmpty) {
                    UserLocation[] eventsForClear = _userLocationTracker.Values.ToArray();
                    var userLocations = from tmp in eventsForClear
                                        where tmp.AreaId == areaId
                                        select tmp;
                    foreach (UserLocation userLocation in userLocations) {
                        try {
                            UserLocation value;
                            _userLocationTracker.TryRemove(userLocation.UserLocationKey, out value);
                        } catch (ArgumentNullException) {
                            _logger.InfoFormat("No events found matching the given criteria {0}", userLocation.UserLocationKey);
                        }
                    }
                } else {
                    _logger.InfoFormat("Trying to clear area id {0}, but there is no event data", areaId);
                }
            }
        }

        public static void ClearAll()
        {
            // Runs on the caller's thread without the clear lock, unlike the other clears.
            _userLocationTracker.Clear();
        }

        public static string GetUserLocationKey(int acuTableIndex, int areaId, bool isEntryEvent)
        {
            // Example: index 5, area 3 and an entry event give "5_3_True"; the exit record for the
            // same pair uses "5_3_False".
            return acuTableIndex.ToString(CultureInfo.CurrentCulture)
                + "_"
                + areaId.ToString(CultureInfo.CurrentCulture)
                + "_"
                + isEntryEvent.ToString(CultureInfo.CurrentCulture);
        }

        public static bool NoTokenDataAvailable(int acuTableIndex, int areaId)
        {
            // True only when neither the entry record nor the exit record exists for this pair.
            return NoTokenDataAvailable(GetUserLocationKey(acuTableIndex, areaId, true))
                && NoTokenDataAvailable(GetUserLocationKey(acuTableIndex, areaId, false));
        }

        public static bool NoTokenDataAvailable(string userLocationKey)
        {
            return _userLocationTracker.ContainsKey(userLocationKey) == false;
        }

        public static bool TokenIsInArea(int acuTableIndex, int areaId)
        {
            // As token tracking is done based on Acu, True means inside, False means outside
            string entryKey = GetUserLocationKey(acuTableIndex, areaId, true);

            //if there is no latest entry data available, the result of this prediction would be false
            if (NoTokenDataAvailable(entryKey)) {
                return false;
            }

            // A concurrent clear can remove the key after the ContainsKey check, so the value is
            // read with TryGetValue.
            UserLocation mostRecentEntry;
            if (!_userLocationTracker.TryGetValue(entryKey, out mostRecentEntry)) {
                return false;
            }
            string exitKey = GetUserLocationKey(acuTableIndex, areaId, false);
            //if there is no latest exit data available, the result of the prediction would be true
            if (NoTokenDataAvailable(exitKey)) {
                return true;
            }

            UserLocation mostRecentExit;
            if (!_userLocationTracker.TryGetValue(exitKey, out mostRecentExit)) {
                return true;
            }
            // Example: an entry at 10:05 and an exit at 10:00 give true, meaning inside. Equal
            // times give false.
            return mostRecentExit.EventTime < mostRecentEntry.EventTime;
        }

        public static bool TokenHasEnteredOrExitedAreaWithinLockoutPeriod(int acuTableIndex, int areaId, bool isEntryEvent, int lockoutSeconds, DateTime eventTime)
        {
            return TokenHasEnteredOrExitedAreaWithinLockoutPeriod(GetUserLocationKey(acuTableIndex, areaId, isEntryEvent), isEntryEvent, lockoutSeconds, eventTime);
        }

        public static bool TokenHasEnteredOrExitedAreaWithinLockoutPeriod(string userLocationKey, bool isEntryEvent, int lockoutSeconds, DateTime eventTime)
        {
            // If no token data is available, predict false as it means that the token has not previously entered or exited the target area
            if (NoTokenDataAvailable(userLocationKey)) {
                return false;
            }

            // Event time is beyond the UserLocation event time plus the lockout period & the lockout period is not 0.
            UserLocation fetchedUserLocation;
            if (!_userLocationTracker.TryGetValue(userLocationKey, out fetchedUserLocation)) {
                return false;
            }
            // A lockoutSeconds of 0 skips this expiry, so any stored record counts as within the
            // lockout. Example: with a lockout of 30 and a stored time of 10:00:00, a new event at
            // 10:00:45 is 45s later, which exceeds 30s, so the result is false. An event at
            // 10:00:20 falls through to the direction check. An eventTime earlier than the stored
            // one gives a negative span and never expires.
            if (eventTime - fetchedUserLocation.EventTime > new TimeSpan(0, 0, lockoutSeconds) && lockoutSeconds != 0) {
                return false;
            }

            // Check if the event name is the same. E.g. both are entry events or both are exit events
            return fetchedUserLocation.IsEntryEvent == isEntryEvent;
        }

        public static UserLocation MostRecentAreaEvent(int areaId)
        {
            // Returned as the result when no record matches areaId. Because the test below uses a
            // strict greater-than, the first record found wins when times are equal.
            UserLocation result = new UserLocation();

            // Enumerating a ConcurrentDictionary doesn't throw on concurrent changes, but it isn't
            // a snapshot, so records added or removed meanwhile may or may not be seen.
            foreach (KeyValuePair<string, UserLocation> entry in _userLocationTracker) {
                UserLocation currentUserLocation = entry.Value;
                if (currentUserLocation.AreaId == areaId && currentUserLocation.EventTime > result.EventTime) {
                    result = currentUserLocation;
                }
            }

            return result;
        }

        public static bool PredictAPBEventOutcome(long Address, int SubAddr, DataSet apbDataSet, int acuTableIndex, DateTime eventTime)
        {
            // Sorting by the sub-address column lets Find locate the row whose key equals Address.
            // The code then indexes that row directly, so Address must match a row.
            apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView.Sort = DbTablesAndColumns.ColumnSubAddress;
            int i = apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView.Find(Address);
            // The event counts as an entry when the row's IsEntryNotExit value differs from
            // SubAddr.
            bool isEntryEvent = (short)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[i].Row[DbTablesAndColumns.ColumnIsEntryNotExit] != SubAddr;
            int areaId = (int)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[i].Row[DbTablesAndColumns.ColumnAreaID];
            // The filter narrows the view to this area's rows, and the type and lockout come from
            // the first of them. The Sort and RowFilter changes stay on the supplied DataSet after
            // the call.
            apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView.RowFilter = DbTablesAndColumns.ColumnAreaID + "=" + areaId.ToString();
            AntiPassback apbType = (AntiPassback)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[0].Row[DbTablesAndColumns.ColumnAntiPassbackType];
            int lockoutSeconds = (int)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[0].Row[DbTablesAndColumns.ColumnAntiPassbackLockout];
            _logger.Info("predicting outcome of AntiPassBack");
            bool firstResult = GetEntryOrExitValidity(acuTableIndex, ref eventTime, areaId, isEntryEvent, lockoutSeconds, apbType);
            // Any remaining row belongs to another area linked to the same address. Only the first
            // such row is checked, with the direction flipped, so entering one area is checked as
            // leaving the other.
            apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView.RowFilter = DbTablesAndColumns.ColumnAreaID + "<>" + areaId.ToString();
            if (apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView.Count != 0) {
                isEntryEvent = !isEntryEvent;
                areaId = (int)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[0][DbTablesAndColumns.ColumnAreaID];
                apbType = (AntiPassback)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[0].Row[DbTablesAndColumns.ColumnAntiPassbackType];
                lockoutSeconds = (int)apbDataSet.Tables[DbTablesAndColumns.TableAreasToIo].DefaultView[0].Row[DbTablesAndColumns.ColumnAntiPassbackLockout];
                bool secondResult = GetEntryOrExitValidity(acuTableIndex, ref eventTime, areaId, isEntryEvent, lockoutSeconds, apbType);
                // Both checks must pass for the event to be predicted valid.
                return firstResult && secondResult;
            } else
                return firstResult;
        }

        private static bool GetEntryOrExitValidity(int acuTableIndex, ref DateTime eventTime, int areaId, bool isEntryEvent, int lockoutSeconds, AntiPassback apbType)
        {
            // Serialises predictions only with each other. Clears and Add can still change the
            // dictionary between the queries made within one prediction.
            lock (_lockPrediction) {
                switch (apbType) {
                    case AntiPassback.Logical:
                        // Example: a token entered at 10:00 with no exit, so TokenIsInArea is
                        // true. A new entry (true) gives true != true, which is false, so it is
                        // predicted invalid, while an exit is predicted valid.
                        return NoTokenDataAvailable(acuTableIndex, areaId) ||
                            TokenIsInArea(acuTableIndex, areaId) != isEntryEvent;
                    case AntiPassback.Timed:
                        // Valid unless a record for the same direction falls within the lockout.
                        return TokenHasEnteredOrExitedAreaWithinLockoutPeriod(acuTableIndex, areaId, isEntryEvent, lockoutSeconds, eventTime) == false;
                    case AntiPassback.LogicalAndTimed:
                        // With no stored data the first clause is false, but the lockout query
                        // returns false, so the event is still predicted valid.
                        return (TokenIsInArea(acuTableIndex, areaId) != isEntryEvent
                            && NoTokenDataAvailable(acuTableIndex, areaId) == false)
                            || !TokenHasEnteredOrExitedAreaWithinLockoutPeriod(acuTableIndex, areaId, isEntryEvent, lockoutSeconds, eventTime);
                    default:
                        _logger.Error("Unable to predict the AntiPassBack outcome for an unknown AntiPassBack type");
                        // Unknown types are logged and then predicted valid.
                        return true;
                }
            }
        }
    }
}
