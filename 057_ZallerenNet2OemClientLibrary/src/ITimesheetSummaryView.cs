using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet summary view.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetSummaryView
	{
		/// <summary>
		/// Gets the first name.
		/// </summary>
		/// <value>The first name.</value>
		string FirstName { get; }

		/// <summary>
		/// Gets the holiday allowance.
		/// </summary>
		/// <value>The holiday allowance.</value>
		double HolidayAllowance { get; }

		/// <summary>
		/// Gets the holiday taken.
		/// </summary>
		/// <value>The holiday taken.</value>
		double HolidayTaken { get; }

		/// <summary>
		/// Gets the surname.
		/// </summary>
		/// <value>The surname.</value>
		string Surname { get; }

		/// <summary>
		/// Gets the time worked.
		/// </summary>
		/// <value>The time worked.</value>
		int TimeWorked { get; }

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		int UserId { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetSummaryView"/> warning flag.
		/// </summary>
		/// <value><c>true</c> if warning flag; otherwise, <c>false</c>.</value>
		bool WarningFlag { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetSummaryView"/> clocked in flag.
		/// </summary>
		/// <value><c>true</c> if clocked in flag; otherwise, <c>false</c>.</value>
		bool ClockedInFlag { get; }
	}
}
