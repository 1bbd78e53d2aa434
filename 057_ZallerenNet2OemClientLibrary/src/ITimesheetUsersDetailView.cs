using System;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet users detail view.
	/// </summary>
	public interface ITimesheetUsersDetailView
	{
		/// <summary>
		/// Gets the user ID.
		/// </summary>
		/// <value>The user ID.</value>
		int userID { get; }

		/// <summary>
		/// Gets the department ID.
		/// </summary>
		/// <value>The department ID.</value>
		int departmentID { get; }

		/// <summary>
		/// Gets the staff category id.
		/// </summary>
		/// <value>The staff category identifier.</value>
		int staffCategoryId { get; }

		/// <summary>
		/// Gets the first name.
		/// </summary>
		/// <value>The first name.</value>
		string firstName { get; }

		/// <summary>
		/// Gets the name of the middle.
		/// </summary>
		/// <value>The name of the middle.</value>
		string middleName { get; }

		/// <summary>
		/// Gets the surname.
		/// </summary>
		/// <value>The surname.</value>
		string surname { get; }

		/// <summary>
		/// Gets the name of the department.
		/// </summary>
		/// <value>The name of the department.</value>
		string departmentName { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetUsersDetailView"/> active ind.
		/// </summary>
		/// <value><c>true</c> if active ind; otherwise, <c>false</c>.</value>
		bool activeInd { get; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="ITimesheetUsersDetailView"/> show in viewer.
		/// </summary>
		/// <value><c>true</c> if show in viewer; otherwise, <c>false</c>.</value>
		bool showInViewer { get; }

		/// <summary>
		/// Gets the activate date.
		/// </summary>
		/// <value>The activate date.</value>
		DateTime activateDate { get; }

		/// <summary>
		/// Gets the name of the staff category.
		/// </summary>
		/// <value>The name of the staff category.</value>
		string staffCategoryName { get; }

		/// <summary>
		/// Gets the holiday allowance.
		/// </summary>
		/// <value>The holiday allowance.</value>
		int holidayAllowance { get; }

		/// <summary>
		/// Gets the working day.
		/// </summary>
		/// <value>The working day.</value>
		int workingDay { get; }

		/// <summary>
		/// Gets the expected start time.
		/// </summary>
		/// <value>The expected start time.</value>
		DateTime expectedStartTime { get; }

		/// <summary>
		/// Gets the expected break seconds.
		/// </summary>
		/// <value>The expected break seconds.</value>
		int expectedBreakSeconds { get; }

		/// <summary>
		/// Gets the holiday adjustment prior year.
		/// </summary>
		/// <value>The holiday adjustment prior year.</value>
		float holidayAdjustmentPriorYear { get; }

		/// <summary>
		/// Gets the holiday adjustment this year.
		/// </summary>
		/// <value>The holiday adjustment this year.</value>
		float holidayAdjustmentThisYear { get; }

		/// <summary>
		/// Gets the holiday adjustment next year.
		/// </summary>
		/// <value>The holiday adjustment next year.</value>
		float holidayAdjustmentNextYear { get; }
	}
}
