using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet summary.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetSummary
	{
		/// <summary>
		/// Gets the timesheet summary data source.
		/// </summary>
		/// <value>The timesheet summary data source.</value>
		TimesheetSummarySet TimesheetSummaryDataSource { get; }

		/// <summary>
		/// Timesheets the details list.
		/// </summary>
		/// <returns>The details list.</returns>
		Dictionary<int , ITimesheetSummaryView> TimesheetDetailsList();
	}
}
