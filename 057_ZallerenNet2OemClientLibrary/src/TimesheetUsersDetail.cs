using System.Collections.Generic;
using System.ComponentModel;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// The class holds the timesheet detail of all users in the system.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class TimesheetUsersDetail : ITimesheetUsersDetail
    {
        /// <summary>
        /// The set passed to the constructor is kept and returned by reference as the data source.
        /// </summary>
        private TimesheetUsersDetailSet _timesheetUsersSet;


        #region Constructors

        /// <summary>
        /// Create instanceof the class
        /// </summary>
        /// <param name="newSet">The dataset.</param>
        public TimesheetUsersDetail(TimesheetUsersDetailSet newSet)
        {
            this._timesheetUsersSet = newSet;
        }

        #endregion

        #region ITimesheetUsersDetail Members

        /// <summary>
        /// Gets the timesheet users detail data source.
        /// </summary>
        /// <value>The timesheet users data source.</value>
        public TimesheetUsersDetailSet TimesheetUsersDetailDataSource
        {
            get
            {
                return this._timesheetUsersSet;
            }
        }



        /// <summary>
        /// Returns a generic dictionary containing the timesheet users detail data.
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, ITimesheetUsersDetailView> TimesheetUsersDetailList()
        {
            // A new dictionary is built on every call, so an empty table gives an empty
            // dictionary, not null.
            Dictionary<int, ITimesheetUsersDetailView> thisList = new Dictionary<int, ITimesheetUsersDetailView>();
            TimesheetUsersDetailView thisView = null;

            foreach (TimesheetUsersDetailSet.TimesheetUsersDetailRow oRow in _timesheetUsersSet.TimesheetUsersDetail.Rows)
            {
                thisView = new TimesheetUsersDetailView(oRow);
                // Add throws an ArgumentException if two rows share a user ID, so the table must
                // hold at most one row per user.
                thisList.Add(thisView.userID, thisView);
            }

            return thisList;
        }

        #endregion
    }
}
