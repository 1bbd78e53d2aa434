using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Timezones.
	/// </summary>
	public interface ITimezones
	{
		/// <summary>
		/// Gets the timezones data source.
		/// </summary>
		/// <value>The timezones data source.</value>
		TimezonesSet TimezonesDataSource { get; }

		/// <summary>
		/// Timeslotses the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		Dictionary<int, ITimeslot> TimeslotsDictionary();

		/// <summary>
		/// Timezoneses the dictionary.
		/// </summary>
		/// <returns>The dictionary.</returns>
		Dictionary<int, string> TimezonesDictionary();
	}
}
