/*
 * Tracks how many users are in each managed area and tells door controllers to restrict or allow
 * access once an area reaches its maximum. Start loads three cached tables from the database
 * (controller boundaries, user locations and area limits) and starts a queue whose consumer task
 * takes each posted event in turn. For each event it finds the user, moves them to the area on the
 * side of the controller they used, recounts occupancy and sends lock messages where needed. A
 * one-minute timer recounts and resends, so users drop out of a count once their last access is
 * older than the working-hours window. The consumer, the timer and RefreshAll share the tables
 * under one lock.
 */
using System;
using System.Data;
using System.Threading.Tasks.Dataflow;
using log4net;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer
{
    using Zalleren.Net2.CommsServerUtils;
    using Zalleren.Net2.Utils;
    using log4net;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Threading.Tasks.Dataflow;
    using System.Timers;

    public sealed class OccupancyManagementSingleton
    {
        /// <summary>
        /// Read once in Start; when false, every public entry point returns early and _buffer stays
        /// null.
        /// </summary>
        private bool _featureEnabled;
        private bool _running;
        /// <summary>
        /// Queue between callers of AddEventToQueue and the single consumer loop in
        /// StartConsumeAsync.
        /// </summary>
        private BufferBlock<Net2Event> _buffer;
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private CommsChannels _commsChannels;
        /// <summary>
        /// One row per controller address, with the area reached through subaddress 1 in "In" and
        /// through subaddress 2 in "Out".
        /// </summary>
        private DataTable _areaBoundries;
        /// <summary>
        /// One row per area with its limit, the in-memory CurrentOccupancy count and the last lock
        /// state sent (IsLocked, 0 or 1).
        /// </summary>
        private DataTable _occupancy;
        private DataTable _userLocations;
        /// <summary>
        /// Number of hours back from now in which a user's last access still counts them as present
        /// in an area.
        /// </summary>
        private int _workingHours = 202;

        private System.Timers.Timer timeCheckTimer;
        // The consumer task, the timer and RefreshAll run on different threads and all change the
        // cached tables, so each takes this lock for its pass.
        private readonly object _cacheLock = new object();



        /// <summary>
        /// Inner joins keep a controller only when it has a gateway on both subaddress 1 and
        /// subaddress 2, so controllers with one side configured never appear in the boundary
        /// table.
        /// </summary>
        private const string GetBoundries = @"select 
	p.Address, 
	agt1.ToAreaID as 'In', 
	agt2.ToAreaID as 'Out' 
from Peripherals p 
inner join 
	(select p.Address, ag.ToAreaID, p.SubAddr from [Area gateways] ag inner join Peripherals p on p.PeripheralID = ag.PeripheralID where SubAddr = 1) agt1 
	on p.Address = agt1.Address
inner join 
	(select p.Address, ag.ToAreaID, p.SubAddr from [Area gateways] ag inner join Peripherals p on p.PeripheralID = ag.PeripheralID where SubAddr = 2) agt2 
	on p.Address = agt2.Address 
where p.SubAddr = 0
order by p.address";
        private const string GetUserLocation = "select UserID, CurrentAreaID, LastAccessTime from Users where UserID > 0 and Active = 1";
        /// <summary>
        /// Areas without an OccupancyManagement row get a limit of 10 and no restriction;
        /// CurrentOccupancy and IsLocked start at 0 and are filled in memory.
        /// </summary>
        private const string GetAreasAndMaxOccupancy = @"
select a.AreaID, ISNULL(om.MaximumOccupancy, 10) as MaximumOccupancy, ISNULL(om.RestrictAccess, 0) as RestrictAccess, 0 as CurrentOccupancy, 0 as IsLocked from Areas a
left join OccupancyManagement om on a.AreaID = om.AreaID
where a.AreaID > 1000000";

        private OccupancyManagementSingleton()
        {
            
        }

        private static readonly OccupancyManagementSingleton instance = new OccupancyManagementSingleton();

        public static OccupancyManagementSingleton Instance => instance;

        public void Start(CommsChannels commsChannels)
        {
            // A second Start would otherwise create a second buffer, consumer task and timer.
            if (_running) return; //shouldn't happen, but just in case
            _featureEnabled = Settings.IsOccupancyManagementEnabled;
            if (!_featureEnabled) return;

            _commsChannels = commsChannels;
            _buffer = new BufferBlock<Net2Event>();
            // Not awaited: the loop runs in the background until Stop completes the buffer and the
            // remaining items are drained.
            StartConsumeAsync(_buffer);

            timeCheckTimer = new System.Timers.Timer();
            RefreshAll();
           
            timeCheckTimer.Interval = 60000;
            timeCheckTimer.Start();          
            timeCheckTimer.Elapsed += OnTimedEvent;                  

            // Set last, so events consumed during the initial RefreshAll are dropped by
            // ShouldProcessEvent rather than applied to half-loaded tables.
            _running = true;
        }

        public void Stop()
        {
            if (_buffer != null)
            {
                // Completing lets OutputAvailableAsync return false once the queue is empty, which
                // ends the consumer loop; later Post calls are declined.
                _buffer.Complete();
            }

            if (timeCheckTimer != null)
            {
                timeCheckTimer.Elapsed -= OnTimedEvent;
                timeCheckTimer.Stop();
            }

            _running = false;
        }

        public void AddEventToQueue(Net2Event queue)
        {
            if (!_featureEnabled) return;
            // The result of Post is ignored, so an event offered after Stop is silently lost.
            DataflowBlock.Post(_buffer, queue);
        }

        public void RefreshAll()
        {
            if (!_featureEnabled) return;
            lock (_cacheLock)
            {
                RefreshBoundries();
                // With no boundaries nothing can be counted, so the other tables keep their
                // previous contents (null on the first call).
                if (_areaBoundries.Rows.Count > 0)
                {
                    RefreshUserLocations();
                    // Working hours and user locations must be loaded before RefreshOccupancy, and
                    // RefreshOccupancyAreas resets every count to 0, so RefreshOccupancy has to
                    // follow it.
                    RefreshWorkingHours();
                    RefreshOccupancyAreas();
                    RefreshOccupancy();
                    // Forced, so every controller is sent its current state after a reload,
                    // whatever IsLocked held before.
                    RefreshLocks(true);
                }
            }
        }

        /// <summary>
        /// Resends the cached lock state for both sides of one controller without recounting:
        /// subaddress 1 gets the In area's state and subaddress 2 the Out area's.
        /// </summary>
        public void RefreshACULockFromCache(Net2Event evt)
        {
            if (!ShouldProcessEvent(evt)) return;

            var areas = _areaBoundries.Select($"Address = {evt.Addrs}").FirstOrDefault();
            int inArea = Convert.ToInt32(areas["In"]);
            int outArea = Convert.ToInt32(areas["Out"]);

            DataRow occupancyStatusInArea = null;
            DataRow occupancyStatusOutArea = null;

            occupancyStatusInArea = _occupancy.Select($"AreaID = {inArea}")
                                              .FirstOrDefault();

            occupancyStatusOutArea = _occupancy.Select($"AreaID = {outArea}")
                                               .FirstOrDefault();

            if (occupancyStatusInArea != null)
            {
                var restrict = Convert.ToInt32(occupancyStatusInArea["CurrentOccupancy"]) >= Convert.ToInt32(occupancyStatusInArea["MaximumOccupancy"]) ? true : false;
                SendLockMessage(evt.Addrs, 1, restrict);
            }
            if (occupancyStatusOutArea != null)
            {
                var restrict = Convert.ToInt32(occupancyStatusOutArea["CurrentOccupancy"]) >= Convert.ToInt32(occupancyStatusOutArea["MaximumOccupancy"]) ? true : false;
                SendLockMessage(evt.Addrs, 2, restrict);
            }
        }

        public void RefreshUserLocations()
        {
            // These Refresh methods take no lock themselves; RefreshAll, the consumer and the
            // timer call them inside _cacheLock.
            _userLocations = DataProvider.GetDataSet(GetUserLocation).Tables[0];
        }

        public void RefreshBoundries()
        {
            _areaBoundries = DataProvider.GetDataSet(GetBoundries).Tables[0];
        }

        public void RefreshOccupancyAreas()
        {
            _occupancy = DataProvider.GetDataSet(GetAreasAndMaxOccupancy).Tables[0];
        }           

        /// <summary>
        /// Only areas with RestrictAccess set are recounted; the others keep the 0 loaded by the
        /// query. For example, with _workingHours 12 at 18:00, only users whose LastAccessTime is
        /// after 06:00 that day and whose CurrentAreaID is the area are counted.
        /// </summary>
        public void RefreshOccupancy()
        {
            var dt = DateTime.Now;
            var backTime = dt.AddHours(_workingHours * -1);
            foreach (DataRow r in _occupancy.Rows)
            {
                if ((bool)r["RestrictAccess"])
                {
                    string query = $"LastAccessTime > '{backTime.ToString("yyy-MM-dd HH:mm:ss.000")}'";

                    var area = _userLocations.Select($"CurrentAreaID = {r["AreaID"].ToString()} and {query}");
                    r["CurrentOccupancy"] = Convert.ToInt32(area.Length);
                }
            }
        }

        public void RefreshWorkingHours()
        {
            byte[] whBytes = DataProvider.GetApplicationSetting("AR_OCCMGMT", "WORKING_HOURS", "201");
            if (whBytes == null)
            {
                _workingHours = 202;
                return;
            }
            // The stored bytes are reversed before BitConverter reads them, so a stored 00 00 00
            // 0C reads as 12 on a little-endian machine.
            Array.Reverse(whBytes);
            _workingHours = BitConverter.ToInt32(whBytes, 0);
        }

        public void RefreshLocks(bool forceUpdate)
        {
            foreach (DataRow r in _occupancy.Rows)
            {
                int currentOccupancy = Convert.ToInt32(r["CurrentOccupancy"]);
                int maximumOccpancy = Convert.ToInt32(r["MaximumOccupancy"]);

                // An area is locked when the count has reached the limit, e.g. 10 users with a
                // limit of 10.
                var locked = currentOccupancy >= maximumOccpancy ? true : false;

                //There will be one or two boundaries for each area
                foreach (DataRow boundry in _areaBoundries.Rows)
                {
                    var addresses = Convert.ToUInt32(boundry["Address"]); //Work around needed as parameter is set as an unsigned int
                    var areaID = Convert.ToInt32(r["AreaID"]);
                    var inArea = Convert.ToInt32(boundry["In"]);
                    var outArea = Convert.ToInt32(boundry["Out"]);

                    //The supplied area is the same area as the in area on the boundry
                    if (areaID == inArea)
                    {                        
                        //Sending a message has a cost, only send a message if the door needs to be restricted, or has been previously restricted and needs removing
                        if(forceUpdate || Convert.ToInt32(r["IsLocked"]) != (locked == true ? 1 : 0) || locked == true)
                            SendLockMessage(addresses, 1, locked != false && inArea != outArea);
                    }

                    //The supplied area is the same area as the out area on the boundry
                    if (areaID == outArea)
                    {
                        if (forceUpdate || Convert.ToInt32(r["IsLocked"]) != (locked == true ? 1 : 0) || locked == true)
                            SendLockMessage(addresses, 2, locked != false && inArea != outArea);
                    }
                }
                // Recorded after all boundaries are handled, so the next non-forced pass can
                // compare against the state just sent.
                r["IsLocked"] = locked == true ? 1 : 0;
            }
        }

        public bool ShouldAccessBeGranted(Net2Event evt)
        {
           if (!_featureEnabled) return true;

            var boundry = _areaBoundries.Select($"Address = {evt.Addrs}").FirstOrDefault();
            // A controller without a boundary (no gateway on both subaddresses, or none loaded)
            // is not occupancy-managed, so access is not held back.
            if (boundry == null) return true;
            // Subaddress 1 leads into the In area and any other subaddress into the Out area; the
            // check is made on the area being entered.
            var inArea = Convert.ToInt32(boundry[evt.SubAddrs == 1 ? "In" : "Out"]);
            var area = _occupancy.Select($"AreaID = {inArea}").FirstOrDefault();
            // An area without an occupancy row is not counted either (see ShouldProcessEvent).
            if (area == null) return true;

            var currentOccupany = Convert.ToInt32(area["CurrentOccupancy"]);
            var maximumOccupancy = Convert.ToInt32(area["MaximumOccupancy"]);
                        
            // For example, a count of 9 against a limit of 10 admits, while 10 against 10 refuses.
            return currentOccupany < maximumOccupancy ? true : false;
        }

        private async Task StartConsumeAsync(ISourceBlock<Net2Event> source)
        {
            while (await source.OutputAvailableAsync())
            {
                // Only this loop receives from the buffer, so events are applied one at a time in
                // posting order.
                Net2Event evt = source.Receive();
                lock (_cacheLock)
                {
                    if(ShouldProcessEvent(evt))
                    {
                        UpdateOccupancyCache(evt);
                        RefreshLocks(false);
                    }
                }
            }            
        }

        private bool ShouldProcessEvent(Net2Event evt)
        {
            if(_featureEnabled == false || _running == false) return false;
            if (_areaBoundries == null) return false;
            //If we have just started the service, let the _areaBoundries cache catch up
            if (_areaBoundries.Rows.Count < 1 || _occupancy.Rows.Count < 1) return false;

            var boundry = _areaBoundries.Select($"Address = {evt.Addrs}").FirstOrDefault();
            if (boundry == null) return false;

            var inArea = Convert.ToInt32(boundry["In"]);
            var outArea = Convert.ToInt32(boundry["Out"]);

            //If we are not interested about this area, ignore
            if(inArea != outArea)
                if(_occupancy.Select($"AreaID = {inArea}").Length < 1 && _occupancy.Select($"AreaID = {outArea}").Length < 1) return false;
                        
            return true;
        }

        private bool SendLockMessage(uint address, byte subAddress, bool maxReached)
        {
            // Payload is [subaddress, 1 to restrict or 0 to allow], queued as very urgent on the
            // channel that owns the controller's address.
            var data = new byte[2];
            data[1] = (byte)(maxReached ? 1 : 0);
            data[0] = subAddress;
            var message = new Net2Message(address, 1, (FunctionCodes) 203, data);
            var channel = _commsChannels.GetChannelByAddress(message.Address);

            if (channel != null)
            {
                _logger.InfoFormat("Sent lock status ({0}) to {1} subaddress {2}", maxReached == true ? "Restrict Access" : "Allow Access", message.Address, subAddress);
                channel.AddVeryUrgentMessage(message);
                return true;
            }
            else
            {
                _logger.WarnFormat("Couldn't send message for ACU {0} lock status as there isn't a channel for this machine.", message.Address); 
                return false;
            }

        }
      
        private int GetUserIDFromEvent(Net2Event evt)
        {
            var query = @"select UserID from Events where PeripheralAddress = @addr and PeripheralSubaddress = @saddr and CardNumber = @cardno and EventDescriptionCode = @ec";
            var sqlParams = new SqlParameter[]
            {
                new SqlParameter("addr", (int)evt.Addrs), new SqlParameter("saddr", (int)evt.SubAddrs), new SqlParameter("cardno", (int)evt.CardNumber), new SqlParameter("ec", evt.EventTypeAsInt)

            };
            var ds = DataProvider.GetDataSet(query, sqlParams);
            // Zero or several matching event rows both give -1.
            if (ds.Tables[0].Rows.Count == 1) return Convert.ToInt32(ds.Tables[0].Rows[0]["UserID"]); else return -1;
        }

        private void UpdateOccupancyCache(Net2Event evt, bool secondAttempt = false)
        {
            var userId = GetUserIDFromEvent(evt);
            // A user ID of -1 never matches, since user locations are loaded only for IDs above 0,
            // so such an event reaches the retry and then the error log.
            var userLocations = _userLocations.Select($"UserID = {userId}").FirstOrDefault();
            if (userLocations == null)
            {
                if (!secondAttempt)
                {
                    RefreshUserLocations();
                    // The retry is limited to one reload of the user locations, for users added
                    // since the last load.
                    UpdateOccupancyCache(evt, true);
                    return;
                }
            }

            if (userLocations == null && secondAttempt)
            {
                _logger.ErrorFormat("Attempted to update the user location but failed");
                return;
            }
            // Moves the user to the area on the side of the controller they used, then recounts
            // every restricted area from the updated table.
            var newArea = Convert.ToInt32(_areaBoundries.Select($"Address = {evt.Addrs}").FirstOrDefault()[evt.SubAddrs == 1 ? "In" : "Out"]);
            userLocations["CurrentAreaID"] = newArea;
            userLocations["LastAccessTime"] = evt.EventDateTime.ToString("G");
            RefreshOccupancy();
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (!_featureEnabled) return;
            lock (_cacheLock)
            {
                // Recounting each minute lets users whose last access has aged past the
                // working-hours window drop out of a count and unlock its doors.
                RefreshOccupancy();
                RefreshLocks(false);
            }
        }

    }
}
