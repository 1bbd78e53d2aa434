/*
 * Wraps an AccessLevelDetailSet and exposes it either as the raw data set or as a list of view
 * objects, one built from each row of its AccessLevelDetail table.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    internal class AccessLevelDetails : IAccessLevelDetails
    {
        private AccessLevelDetailSet _accessLevelDetailsDataSet;

        public AccessLevelDetails(AccessLevelDetailSet newSet)
        {
            _accessLevelDetailsDataSet = newSet;

        }

        public AccessLevelDetailSet AccessLevelDetailsDataSource
        {
            get
            {
                return _accessLevelDetailsDataSet;
            }
        }

        /// <summary>
        /// Gets a list of access level details.
        /// </summary>
        /// <returns>List object.</returns>
        public List<IAccessLevelDetailView> AccessLeveldetailsList()
        {
            // Each call builds a new list, so changes a caller makes to one list do not affect
            // other callers; an empty table gives an empty list.
            List<IAccessLevelDetailView> accessLeveldetails = new List<IAccessLevelDetailView>();
            AccessLevelDetailView accessLeveldetail;
            // Views are added in the table's row order.
            foreach (AccessLevelDetailSet.AccessLevelDetailRow newaccessLeveldetail in _accessLevelDetailsDataSet.AccessLevelDetail.Rows)
            {
                accessLeveldetail = new AccessLevelDetailView(newaccessLeveldetail);
                accessLeveldetails.Add(accessLeveldetail);
            }

            return accessLeveldetails;
        }
    }
}
