using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet categories.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetCategories
	{
		/// <summary>
		/// Gets the timesheet categories data source.
		/// </summary>
		/// <value>The timesheet categories data source.</value>
		TimesheetCategoriesSet TimesheetCategoriesDataSource { get; }

		/// <summary>
		/// Timesheets the categories dictionary.
		/// </summary>
		/// <returns>The categories dictionary.</returns>
		Dictionary<int, string> TimesheetCategoriesDictionary();
	}
}
