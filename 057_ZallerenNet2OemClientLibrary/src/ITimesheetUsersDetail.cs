using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet users detail.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetUsersDetail
	{
		/// <summary>
		/// Gets the timesheet user detail data source.
		/// </summary>
		/// <value>The timesheet user detail data source.</value>
		TimesheetUsersDetailSet TimesheetUsersDetailDataSource { get; }

		/// <summary>
		/// Timesheets the user detail list.
		/// </summary>
		/// <returns>The user detail list.</returns>
		Dictionary <int, ITimesheetUsersDetailView> TimesheetUsersDetailList ();
	}
}
