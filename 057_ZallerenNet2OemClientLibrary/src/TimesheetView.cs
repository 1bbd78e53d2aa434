/*
 * Turns typed data-set rows into read-only view objects. TimesheetEventLogView copies one event
 * log row into private fields when it is built and exposes them through getter-only properties.
 * TimesheetSummary keeps a summary data set and, each time it is asked, walks the set's rows to
 * build a fresh dictionary of per-row views keyed by user id.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    #region TimesheetEventLogView

    /// <summary>
    /// Read-only view of a single timesheet event log entry.
    /// </summary>
    internal class TimesheetEventLogView : ITimesheetEventLogView
    {
        private int _logId = 0;
        private int _timesheetId = 0;
        private DateTime _eventDateTime;
        private int _eventId = 0;
        private int _userId = 0;
        private string _userFirstName = "";
        private string _userMiddleName = "";
        private string _userSurname = "";
        private int _operatorId = 0;
        private string _operatorFirstName = "";
        private string _operatorMiddleName = "";
        private string _operatorSurname = "";
        private string _notes = "";

        /// <summary>
        /// Every column is read from the row exactly once, here. No setters exist, so later reads
        /// return the values held at construction, not the row's current ones.
        /// </summary>
        public TimesheetEventLogView(TimesheetEventLogsSet.TimesheetEventLogRow newRow)
        {
            _logId = newRow.LogID;
            _timesheetId = newRow.TimesheetID;
            _eventDateTime = newRow.EventDateTime;
            _eventId = newRow.EventID;
            _userId = newRow.UserID;
            _userFirstName = newRow.UserFirstName;
            _userMiddleName = newRow.UserMiddleName;
            _userSurname = newRow.UserSurname;
            _operatorId = newRow.OperatorID;
            _operatorFirstName = newRow.OperatorFirstName;
            _operatorMiddleName = newRow.OperatorMiddleName;
            _operatorSurname = newRow.OperatorSurname;
            _notes = newRow.Notes;
        }

        /// <summary>
        /// Each property just returns its matching field.
        /// </summary>
        public int LogId { get { return _logId; } }
        public int TimesheetId { get { return _timesheetId; } }
        public DateTime EventDateTime { get { return _eventDateTime; } }
        public int EventId { get { return _eventId; } }
        public int UserId { get { return _userId; } }
        public string UserFirstName { get { return _userFirstName; } }
        public string UserMiddleName { get { return _userMiddleName; } }
        public string UserSurname { get { return _userSurname; } }
        public int OperatorId { get { return _operatorId; } }
        public string OperatorFirstName { get { return _operatorFirstName; } }
        public string OperatorMiddleName { get { return _operatorMiddleName; } }
        public string OperatorSurname { get { return _operatorSurname; } }
        public string Notes { get { return _notes; } }
    }
    #endregion

    /// <summary>
    /// Class to hold and manage the TimesheetSummary data set.
    /// </summary>
    internal class TimesheetSummary : ITimesheetSummary
    {
        /// <summary>
        /// The TimesheetSummary dataset.
        /// </summary>
        private TimesheetSummarySet _summarySet;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="newSet">The TimesheetSummary dataset.</param>
        public TimesheetSummary(TimesheetSummarySet newSet)
        {
            // Only the reference is kept. TimesheetDetailsList re-reads this set on every call, so
            // rows added to it later appear in the next result.
            _summarySet = newSet;
        }

        /// <summary>
        /// Returns the timesheet summary data set.
        /// </summary>
        public TimesheetSummarySet TimesheetSummaryDataSource { get { return _summarySet; } }

        /// <summary>
        /// A method to return a Dictionary containing all timesheets within the data set.
        /// </summary>
        public Dictionary<int, ITimesheetSummaryView> TimesheetDetailsList()
        {
            // A new dictionary is built per call. An empty table gives an empty dictionary.
            var result = new Dictionary<int, ITimesheetSummaryView>();
            TimesheetSummaryView item = null;
            // Each row is cast to the typed summary row. A view is created from it before being
            // keyed.
            foreach (TimesheetSummarySet.TimesheetSummaryRow row in _summarySet.TimesheetSummary.Rows)
            {
                item = new TimesheetSummaryView(row);
                // Keys are user ids, not timesheet ids. A second row with the same UserId makes
                // Dictionary.Add throw ArgumentException, so each user may appear at most once in
                // the table.
                result.Add(item.UserId, item);
            }
            return result;
        }
    }
}
