/*
 * Wraps a typed access-level data set and exposes it both as that type and as a plain DataSet,
 * along with an id-to-name lookup.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Zalleren.Net2.OemClientLibrary
{
    internal class AccessLevels : IAccessLevels, IInternalSet
    {
        private readonly AccessLevelsSet _accessLevelsSet;
        public AccessLevels(AccessLevelsSet newSet)
        {
            _accessLevelsSet = newSet;
        }

        public AccessLevelsSet AccessLevelsDataSource
        {
            get { return _accessLevelsSet; }
        }

        /// <summary>
        /// Builds a fresh dictionary on every call. An empty table yields an empty dictionary, and
        /// two rows with the same AccessLevelID make ToDictionary throw.
        /// </summary>
        public Dictionary<int, string> AccessLevelsDictionary()
        {
            return _accessLevelsSet.AccessLevel.Rows.Cast<AccessLevelsSet.AccessLevelRow>().ToDictionary(accessLeveItem => accessLeveItem.AccessLevelID
                , accessLeveItem => accessLeveItem.Name);
        }


        /// <summary>
        /// Returns the same object as AccessLevelsDataSource, typed as DataSet to satisfy
        /// IInternalSet.
        /// </summary>
        public DataSet InternalDataSource
        {
            get { return _accessLevelsSet; }
        }
    }
}
