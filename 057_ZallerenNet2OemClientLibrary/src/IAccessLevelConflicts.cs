/*
 * Gives access level ids and, for each area id, a list of conflict ids.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface IAccessLevelConflicts
	{
		Dictionary<int, List<int>> ConflictsByAreaId { get; }

		List<int> AccessLevels { get; }
	}
}
