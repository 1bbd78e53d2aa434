/*
 * Splits a date range and a user list into zones of 20 days by 10 users and hands out, one at a
 * time, the data queries needed to fill them. Initialise builds the zone grid and the access-data
 * column range. UpdateCurrentLocation sorts unfilled zones into high and low priority lists around
 * a view position. GetNextQuery then drains, in a fixed order, the summary rows, the priority
 * lists, the two row-by-row refresh passes and a background sweep. Each zone moves from Empty to
 * Timesheet to TimesheetAndAccess as queries are issued for it, so a zone is not queried again
 * once it has passed a state.
 */
namespace Zalleren.Net2.Timeline.Control
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Reflection;
  using System.Text;
  using log4net;

  public class QueryScheduler
  {
    #region Fields

    private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// First zone column inside the access window; it stays -1 when the window starts before
    /// _startDate, so column 0 qualifies.
    /// </summary>
    private int _firstAccessZone = -1;

    /// <summary>
    /// Last zone column inside the access window; Initialise leaves it at 31 when today is not
    /// after _startDate.
    /// </summary>
    private int _lastAccessZone = 31;

    /// <summary>
    /// Next zone row for the access refresh pass; a value equal to _zoneList.Count means no pass is
    /// running.
    /// </summary>
    private int _refreshAccessIndex = 0;

    /// <summary>
    /// Next zone row for the timesheet refresh pass; it uses the same rule as _refreshAccessIndex.
    /// </summary>
    private int _refreshTimesheetIndex = 0;

    #endregion Fields

    #region Enums

    /// <summary>
    /// Load progress of a zone. GetPriorityQuery and GetBackgroundQuery advance it one step per
    /// query and never move it back.
    /// </summary>
    private enum DataState
    {
      Empty = 0,
      Timesheet = 1,
      TimesheetAndAccess = 2
    }

    #endregion Enums

    #region Methods

    // Public

    public QueryScheduler()
    {
      // Creates empty lists so the public methods can run before Initialise without null
      // references. Both refresh indices equal a count of 0, so no refresh pass is pending.
      try
      {
        _backgroundZones = new List<Zone>();
        _highPriorityAZones = new List<Zone>();
        _highPriorityTZones = new List<Zone>();
        _lowPriorityAZones = new List<Zone>();
        _lowPriorityTZones = new List<Zone>();
        _highPrioritySummariesRequired = new List<int>();
        _highPrioritySummariesCompleted = new List<int>();
        _zoneList = new List<List<Zone>>();

        _refreshAccessIndex = _zoneList.Count;
        _refreshTimesheetIndex = _zoneList.Count;
      }
      catch (Exception error)
      {
        _logger.Error(error);
      }
    }

    public void Initialise(List<UserRow> userList, DateTime startDate, DateTime endDate)
    {
      try
      {
        _userList = userList;
        _startDate = startDate;
        _endDate = endDate;

        _backgroundZones = new List<Zone>();
        _highPriorityAZones = new List<Zone>();
        _lowPriorityAZones = new List<Zone>();
        _highPriorityTZones = new List<Zone>();
        _lowPriorityTZones = new List<Zone>();
        _highPrioritySummariesRequired = new List<int>();
        _highPrioritySummariesCompleted = new List<int>();

        //  Create a zone for each block of 20 days by 10 users
        _zoneList = new List<List<Zone>>();
        // Difference.Days is whole days. For example, 45 days gives ceil(2.25) = 3 columns and 25
        // users give ceil(2.5) = 3 rows. A range whose end is before its start gives no columns.
        TimeSpan difference = _endDate.Subtract(_startDate);
        int zonesPerRow = (int)Math.Ceiling(difference.Days / 20.0);
        int zoneRows = (int)Math.Ceiling(userList.Count / 10.0);
        for (int userRow = 0; userRow < zoneRows; ++userRow)
        {
          List<Zone> zoneRow = new List<Zone>();

          for (int dayColumn = 0; dayColumn < zonesPerRow; ++dayColumn)
          {
            Zone zone = new Zone()
            {
              DataState = DataState.Empty,
              Location = new Point(dayColumn, userRow)
            };

            // Every zone goes into _backgroundZones and also into its grid row. Both hold the same
            // object, so a state change made through one is seen through the other.
            _backgroundZones.Add(zone);
            zoneRow.Add(zone);
          }

          _zoneList.Add(zoneRow);
        }

        // Both indices are parked at the row count so that no refresh runs until
        // StartTimesheetRefresh or StartAccessRefresh is called.
        _refreshAccessIndex = _zoneList.Count;
        _refreshTimesheetIndex = _zoneList.Count;

        //  Access data covers the last year up to today
        _firstAccessZone = -1;
        _lastAccessZone = 31;
        // The access window covers the year up to today. For a start 500 days before today, the
        // window starts 135 days in, so floor(6.75) = 6 becomes the first column and ceil(500/20)
        // = 25 becomes the last.
        DateTime accessStart = DateTime.Today.AddYears(-1);
        if (accessStart.CompareTo(_startDate) > 0)
        {
          difference = accessStart.Subtract(_startDate);
          _firstAccessZone = (int)Math.Floor(difference.Days / 20.0);
        }

        DateTime accessEnd = DateTime.Today;
        if (accessEnd.CompareTo(_startDate) > 0)
        {
          difference = accessEnd.Subtract(_startDate);
          _lastAccessZone = (int)Math.Ceiling(difference.Days / 20.0);
        }
      }
      catch (Exception except)
      {
        _logger.Error(except);
      }
    }

    /// <summary>
    /// The order below sets priority. Each call returns at most one query, and it returns null when
    /// nothing is left.
    /// </summary>
    public QueryDefinition GetNextQuery()
    {
      QueryDefinition summaryQuery = GetSummaryQuery();
      if (summaryQuery != null)
      {
        summaryQuery.IsVisible = true;
        summaryQuery.ShowMessage = true;
        return summaryQuery;
      }

      //  Otherwise return high priority refresh of displayable data - not background data
      QueryDefinition priorityQuery = GetPriorityQuery(_highPriorityTZones, QueryType.TimesheetData);
      if (priorityQuery != null)
      {
        priorityQuery.IsVisible = true;
        priorityQuery.ShowMessage = true;
        return priorityQuery;
      }

      priorityQuery = GetPriorityQuery(_highPriorityAZones, QueryType.AccessData);
      if (priorityQuery != null)
      {
        priorityQuery.IsVisible = true;
        priorityQuery.ShowMessage = true;
        return priorityQuery;
      }

      // The access refresh comes before the low priority and background work, and it is marked
      // visible. The timesheet refresh is served last of all.
      QueryDefinition refreshAccess = GetRefreshAccessQuery();
      if (refreshAccess != null)
      {
        refreshAccess.IsVisible = true;
        return refreshAccess;
      }

      priorityQuery = GetPriorityQuery(_lowPriorityTZones, QueryType.TimesheetData);
      if (priorityQuery != null)
      {
        return priorityQuery;
      }

      priorityQuery = GetPriorityQuery(_lowPriorityAZones, QueryType.AccessData);
      if (priorityQuery != null)
      {
        return priorityQuery;
      }

      QueryDefinition backgroundRefresh = GetBackgroundQuery();
      if (backgroundRefresh != null)
      {
        return backgroundRefresh;
      }

      QueryDefinition refreshTimesheet = GetRefreshTimesheetQuery();
      if (refreshTimesheet != null)
      {
        refreshTimesheet.IsVisible = true;
        return refreshTimesheet;
      }

      return null;
    }

    public void StartTimesheetRefresh()
    {
      _refreshTimesheetIndex = 0;
    }

    public void StartAccessRefresh()
    {
      _refreshAccessIndex = 0;
    }

    /// <summary>
    /// Returns true while low priority queues still hold zones. The access queue counts only when
    /// includeAccessData is set.
    /// </summary>
    public bool HasMissingLowPriorityData(bool includeAccessData)
    {
      if (includeAccessData)
      {
        if (_lowPriorityTZones.Count > 0 || _lowPriorityAZones.Count > 0)
        {
          return true;
        }
      }
      else if (_lowPriorityTZones.Count > 0)
      {
        return true;
      }

      return false;
    }

    public bool HasMissingHighPriorityData(bool includeAccessData)
    {
      if (includeAccessData)
      {
        if (_highPriorityTZones.Count > 0 || _highPriorityAZones.Count > 0)
        {
          return true;
        }
      }
      else if (_highPriorityTZones.Count > 0)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Measures against the list sizes saved by the last UpdateCurrentLocation, using integer
    /// division. For example, 2 remaining of 8 required gives an outstanding value of 25 and a
    /// result of 75. With nothing required, the result is 100.
    /// </summary>
    public int GetDisplayDataPercentComplete(bool includeAccessData)
    {
      int outstanding = 0;
      if (includeAccessData)
      {
        if (_highPriorityARequired + _highPriorityTRequired > 0)
        {
          outstanding = (_highPriorityAZones.Count + _highPriorityTZones.Count) * 100 / (_highPriorityARequired + _highPriorityTRequired);
        }
      }
      else if (_highPriorityTRequired > 0)
      {
        outstanding = _highPriorityTZones.Count * 100 / _highPriorityTRequired;
      }

      return Math.Max(100 - outstanding, 0);
    }

    /// <summary>
    /// X is read in days and y in user rows. Zones within a third of the display size either side
    /// of the point become high priority, and all other unfilled zones become low priority.
    /// </summary>
    public void UpdateCurrentLocation(float x, float y, float displayWidth, float displayHeight)
    {
      List<Zone> highPriorityTZones = new List<Zone>();
      List<Zone> highPriorityAZones = new List<Zone>();
      List<Zone> lowPriorityAZones = new List<Zone>();
      List<Zone> lowPriorityTZones = new List<Zone>();
      List<int> highPrioritySummariesRequired = new List<int>();
      // The lists are built locally and assigned only at the end, so an exception keeps the
      // previous queues intact.
      try
      {
        if (_zoneList.Count > 0)
        {
          // Dividing by 20 turns a day offset into a zone column. For example, with x = 100 and
          // width 90, the range 70 to 130 gives columns 3 to 6.
          int firstDay = (int)Math.Floor(((x - displayWidth / 3) / 20));
          int lastDay = (int)Math.Floor(((x + displayWidth / 3) / 20));

          int firstUser = (int)Math.Floor(((y - displayHeight / 3) / 10));
          int lastUser = (int)Math.Floor(((y + displayHeight / 3) / 10));

          firstDay = Math.Max(firstDay, 0);
          // Row 0's length serves as the column count because every grid row has the same number
          // of columns.
          lastDay = Math.Min(lastDay, _zoneList[0].Count - 1);

          firstUser = Math.Max(firstUser, 0);
          lastUser = Math.Min(lastUser, _zoneList.Count - 1);

          for (int userCount = firstUser; userCount <= lastUser; ++userCount)
          {
            // Only visible rows whose summary has never been issued are queued;
            // _highPrioritySummariesCompleted is cleared only by Initialise.
            if (_highPrioritySummariesCompleted.Contains(userCount) == false)
            {
              highPrioritySummariesRequired.Add(userCount);
            }

            for (int dayCount = 0; dayCount < _zoneList[userCount].Count; ++dayCount)
            {
              Zone zone = _zoneList[userCount][dayCount];
              if (dayCount >= firstDay && dayCount <= lastDay)
              {
                switch (zone.DataState)
                {
                  // An empty zone needs a timesheet query, and it also needs an access query when
                  // its column lies inside the access window.
                  case DataState.Empty:
                    highPriorityTZones.Add(zone);
                    if (dayCount >= _firstAccessZone && dayCount <= _lastAccessZone)
                    {
                      highPriorityAZones.Add(zone);
                    }
                    break;

                  // A zone already holding timesheet data goes only to the access list, without
                  // the column check. Zones in TimesheetAndAccess are skipped.
                  case DataState.Timesheet:
                    highPriorityAZones.Add(zone);
                    break;
                }
              }
              else
              {
                switch (zone.DataState)
                {
                  case DataState.Empty:
                    lowPriorityTZones.Add(zone);
                    if (dayCount >= _firstAccessZone && dayCount <= _lastAccessZone)
                    {
                      lowPriorityAZones.Add(zone);
                    }
                    break;

                  case DataState.Timesheet:
                    lowPriorityAZones.Add(zone);
                    break;
                }
              }
            }
          }

          _highPrioritySummariesRequired = highPrioritySummariesRequired;
          _highPriorityAZones = highPriorityAZones;
          _lowPriorityAZones = lowPriorityAZones;
          _lowPriorityTZones = lowPriorityTZones;
          // These counts are the baseline that GetDisplayDataPercentComplete compares the
          // shrinking lists against.
          _highPriorityARequired = _highPriorityAZones.Count;
          _highPriorityTZones = highPriorityTZones;
          _highPriorityTRequired = _highPriorityTZones.Count;
        }
      }
      catch (Exception error)
      {
        _logger.Error(error);
      }
    }

    // Private

    private QueryDefinition GetSummaryQuery()
    {
      // Rows popped here that were already completed are simply dropped. The loop stops at the
      // first new row and marks it completed before it builds the query.
      int userCount;
      QueryDefinition query = null;
      //  Look for summary rows around the cursor that have not been requested yet
      while (_highPrioritySummariesRequired.Count > 0)
      {
        userCount = _highPrioritySummariesRequired[0];
        _highPrioritySummariesRequired.Remove(userCount);
        if (_highPrioritySummariesCompleted.Contains(userCount) == false)
        {
          _highPrioritySummariesCompleted.Add(userCount);
          query = new QueryDefinition()
          {
            UserIdList = GetUserList(userCount * 10),
            StartTime = DateTime.Now,
            EndTime = DateTime.Now,
            QueryType = QueryType.SummaryData
          };

          break;
        }
      }

      return query;
    }

    /// <summary>
    /// Returns a comma-separated list of up to 10 user ids starting at startUser. It returns an
    /// empty string when startUser is at or past the end of the list.
    /// </summary>
    private string GetUserList(int startUser)
    {
      StringBuilder userList = new StringBuilder();
      int endUser = Math.Min(startUser + 10, _userList.Count);
      for (int userCount = startUser; userCount < endUser; ++userCount)
      {
        if (userList.Length > 0)
        {
          userList.Append(",");
        }

        userList.Append(_userList[userCount].UserId.ToString());
      }

      return userList.ToString();
    }

    /// <summary>
    /// Removes the head zone and advances its state one step whatever queryType is. GetNextQuery
    /// drains the timesheet list before the matching access list, so an empty zone that is in both
    /// lists goes first to Timesheet and then to TimesheetAndAccess.
    /// </summary>
    private QueryDefinition GetPriorityQuery(List<Zone> list, QueryType queryType)
    {
      QueryDefinition priorityQuery = null;
      if (list.Count > 0)
      {
        Zone zone = list[0];
        list.Remove(zone);
        priorityQuery = CreateQuery(zone, queryType);
        DataState dataState = zone.DataState;
        if (dataState == DataState.Empty)
        {
          zone.DataState = DataState.Timesheet;
        }
        else if (dataState == DataState.Timesheet)
        {
          zone.DataState = DataState.TimesheetAndAccess;
        }
      }

      return priorityQuery;
    }

    private QueryDefinition GetRefreshAccessQuery()
    {
      QueryDefinition query = null;
      // The loop runs at most once. It issues an access query for the next row covering today
      // until midnight tomorrow, then advances the index.
      while (_refreshAccessIndex < _zoneList.Count)
      {
        query = new QueryDefinition()
        {
          UserIdList = GetUserList(_refreshAccessIndex * 10),
          StartTime = DateTime.Today,
          EndTime = DateTime.Today.AddDays(1),
          QueryType = QueryType.AccessData
        };

        ++_refreshAccessIndex;
        break;
      }

      return query;
    }

    private QueryDefinition GetRefreshTimesheetQuery()
    {
      QueryDefinition query = null;
      // Issues one timesheet query per row over the whole range, advancing until the index reaches
      // the row count.
      while (_refreshTimesheetIndex < _zoneList.Count)
      {
        query = new QueryDefinition()
        {
          UserIdList = GetUserList(_refreshTimesheetIndex * 10),
          StartTime = _startDate,
          EndTime = _endDate,
          QueryType = QueryType.TimesheetData
        };

        ++_refreshTimesheetIndex;
        break;
      }

      return query;
    }

    private QueryDefinition GetBackgroundQuery()
    {
      QueryDefinition query = null;
      try
      {
        // The loop scans a copy so that zones can be removed from _backgroundZones while the scan
        // runs.
        Zone[] backgroundZoneList = new Zone[_backgroundZones.Count];
        _backgroundZones.CopyTo(backgroundZoneList);

        for (int zoneIndex = 0; zoneIndex < backgroundZoneList.Length; ++zoneIndex)
        {
          Zone zone = backgroundZoneList[zoneIndex];
          if (zone.DataState == DataState.Empty)
          {
            query = CreateQuery(zone, QueryType.TimesheetData);
            zone.DataState = DataState.Timesheet;
            break;
          }

          if (zone.DataState == DataState.Timesheet)
          {
            zone.DataState = DataState.TimesheetAndAccess;
            // Outside the access columns, the zone is promoted without a query and dropped. The
            // scan then continues to the next zone.
            if (zone.Location.X >= _firstAccessZone && zone.Location.X <= _lastAccessZone)
            {
              query = CreateQuery(zone, QueryType.AccessData);
              break;
            }

            //  This zone is outside the range of access zones, so later queries wont refresh the data
            _backgroundZones.Remove(zone);
            continue;
          }

          // Fully loaded zones are dropped here. A zone promoted just above by an access query
          // stays in the list until a later scan reaches this check.
          if (zone.DataState == DataState.TimesheetAndAccess)
          {
            _backgroundZones.Remove(zone);
          }
        }
      }
      catch (Exception error)
      {
        _logger.Error(error);
      }

      return query;
    }

    private QueryDefinition CreateQuery(Zone zone, QueryType queryType)
    {
      QueryDefinition query = null;
      try
      {
        query = new QueryDefinition();
        // Location X selects a 20-day column and Y a 10-user row. For example, zone (2, 3) covers
        // _startDate plus 40 to 60 days for users 30 to 39.
        int firstDay = zone.Location.X * 20;
        int lastDay = firstDay + 20;
        query.EndTime = _startDate.AddDays(lastDay);
        query.StartTime = _startDate.AddDays(firstDay);
        int firstUser = zone.Location.Y * 10;

        query.UserIdList = GetUserList(firstUser);

        query.QueryType = queryType;
      }
      catch (Exception error)
      {
        _logger.Error(error);
      }

      return query;
    }

    #endregion Methods

    #region Others

    private List<int> _highPrioritySummariesCompleted;
    private List<int> _highPrioritySummariesRequired;
    private List<Zone> _backgroundZones;
    private List<Zone> _highPriorityAZones;
    private List<Zone> _highPriorityTZones;
    private List<Zone> _lowPriorityAZones;
    private List<Zone> _lowPriorityTZones;
    /// <summary>
    /// Sizes of the high priority lists when UpdateCurrentLocation last ran.
    /// </summary>
    private int _highPriorityARequired;
    private int _highPriorityTRequired;
    private List<UserRow> _userList;
    private DateTime _startDate;
    private DateTime _endDate;
    private List<List<Zone>> _zoneList;

    /// <summary>
    /// Location.X is the zone column and Location.Y the zone row within _zoneList.
    /// </summary>
    private class Zone
    {
      #region Fields

      public DataState DataState;

      public Point Location;

      #endregion Fields
    }

    #endregion Others
  }
}
