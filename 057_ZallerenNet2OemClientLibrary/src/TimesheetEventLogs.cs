using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	///<summary>
	///Provides access to the timesheet event logs held in a <see cref="TimesheetEventLogsSet"/>.
	///</summary>
	internal class TimesheetEventLogs : ITimesheetEventLogs
	{
		private TimesheetEventLogsSet _logsSet;

		public TimesheetEventLogs(TimesheetEventLogsSet newSet)
		{
			_logsSet = newSet;
		}

		/// <summary>
		/// Returns the source TimesheeEventLogsSet object
		/// </summary>
		public TimesheetEventLogsSet TimesheetEventLogsDataSource
		{
			get
			{
				return _logsSet;
			}
		}

		/// <summary>
		/// Returns a Dictionary of TimesheetEventLogView objects keyed by log id
		/// </summary>
		public Dictionary<int, ITimesheetEventLogView> TimesheetEvenLogsDictionary()
		{
			// A new dictionary is built from the current rows on each call. An empty table gives
			// an empty dictionary, and two rows with the same LogId make Add throw
			// ArgumentException.
			Dictionary<int, ITimesheetEventLogView> toReturn = new Dictionary<int, ITimesheetEventLogView>();
			TimesheetEventLogView log = null;
			foreach( TimesheetEventLogsSet.TimesheetEventLogRow row in _logsSet.TimesheetEventLog.Rows )
			{
				log = new TimesheetEventLogView(row);
				toReturn.Add(log.LogId, log);
			}

			return toReturn;
		}

	}
}
