/*
 * Wraps a TimesheetDetailsSet and turns each row of its TimesheetDetail table into a
 * TimesheetDetailView, keyed by that view's TimesheetId.
 */
using Zalleren.Net2.OemInterfaces;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Reads timesheetdetailview rows into a dictionary
    /// </summary>
    internal class TimesheetDetails : ITimesheetDetail
    {
        private TimesheetDetailsSet _timesheetSet;
        public TimesheetDetails(TimesheetDetailsSet newSet)
        {
            this._timesheetSet = newSet;
        }

        public TimesheetDetailsSet TimesheetDetailsDataSource
        {
            get
            {
                return this._timesheetSet;
            }
        }
        /// <summary>
        /// Builds a new dictionary on every call, so later changes to the set's rows appear in the
        /// next call's result.
        /// </summary>
        public Dictionary<int, ITimesheetDetailView> TimesheetDetailsList()
        {
            Dictionary<int, ITimesheetDetailView> detailViews = new Dictionary<int, ITimesheetDetailView>();

            TimesheetDetailView detailView = null;
            foreach (TimesheetDetailsSet.TimesheetDetailRow row in _timesheetSet.TimesheetDetail.Rows)
            {
                detailView = new TimesheetDetailView(row);
                // Add throws ArgumentException when two rows give the same TimesheetId, so ids
                // must be unique within the table.
                detailViews.Add(detailView.TimesheetId, detailView);
            }
            return detailViews;
        }
    }
}
