using System;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet detail view.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetDetailView 
	{	
		/// <summary>
		/// Gets the category description.
		/// </summary>
		/// <value>The category description.</value>
		string CategoryDescription { get; }

		/// <summary>
		/// Gets the category identifier.
		/// </summary>
		/// <value>The category identifier.</value>
		int CategoryId { get; }

		/// <summary>
		/// Gets the event date.
		/// </summary>
		/// <value>The event date.</value>
		DateTime EventDate { get; }

		/// <summary>
		/// Gets the in time.
		/// </summary>
		/// <value>The in time.</value>
		DateTime InTime { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetDetailView"/> take as holiday.
		/// </summary>
		/// <value><c>true</c> if take as holiday; otherwise, <c>false</c>.</value>
		bool TakeAsHoliday { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetDetailView"/> take as sickness.
		/// </summary>
		/// <value><c>true</c> if take as sickness; otherwise, <c>false</c>.</value>
		bool TakeAsSickness { get; }

		/// <summary>
		/// Gets the notes.
		/// </summary>
		/// <value>The notes.</value>
		string Notes { get; }

		/// <summary>
		/// Gets the out time.
		/// </summary>
		/// <value>The out time.</value>
		DateTime OutTime { get; }

		/// <summary>
		/// Gets the rate.
		/// </summary>
		/// <value>The rate.</value>
		double Rate { get; }

		/// <summary>
		/// Gets the seconds.
		/// </summary>
		/// <value>The seconds.</value>
		int Seconds { get; }

		/// <summary>
		/// Gets the timesheet identifier.
		/// </summary>
		/// <value>The timesheet identifier.</value>
		int TimesheetId { get; }

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		int UserId { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetDetailView"/> warning flag.
		/// </summary>
		/// <value><c>true</c> if warning flag; otherwise, <c>false</c>.</value>
		bool WarningFlag { get; }
	}
}
