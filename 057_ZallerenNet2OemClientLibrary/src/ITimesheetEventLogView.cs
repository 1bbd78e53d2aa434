using System;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timesheet event log view.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ITimesheetEventLogView
	{		
		/// <summary>
		/// Gets the log identifier.
		/// </summary>
		/// <value>The log identifier.</value>
		int LogId { get; }

		/// <summary>
		/// Gets the timesheet identifier.
		/// </summary>
		/// <value>The timesheet identifier.</value>
		int TimesheetId { get; }
		
		/// <summary>
		/// Gets the event date time.
		/// </summary>
		/// <value>The event date time.</value>
		DateTime EventDateTime { get; }

		/// <summary>
		/// Gets the event identifier.
		/// </summary>
		/// <value>The event identifier.</value>
		int EventId { get; }

		/// <summary>
		/// Gets the user identifier.
		/// </summary>
		/// <value>The user identifier.</value>
		int UserId { get; }

		/// <summary>
		/// Gets the first name of the user.
		/// </summary>
		/// <value>The first name of the user.</value>
		string UserFirstName { get; }

		/// <summary>
		/// Gets the name of the user middle.
		/// </summary>
		/// <value>The name of the user middle.</value>
		string UserMiddleName { get; }

		/// <summary>
		/// Gets the user surname.
		/// </summary>
		/// <value>The user surname.</value>
		string UserSurname { get; }

		/// <summary>
		/// Gets the operator identifier.
		/// </summary>
		/// <value>The operator identifier.</value>
		int OperatorId { get; }

		/// <summary>
		/// Gets the name of the operator first.
		/// </summary>
		/// <value>The name of the operator first.</value>
		string OperatorFirstName { get; }

		/// <summary>
		/// Gets the name of the operator middle.
		/// </summary>
		/// <value>The name of the operator middle.</value>
		string OperatorMiddleName { get; }

		/// <summary>
		/// Gets the operator surname.
		/// </summary>
		/// <value>The operator surname.</value>
		string OperatorSurname { get; }

		/// <summary>
		/// Gets the notes.
		/// </summary>
		/// <value>The notes.</value>
		string Notes { get; }
	}
}
