using System;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timeslot.
	/// </summary>
	public interface ITimeslot
	{
		/// <summary>
		/// Gets the day no.
		/// </summary>
		/// <value>The day no.</value>
		short DayNo { get; }

		/// <summary>
		/// Gets the end time.
		/// </summary>
		/// <value>The end time.</value>
		DateTime EndTime { get; }

		/// <summary>
		/// Gets the start time.
		/// </summary>
		/// <value>The start time.</value>
		DateTime StartTime { get; }

		/// <summary>
		/// Gets the slot identifier.
		/// </summary>
		/// <value>The slot identifier.</value>
		int SlotId { get; }

		/// <summary>
		/// Gets the timezone identifier.
		/// </summary>
		/// <value>The timezone identifier.</value>
		int TimezoneId { get; }
	}
}
