/*
 * Gives an access level detail set and a list of detail views.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface IAccessLevelDetails
	{
		AccessLevelDetailSet AccessLevelDetailsDataSource { get; }

		List<IAccessLevelDetailView> AccessLeveldetailsList();
	}
}
