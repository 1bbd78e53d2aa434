/*
 * Holds one row of day cells per displayed user for a date range and fills those cells from a
 * background thread. The constructor loads staff categories, starts a 30-second UI timer and
 * starts a worker thread. The worker asks the QueryScheduler for its next query, runs it through
 * DataAccess and routes the resulting table to the timesheet, access, holiday or Bradford
 * handlers. The worker blocks on a shared AutoResetEvent while no query is pending; location
 * changes, user setup, timer ticks and Dispose set it. InitialiseDateRange must run before
 * SetupUsersToDisplay, because the latter throws while StartDate is still DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using log4net;
using Zalleren.Net2.Language;
using Timer = System.Windows.Forms.Timer;

namespace Zalleren.Net2.Timeline.Control
{
	public sealed class DataDocument:IDisposable
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly QueryScheduler _queryScheduler;

        /// <summary>
        /// Set by the worker thread for the duration of one query and cleared once its results have
        /// been applied.
        /// </summary>
        private QueryDefinition queryInProgress;

		private List<UserRow> _userRowList;
		/// <summary>
		/// Maps user id to row for the data handlers; every access goes through a lock on this
		/// instance.
		/// </summary>
		private Dictionary<int, UserRow> _userRowHash;
		private readonly Timer _dataRefreshTimer;
		/// <summary>
		/// Counts 30-second ticks so that a timesheet refresh starts on every 720th tick, which is
		/// every six hours.
		/// </summary>
		private int _numShortUpdates;
		private Dictionary<int, StaffCategoryInfo> _staffCategories;
		private decimal _bradfordAverage;
        private bool _dataQueryThreadEnable;
        /// <summary>
        /// Signalled so the worker wakes from WaitOne; a Set made while the worker is busy is kept,
        /// so the next empty poll does not block.
        /// </summary>
        private readonly AutoResetEvent _dataQuerySyncEvent = new AutoResetEvent(false);

		public event EventHandler DataChangedEvent;
		public event EventHandler DisplayMessageEvent;

		public int BradfordThreshold { get; private set; }

		public float BradfordAverage { get { return (float)_bradfordAverage; } }

		public int GetDisplayDataPercentComplete(bool includeAccessData)
		{
			return _queryScheduler.GetDisplayDataPercentComplete(includeAccessData);
		}

		public bool HasMissingLowPriorityData(bool includeAccessData)
		{
			return _queryScheduler.HasMissingLowPriorityData(includeAccessData);
		}

		public bool HasMissingHighPriorityData(bool includeAccessData)
		{
			return _queryScheduler.HasMissingHighPriorityData(includeAccessData);
		}

		public int UserCount
		{
			get
			{
				return _userRowList.Count;
			}
		}

		public DateTime OriginDate { get; private set; }

		public DateTime StartDate { get; private set; }

		public DateTime EndDate { get; private set; }

		public int DayCount { get; private set; }

		public DataDocument()
		{
			StartDate = DateTime.MinValue;
			_queryScheduler = new QueryScheduler();
			RetrieveStaffCategories();
			EndDate = DateTime.MinValue;
			_userRowHash = new Dictionary<int, UserRow>();
			_userRowList = new List<UserRow>();

			// A Windows Forms timer, so Tick runs on the UI thread's message loop rather than on
			// the worker thread.
			_dataRefreshTimer = new Timer();
			_dataRefreshTimer.Tick += _dataRefreshTimer_Tick;
			_dataRefreshTimer.Interval = 30000;
			_dataRefreshTimer.Enabled = true;
            StartDataRetrievalThread();
        }

        public void Dispose()
        {
            // Clearing the flag and then signalling lets a waiting worker wake, leave its loop and
            // dispose its DataAccess; a query already in flight finishes first.
            _dataQueryThreadEnable = false;
            _dataRefreshTimer.Dispose();
            _dataQuerySyncEvent.Set();
        }


		/// <summary>
		/// Scans one user's days from startDay upward and returns the first index whose day matches
		/// type, or -1 for an out-of-range argument or no match; e.g. startDay 3 with a match only
		/// on day 5 returns 5.
		/// </summary>
		public int GetNextSearchDay(SearchType type,
										   int startDay, int rowIndex)
		{
			int retIndex = -1;
			if (startDay >= 0 && startDay < DayCount)
			{
				if (rowIndex >= 0 && rowIndex < _userRowList.Count)
				{
					var row = (UserRow)_userRowList[rowIndex];
					for (int dayNum = startDay; dayNum < DayCount; dayNum++)
					{
						if (row.GetDayByIndex(dayNum).SearchForType(type))
						{
							retIndex = dayNum;
							break;
						}
					}
				}
			}
			return retIndex;
		}

		/// <summary>
		/// Returns the index of the first day that has at least one timesheet entry, or -1 when the
		/// row index is invalid or no day has entries.
		/// </summary>
		public int GetFirstEntryDay(int rowIndex)
		{
			int retIndex = -1;
			if (rowIndex >= 0 && rowIndex < _userRowList.Count)
			{
				var row = (UserRow)_userRowList[rowIndex];
				for (int dayNum = 0; dayNum < DayCount; dayNum++)
				{
					if (row.GetDayByIndex(dayNum).TimesheetList.Length > 0)
					{
						retIndex = dayNum;
						break;
					}
				}
			}
			return retIndex;
		}

		public void UpdateCurrentLocation(float day, float user, float displayWidth, float displayHeight)
		{
			try
			{
				_queryScheduler.UpdateCurrentLocation(day, user, displayWidth, displayHeight);
				// Wakes the worker so the scheduler's reprioritised queries are fetched without
				// waiting for the timer.
				_dataQuerySyncEvent.Set();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		public List<UserRow> GetUserRows()
		{
			return _userRowList;
		}

		/// <summary>
		/// Clears the id lookup and, at the end, the user list, so SetupUsersToDisplay must be
		/// called again to rebuild the rows for the new range.
		/// </summary>
		public void InitialiseDateRange(DateTime startDate, DateTime endDate, DateTime originDate)
		{
			OriginDate = originDate;
			ResetRows();
			StartDate = startDate;
			var endDate1 = endDate;
			var timeSpan = endDate1.Subtract(StartDate);
			// TimeSpan.Days truncates, so a range of 6 days 23 hours gives DayCount 6.
			DayCount = timeSpan.Days;
			// Runs after OriginDate is assigned because the Bradford average is queried for that
			// date.
			SetupBradfordSystemValues();
			EndDate = endDate;
			_queryScheduler.Initialise(_userRowList, startDate, endDate);
			_userRowList.Clear();
		}

		private void SetupBradfordSystemValues()
		{
			try
			{
				var dataAccess = new DataAccess();
				System.Data.DataTable values = dataAccess.GetBradfordFactorAverage(OriginDate);
				if (values.Rows.Count > 0)
				{
					// The unboxing cast needs a decimal column; any other type throws and lands in
					// the catch below.
					_bradfordAverage = (decimal)values.Rows[0][0];
				}
				else
				{
                    _logger.Info("No rows found for bradford factor average.");
				}

                string setting = dataAccess.GetSetting("BradfordFactorThreshold", false);

                if (!string.IsNullOrEmpty(setting))
                {
                    // A non-numeric setting makes int.Parse throw; the catch logs it and
                    // BradfordThreshold keeps its previous value.
                    BradfordThreshold = int.Parse(setting);
                }
                else
                {
                    _logger.Info("No value found for bradford factor threshold.");

                    BradfordThreshold = 50;
                }
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		public void ProcessTimesheetSummary()
		{
			// Works on an array copy of the list rather than on the list itself.
			var userRows = new UserRow[_userRowList.Count];

			_userRowList.CopyTo(userRows, 0);
            var userIndex = 0;
            while (userIndex < userRows.Length)
			{
				UserRow user = userRows[userIndex];
				for (int day = 0; day < DayCount; day++)
				{
					user.GetDayByIndex(day).ProcessTimesheetSummary();
				}
				userIndex += 1;
			}
		}

		public UserDay GetDay(HitInfo hitInfo)
		{
			if (hitInfo == null)
			{
				return null;
			}
			return GetDay(hitInfo.UserIndex, hitInfo.DayIndex);
		}

		public UserDay GetDay(int userIndex, int dayIndex)
		{
			if (userIndex >= 0 && userIndex < _userRowList.Count)
			{
				if (dayIndex >= 0 && dayIndex < DayCount)
				{
					var user = (UserRow)_userRowList[userIndex];
					return user.GetDayByIndex(dayIndex);
				}
			}
			return null;
		}

		/// <summary>
		/// Expects rows ordered by id and then by EVENT_DATE, because a group is flushed whenever
		/// either key changes; rows for one user and day that are not adjacent are applied as
		/// separate groups.
		/// </summary>
		public void HandleDoorAccessData(DataTable dt)
		{
			string userKey = string.Empty;
			var rowList = new List<DataRow>();
			string dayKey = string.Empty;

			int i = 0;
			while (i < dt.Rows.Count)
			{
				DataRow dr = dt.Rows[i];
				if (!dr["id"].ToString().Equals(userKey))
				{
					// Flushes the previous user's last day; on the first row rowList is empty, so
					// the empty userKey never reaches int.Parse.
					UpdateDayAccessData(rowList, userKey, dayKey);
					userKey = dr["id"].ToString();
					dayKey = string.Empty;
				}

				DateTime date = (DateTime)dr["EVENT_DATE"];
				if (dayKey != date.ToShortDateString())
				{
					UpdateDayAccessData(rowList, userKey, dayKey);
                    date = (DateTime)dr["EVENT_DATE"];
                    // A new list per day, because the flushed list has been handed on to the day
                    // cell.
                    rowList = new List<DataRow>();
					dayKey = date.ToShortDateString();
				}

				rowList.Add(dr);

				i += 1;
			}

			// The final group has no following key change to flush it, so it is flushed here.
			UpdateDayAccessData(rowList, userKey, dayKey);
		}

        /// <summary>
        /// Same grouping as HandleDoorAccessData, keyed on the DATE column; e.g. rows for user 7 on
        /// day A, day A, day B give one call with two rows and one with a single row.
        /// </summary>
        public void HandleTimesheetData(DataTable dt)
		{
			string userKey = string.Empty;
			var rowList = new List<DataRow>();
			string dayKey = string.Empty;
					
			int i = 0;
			while (i < dt.Rows.Count)
			{
				DataRow dr = dt.Rows[i];
				if (dr["id"].ToString() != userKey)
				{
					UpdateDayTimesheetData(rowList, userKey, dayKey);

					userKey = dr["id"].ToString();
					dayKey = string.Empty;
				}

				DateTime date = (DateTime)dr["DATE"];
				if (dayKey != date.ToShortDateString())
				{
					UpdateDayTimesheetData(rowList, userKey, dayKey);

					date = (DateTime)dr["DATE"];
					rowList = new List<DataRow>();
					dayKey = date.ToShortDateString();
				}

				rowList.Add(dr);

				i += 1;
			}
			UpdateDayTimesheetData(rowList, userKey, dayKey);
		}

		/// <summary>
		/// A deptId of EventTimelineControl.ALL_DEPARTMENTS_ID shows every department. searchName is
		/// matched case-insensitively against "Surname, FirstName", and null or empty matches everyone.
		/// </summary>
		public void SetupUsersToDisplay(int deptId, string searchName)
		{
			// Any failure, including a missing category id or a duplicate user id, is logged and
			// leaves the list holding only the users added so far.
			try
			{

			if (StartDate == DateTime.MinValue)
			{
				throw new Exception("Cannot get data from a null start date");
			}

			ResetUserList();
			var dataAccess = new DataAccess();
			foreach (DataRow dr in dataAccess.GetAllUsers().Rows)
			{
				string surName = dr["Surname"].ToString();
				if (deptId != (int)dr["dep"] && deptId != EventTimelineControl.ALL_DEPARTMENTS_ID)
				{
					continue;
				}

				int userId = (int)dr["Id"];
				string firstname = dr["FirstName"].ToString();

				// The comma appears only when both parts are non-empty, so a user with no first
				// name is shown by surname alone.
				string name =
					$"{surName}{ (surName.Length > 0 && firstname.Length > 0 ? ", " : "")}{firstname}";

				if (!string.IsNullOrEmpty(searchName) && !name.ToUpper().Contains(searchName.ToUpper()))
				{
					continue;
				}

				int categoryId = (int)dr["categoryid"];
				var user = new UserRow();
				StaffCategoryInfo info = _staffCategories[categoryId];
				user.Initialise(userId, name, StartDate, EndDate, info);
				_userRowList.Add(user);
				AddRowWithIdKey(user, userId);
			}
				
			// The scheduler is rebuilt from the new list, and the signal below starts fetching for
			// it straight away.
			_queryScheduler.Initialise(_userRowList, StartDate, EndDate);

			_dataQuerySyncEvent.Set();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		public UserRow GetRowByIdKey(int userId)
		{
			lock(_userRowHash)
			{
				if(_userRowHash.ContainsKey(userId))
				{
					return _userRowHash[userId];
				}
			}
			return null;
		}

        /// <summary>
        /// Runs on its own thread until Dispose clears _dataQueryThreadEnable; exceptions are
        /// logged and the loop continues with the next query.
        /// </summary>
        private void ThreadedGetDisplayData()
		{
            var dataAccess = new DataAccess();
            while (_dataQueryThreadEnable)
			{
				try
				{
                    queryInProgress = _queryScheduler.GetNextQuery();
                    if (queryInProgress != null)
					{
                        if ((queryInProgress.QueryType == QueryType.Timesheet))
						{
                            if (queryInProgress.ShowMessage)
							{
								if (DisplayMessageEvent != null)
								{
                                    // Message and change events are raised on this worker thread,
                                    // not on the UI thread.
                                    DisplayMessageEvent(this, new DataChangeEventArgs(0, queryInProgress.QueryType));
								}
							}
                            DataTable dy = dataAccess.GetTimesheetDetail(queryInProgress.UserIdList, queryInProgress.StartTime, queryInProgress.EndTime);
                            HandleTimesheetData(dy);
						}
                        if (queryInProgress.QueryType == QueryType.Access)
						{
                            if (queryInProgress.ShowMessage)
							{
								if (DisplayMessageEvent != null)
								{
                                    DisplayMessageEvent(this, new DataChangeEventArgs(0, queryInProgress.QueryType));
								}
							}
                            DataTable dy = dataAccess.GetAccessEvents(queryInProgress.UserIdList, queryInProgress.StartTime, queryInProgress.EndTime);
                            HandleDoorAccessData(dy);
						}
                        if ((queryInProgress.QueryType == QueryType.Holiday))
						{
                            if (queryInProgress.ShowMessage)
							{
								if (DisplayMessageEvent != null)
								{
                                    DisplayMessageEvent(this, new DataChangeEventArgs(0, queryInProgress.QueryType));
								}
							}
							var originDate = this.OriginDate;
							// Holiday totals cover the whole calendar year containing OriginDate,
							// whatever the displayed range.
							var yearStart = new DateTime(originDate.Year, 1, 1);
                            DateTime yearEnd = yearStart.AddYears(1);
                            DataTable holidays = dataAccess.GetHolidaySummary(queryInProgress.UserIdList, yearStart, yearEnd);
                            HandleHolidayData(holidays);
                            DataTable bf = dataAccess.GetBradfordFactors(queryInProgress.UserIdList, OriginDate);
                            HandleBradfordFactors(bf);
						}
						// Only queries for visible data raise DataChangedEvent, so background
						// prefetches do not trigger a redraw.
						if (queryInProgress.IsVisible)
						{
							if (DataChangedEvent != null)
							{
								DataChangedEvent(this, null);
							}
						}
	                    queryInProgress = null;
					}
	                else
	                {
	                    // Blocks until new work is signalled; an empty scheduler therefore costs
	                    // no CPU.
	                    _dataQuerySyncEvent.WaitOne();
	                }
				}
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            dataAccess.Dispose();
        }

        private void StartDataRetrievalThread()
        {
            _dataQueryThreadEnable = true;
            Thread t = new Thread(ThreadedGetDisplayData);
            t.Start();
        }
        
        private void ResetUserList()
		{
			// Both collections are replaced with new instances rather than cleared, so a list
			// returned earlier by GetUserRows is left unchanged.
			lock (_userRowHash)
			{
				_userRowList = new List<UserRow>();
				_userRowHash = new Dictionary<int, UserRow>();
			}
		}


		private void _dataRefreshTimer_Tick(object sender, EventArgs e)
		{
			var now = DateTime.Today;
			// Access data is refreshed only while today lies strictly between StartDate and
			// EndDate.
			if (now < EndDate && now > StartDate)
			{
				_queryScheduler.StartAccessRefresh();
			}
			_numShortUpdates += 1;
			if (_numShortUpdates >= 720)
			{
				_queryScheduler.StartTimesheetRefresh();

				_numShortUpdates = 0;
			}
			_dataQuerySyncEvent.Set();
		}

		/// <summary>
		/// Called from the constructor; a duplicate category Id or a column of an unexpected type
		/// throws out of the constructor, as nothing here catches it.
		/// </summary>
		private void RetrieveStaffCategories()
		{
			var dataAccess = new DataAccess();
			System.Data.DataTable dt = dataAccess.GetStaffCategories();
			_staffCategories = new Dictionary<int, StaffCategoryInfo>();
			foreach (DataRow dr in dt.Rows)
			{
				var info = new StaffCategoryInfo();
				info.WorkingDay = (float)dr["HOURS_PER_DAY"];
				info.ExpectedStart = (DateTime)dr["START_TIME"];
				info.ExpectedBreak = (int)dr["BREAK_TIME"];

				StaffCategoryInfo info1 = info;

				_staffCategories.Add((int)dr["Id"], info1);
			}
		}

		private void ResetRows()
		{
			lock(_userRowHash)
			{
				_userRowHash.Clear();
			}
		}
		private void AddRowWithIdKey(UserRow userRow, int userId)
		{
			lock(_userRowHash)
			{
				_userRowHash.Add(userId, userRow);
			}
		}

		/// <summary>
		/// Users whose ids are not in the lookup, such as those filtered out of the display, are
		/// skipped.
		/// </summary>
		private void HandleHolidayData(DataTable dt)
		{
			foreach (DataRow dataRow in dt.Rows)
			{
				int userID = (int)dataRow["EMPLOYEE_ID"];
				float holidayTaken = (float)dataRow["DAYS_TAKEN"];
				float holAllowance = (float)dataRow["HOLIDAY_ALLOWANCE"];
				UserRow userRow = GetRowByIdKey(userID);
				if (userRow != null)
				{
					userRow.HolidayTaken = holidayTaken;
					userRow.HolidayAllowance = holAllowance;
				}
			}
		}

		private void HandleBradfordFactors(DataTable dt)
		{
			foreach (DataRow dataRow in dt.Rows)
			{
				int id = (int)dataRow["EMPLOYEE_ID"];
				UserRow userRow = GetRowByIdKey(id);
				if (userRow != null)
				{
					// Unboxes as decimal and then narrows to float, so the column must be decimal.
					userRow.BradfordFactor = (float)(decimal)dataRow["BRADFORD_FACTOR"];
				}
			}
		}

		/// <summary>
		/// The dayKey is a short date string and must match the key UserRow uses for GetDayByKey;
		/// when no day is found for it, such as a date outside the range, the rows are dropped.
		/// </summary>
		private void UpdateDayAccessData(List<DataRow> rowList, string userKey, string dayKey)
		{
			if (rowList.Count > 0)
			{
				UserRow user = GetRowByIdKey(int.Parse(userKey));
				if (user != null)
				{
					if (user.GetDayByKey(dayKey) != null)
					{
						user.GetDayByKey(dayKey).UpdateDayAccessData(rowList);
					}
				}
			}
		}

		private void UpdateDayTimesheetData(List<DataRow> rowList, string userKey, string dayKey)
		{
			if (rowList.Count > 0)
			{
				UserRow user = GetRowByIdKey(int.Parse(userKey));
				if (user != null)
				{
					if (user.GetDayByKey(dayKey) != null)
					{
						user.GetDayByKey(dayKey).UpdateDayTimesheetData(rowList);
					}
				}
			}
		}
	}
}
