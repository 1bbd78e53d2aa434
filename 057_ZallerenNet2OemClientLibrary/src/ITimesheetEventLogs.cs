using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet event logs.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetEventLogs
	{
		/// <summary>
		/// Gets the timesheet event logs data source.
		/// </summary>
		/// <value>The timesheet event logs data source.</value>
		TimesheetEventLogsSet TimesheetEventLogsDataSource { get; }

		/// <summary>
		/// Timesheets the even logs dictionary.
		/// </summary>
		/// <returns>The even logs dictionary.</returns>
		Dictionary<int , ITimesheetEventLogView> TimesheetEvenLogsDictionary();
	}
}
