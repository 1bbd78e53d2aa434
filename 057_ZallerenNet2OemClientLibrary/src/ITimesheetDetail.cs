using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet detail.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetDetail
	{
		/// <summary>
		/// Gets the timesheet details data source.
		/// </summary>
		/// <value>The timesheet details data source.</value>
		TimesheetDetailsSet TimesheetDetailsDataSource { get; }

		/// <summary>
		/// Timesheets the details list.
		/// </summary>
		/// <returns>The details list.</returns>
		Dictionary<int , ITimesheetDetailView> TimesheetDetailsList();
	}
}
