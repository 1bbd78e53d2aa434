using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	/// <summary>
	/// Door groups.
	/// </summary>
	public interface IDoorGroups
	{
		/// <summary>
		/// Gets the door groups data source.
		/// </summary>
		/// <value>The door groups data source.</value>
		DoorGroupsSet DoorGroupsDataSource { get; }

		/// <summary>
		/// Doors the groups dictionary.
		/// </summary>
		/// <returns>The groups dictionary.</returns>
		Dictionary<int, string> DoorGroupsDictionary();
	}
}
