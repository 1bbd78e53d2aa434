namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// The class holds the timesheet summary of a single user.
    /// </summary>
    internal class TimesheetSummaryView : ITimesheetSummaryView
    {
        /// <summary>
        /// These fields are written only in the constructor, so the view is a fixed snapshot of the
        /// row as it was at construction.
        /// </summary>
        private int _userId;
        private string _firstName;
        private string _surname;
        private int _timeWorked;
        private double _holidayTaken;
        private double _holidayAllowance;
        private bool _warningFlag;
        private bool _clockedInFlag;


        #region Constructors

        /// <summary>
        /// Create instance of the class
        /// </summary>
        /// <param name="thisRow">The timesheet summary row.</param>
        public TimesheetSummaryView(TimesheetSummarySet.TimesheetSummaryRow thisRow)
        {
            // Each column is copied only when it is not null. A null column leaves the field at
            // its default: 0, 0.0, false or a null string.
            if (!thisRow.IsUserIDNull())
            {
                // A null UserID gives 0, which cannot be told apart from a stored ID of 0.
                this._userId = thisRow.UserID;
            }
            if (!thisRow.IsFirstNameNull())
            {
                // A null name column leaves the name null rather than empty, so callers must check
                // before using it.
                this._firstName = thisRow.FirstName;
            }
            if (!thisRow.IsSurnameNull())
            {
                this._surname = thisRow.Surname;
            }
            if (!thisRow.IsTimeWorkedNull())
            {
                this._timeWorked = thisRow.TimeWorked;
            }
            if (!thisRow.IsHolidayTakenNull())
            {
                // Holiday values are doubles, so fractional amounts such as 0.5 are kept as
                // stored.
                this._holidayTaken = thisRow.HolidayTaken;
            }
            if (!thisRow.IsHolidayAllowanceNull())
            {
                this._holidayAllowance = thisRow.HolidayAllowance;
            }
            if (!thisRow.IsWarningFlagNull())
            {
                // A null flag reads as false, the same as a stored false.
                this._warningFlag = thisRow.WarningFlag;
            }
            if (!thisRow.IsClockedInFlagNull())
            {
                this._clockedInFlag = thisRow.ClockedInFlag;
            }
        }

        #endregion

        #region ITimesheetSummaryView Members

        /// <summary>
        /// Gets the user id.
        /// </summary>
        public int UserId
        {
            get
            {
                return this._userId;
            }
        }

        /// <summary>
        /// Gets the first name.
        /// </summary>
        public string FirstName
        {
            get
            {
                return this._firstName;
            }
        }

        /// <summary>
        /// Gets the surname.
        /// </summary>
        public string Surname
        {
            get
            {
                return this._surname;
            }
        }

        /// <summary>
        /// Gets the time worked.
        /// </summary>
        public int TimeWorked
        {
            get
            {
                return this._timeWorked;
            }
        }

        /// <summary>
        /// Gets the holiday taken.
        /// </summary>
        public double HolidayTaken
        {
            get
            {
                return this._holidayTaken;
            }
        }

        /// <summary>
        /// Gets the holiday allowance.
        /// </summary>
        public double HolidayAllowance
        {
            get
            {
                return this._holidayAllowance;
            }
        }

        /// <summary>
        /// Gets the warning flag.
        /// </summary>
        public bool WarningFlag
        {
            get
            {
                return this._warningFlag;
            }
        }

        /// <summary>
        /// Gets the clocked in flag.
        /// </summary>
        public bool ClockedInFlag
        {
            get
            {
                return this._clockedInFlag;
            }
        }

        #endregion
    }
}
