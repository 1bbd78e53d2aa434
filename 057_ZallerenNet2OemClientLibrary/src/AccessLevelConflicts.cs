/*
 * Wraps a typed data set of access level conflicts and turns its comma-separated text columns into
 * integer collections, rebuilding them from the tables on every property read.
 */
using System;
using System.Data;
using System.Linq;

namespace Zalleren.Net2.OemClientLibrary
{
  #region AccessLevelConflicts Class

  internal class AccessLevelConflicts : IAccessLevelConflicts, IInternalSet
  {
    private readonly AccessLevelConflictsSet _accessLevelConflictsSet;

    public AccessLevelConflicts(AccessLevelConflictsSet accessLevelConflictsSet)
    {
      _accessLevelConflictsSet = accessLevelConflictsSet;
    }

    public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> ConflictsByAreaId
    {
      get
      {
        // Each row maps its area id to its parsed list, so area 5 with "3,7" gives 5 -> [3, 7]; a
        // repeated area id makes ToDictionary throw, and a non-numeric entry makes int.Parse
        // throw.
        return _accessLevelConflictsSet.Tables[AccessLevelConflictsSet.AccessLevelConflictTag].AsEnumerable().ToDictionary(row => row.Field<int>(AccessLevelConflictsSet.AreaIdColumnName), row => row.Field<string>(AccessLevelConflictsSet.ConflictsColumnName).Split(',').Select(int.Parse).ToList());
      }
    }

    public System.Collections.Generic.List<int> AccessLevels
    {
      get
      {
        var accessLevelList = new System.Collections.Generic.List<int>();
        foreach (System.Data.DataRow row in _accessLevelConflictsSet.Tables[AccessLevelConflictsSet.AreaControlAccessLevelTag].Rows)
        {
          var arrayAccessLevel = System.Convert.ToString(row[AccessLevelConflictsSet.AccessLevelConflictAccessLevelColumnName]).Split(',').Select(int.Parse).ToList();
          // Keeps first-seen order and drops repeats, so rows "1,2" and "2,3" give [1, 2, 3].
          foreach (var item in arrayAccessLevel.Where(item => accessLevelList.Contains(item) == false))
            accessLevelList.Add(item);
        }
        return accessLevelList;
      }        
    }

    public System.Data.DataSet InternalDataSource
    {
      get
      {
        // Returns the wrapped set itself, not a copy.
        return _accessLevelConflictsSet;
      }
    }
  }
  #endregion
}
