/*
 * Gives an access levels set and an int-to-string dictionary of access levels.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface IAccessLevels
	{
		AccessLevelsSet AccessLevelsDataSource { get; }

		Dictionary<int, string> AccessLevelsDictionary();
	}
}
