/*
 * Polls a SQL database every two seconds and raises OnNewEventDetected for each new event row
 * whose type code is accepted. StartPolling seeds a last-seen event key from one stored procedure
 * and then starts a repeating timer. Each tick sends the address filter and that key to a second
 * procedure and advances the key to the largest EvtKey returned. Each accepted row is mapped to a
 * Net2Event for subscribers. The key is shared between the caller and timer ticks, which run on
 * thread-pool threads, so every access goes through _lockObject.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Timers;
using Zalleren.Net2.Utils;

public class EventPoller
{
    public delegate void NewEventDetectedHandler(Zalleren.Net2.UserImageVerification.Net2Event netEvent);

    public event NewEventDetectedHandler OnNewEventDetected;

    private System.Timers.Timer _pollTimer;
    private string _currentAddressFilter;
    private readonly object _lockObject = new object();
    /// <summary>
    /// Highest EvtKey seen so far; it is both the lower bound for each query and the value each
    /// tick advances.
    /// </summary>
    private int _lastSeenEventId;

    public void StartPolling(int addressFilter)
    {
        // Stopping first means a repeated call replaces the timer instead of leaving an earlier
        // one still firing alongside the new one.
        StopPolling();
        _currentAddressFilter = addressFilter.ToString();
        lock (_lockObject)
        {
            // Events already stored before polling starts are not reported, because later queries
            // only ask for keys after this seed.
            _lastSeenEventId = GetMaxEventId(addressFilter);
        }

        _pollTimer = new System.Timers.Timer(2000);
        _pollTimer.AutoReset = true;
        _pollTimer.Elapsed += new ElapsedEventHandler(PollTimerElapsed);
        _pollTimer.Start();
    }

    public void StopPolling()
    {
        if (_pollTimer != null)
        {
            _pollTimer.Stop();
            _pollTimer.Dispose();
            _pollTimer = null;
        }
    }

    private void PollTimerElapsed(object sender, ElapsedEventArgs e)
    {
        int lastKnownId;
        lock (_lockObject)
        {
            lastKnownId = _lastSeenEventId;
        }

        SqlParameter[] parameters = new SqlParameter[2];
        parameters[0] = new SqlParameter("@AddressFilter", SqlDbType.VarChar, 8000) { Value = _currentAddressFilter };
        parameters[1] = new SqlParameter("@LastSeenEventId", SqlDbType.Int) { Value = lastKnownId };

        DataSet ds = DataProvider.GetDataSet("NET2_GET_NEW_EVENTS_SINCE_LAST_ID", parameters);
        if (ds != null && ds.Tables.Count > 0)
        {
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // The key advances for every returned row, including rows the type check below
                // skips, so rejected events are not fetched again on the next tick.
                int newId = Convert.ToInt32(row["EvtKey"]);
                lock (_lockObject)
                {
                    if (newId > _lastSeenEventId)
                        _lastSeenEventId = newId;
                }

                var eventType = row["EventType"];
                if (!ValidAccessEventType(Convert.ToInt32(eventType)))
                    continue;

                // Null columns fall back to defaults: address -1, user and card 0, time
                // DateTime.MinValue, type -1.
                var netEvent = new Zalleren.Net2.UserImageVerification.Net2Event
                {
                    Address = row.Field<int?>("EvtAddress") ?? -1,
                    EventDescription = row.Field<string>("DescLine1") ?? string.Empty,
                    UserId = row.Field<int?>("UserId") ?? 0,
                    CardNumber = row.Field<int?>("SerialNo") ?? 0,
                    EventDateTime = row.Field<DateTime?>("EvtTimeDate") ?? DateTime.MinValue,
                    EventType = row.Field<short?>("EventType") ?? -1
                };

                // Copying the delegate first keeps the null check and the call on the same
                // subscriber list.
                var handler = OnNewEventDetected;
                if (handler != null)
                    handler(netEvent);
            }
        }
    }

    /// <summary>
    /// Returns true only for the listed type codes; rows with any other code raise no event.
    /// </summary>
    private bool ValidAccessEventType(int eventType)
    {
        switch (eventType)
        {
            case 3:
            case 4:
            case 11:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 26:
            case 32:
            case 34:
            case 29:
            case 36:
            case 38:
            case 2:
            case 5:
            case 6:
            case 8:
            case 9:
            case 10:
            case 22:
            case 30:
            case 31:
            case 35:
                return true;
            default:
                return false;
        }
    }

    private int GetMaxEventId(int addressFilter)
    {
        SqlParameter[] filterParams = new SqlParameter[1];
        filterParams[0] = new SqlParameter("@AddressFilter", SqlDbType.VarChar, 8000) { Value = addressFilter.ToString() };
        DataSet ds = DataProvider.GetDataSet("NET2_GET_EVENTS_SINCE_DATE", filterParams);
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // Takes the first column of the first row as the seed; an empty result gives 0, so the
            // first tick asks for every event after key 0.
            return Convert.ToInt32(ds.Tables[0].Rows[0][0]);
        }
        return 0;
    }
}
