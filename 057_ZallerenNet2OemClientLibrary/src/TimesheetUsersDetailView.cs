/*
 * Copies one typed timesheet-user row into an object whose properties cannot be changed from
 * outside. The constructor tests each column with its Is...Null check and reads the value only
 * when one is present. A null column leaves the property at its type's default: 0, false, null,
 * DateTime.MinValue or 0f. Every setter is private and only the constructor assigns, so the values
 * are fixed once construction finishes.
 */
using System;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// The timesheet details of one user; a column with no value reads as its default.
    /// </summary>
    internal class TimesheetUsersDetailView : ITimesheetUsersDetailView
    {
        /// <summary>
        /// thisRow must not be null, or the first IsUserIDNull call throws NullReferenceException.
        /// Each read sits behind its own null test, so a null column never reaches the row's typed
        /// getter.
        /// </summary>
        public TimesheetUsersDetailView(TimesheetUsersDetailSet.TimesheetUsersDetailRow thisRow)
        {
            if (!thisRow.IsUserIDNull()) userID = thisRow.UserID;
            if (!thisRow.IsDepartmentIDNull()) departmentID = thisRow.DepartmentID;
            if (!thisRow.IsStaffCategoryIDNull()) staffCategoryId = thisRow.StaffCategoryID;
            if (!thisRow.IsFirstNameNull()) firstName = thisRow.FirstName;
            if (!thisRow.IsMiddleNameNull()) middleName = thisRow.MiddleName;
            if (!thisRow.IsSurnameNull()) surname = thisRow.Surname;
            if (!thisRow.IsDepartmentNameNull()) departmentName = thisRow.DepartmentName;
            if (!thisRow.IsActiveIndNull()) activeInd = thisRow.ActiveInd;
            if (!thisRow.IsShowInViewerNull()) showInViewer = thisRow.ShowInViewer;
            // A null ActivateDate leaves DateTime.MinValue, and that cannot be told apart from a
            // stored date of that value. ExpectedStartTime below behaves the same way.
            if (!thisRow.IsActivateDateNull()) activateDate = thisRow.ActivateDate;
            if (!thisRow.IsStaffCategoryNameNull()) staffCategoryName = thisRow.StaffCategoryName;
            if (!thisRow.IsHolidayAllowanceNull()) holidayAllowance = thisRow.HolidayAllowance;
            if (!thisRow.IsWorkingDayNull()) workingDay = thisRow.WorkingDay;
            if (!thisRow.IsExpectedStartTimeNull()) expectedStartTime = thisRow.ExpectedStartTime;
            if (!thisRow.IsExpectedBreakSecondsNull()) expectedBreakSeconds = thisRow.ExpectedBreakSeconds;
            if (!thisRow.IsHolidayAdjustmentPriorYearNull()) holidayAdjustmentPriorYear = thisRow.HolidayAdjustmentPriorYear;
            if (!thisRow.IsHolidayAdjustmentThisYearNull()) holidayAdjustmentThisYear = thisRow.HolidayAdjustmentThisYear;
            if (!thisRow.IsHolidayAdjustmentNextYearNull()) holidayAdjustmentNextYear = thisRow.HolidayAdjustmentNextYear;
        }

        /// <summary>
        /// A property reads its default when its column was null. For example, a row with
        /// DepartmentID null gives departmentID 0, the same result as a stored 0.
        /// </summary>
        public int userID { get; private set; }
        public int departmentID { get; private set; }
        public int staffCategoryId { get; private set; }
        public string firstName { get; private set; }
        public string middleName { get; private set; }
        public string surname { get; private set; }
        public string departmentName { get; private set; }
        public bool activeInd { get; private set; }
        public bool showInViewer { get; private set; }
        public DateTime activateDate { get; private set; }
        public string staffCategoryName { get; private set; }
        public int holidayAllowance { get; private set; }
        public int workingDay { get; private set; }
        public DateTime expectedStartTime { get; private set; }
        public int expectedBreakSeconds { get; private set; }
        /// <summary>
        /// The three adjustments are floats, so they can hold fractional values. A null column
        /// reads as 0f.
        /// </summary>
        public float holidayAdjustmentPriorYear { get; private set; }
        public float holidayAdjustmentThisYear { get; private set; }
        public float holidayAdjustmentNextYear { get; private set; }
    }
}
