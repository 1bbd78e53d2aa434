/*
 * Wraps one typed door-group dataset and exposes it three ways: as the typed set, as a plain
 * DataSet, and as a dictionary from group ID to name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Set of Door Groups
    /// </summary>
    internal class DoorGroups : IDoorGroups, IInternalSet
    {
        private readonly DoorGroupsSet _doorGroupsSet;

        public DoorGroups(DoorGroupsSet newSet)
        {
            _doorGroupsSet = newSet;
        }

        public DoorGroupsSet DoorGroupsDataSource => _doorGroupsSet;

        public Dictionary<int, string> DoorGroupsDictionary()
        {
            // Builds a new dictionary on each call; a repeated DoorGroupID in the table makes
            // ToDictionary throw.
            return _doorGroupsSet.DoorGroups.Rows.Cast<DoorGroupsSet.DoorGroupsRow>().ToDictionary(doorGroupsItem => doorGroupsItem.DoorGroupID, doorGroupsItem  => doorGroupsItem.Name);
        }

        public DataSet InternalDataSource => _doorGroupsSet;
    }
}
