using System;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Doors.
	/// </summary>
	public interface IDoors
	{
		/// <summary>
		/// Gets the doors data source.
		/// </summary>
		/// <value>The doors data source.</value>
		DoorsSet DoorsDataSource { get; }

		/// <summary>
		/// Doorses the dictionary.
		/// This method is Obsolete - use the DoorsList method instead
		/// </summary>
		/// <returns>The dictionary.</returns>
		[Obsolete]
		Dictionary<int, string> DoorsDictionary();

		/// <summary>
		/// Doorses the list.
		/// </summary>
		/// <returns>The list.</returns>
		List<IDoorView> DoorsList();
	}
}
