using Zalleren.Net2.Core;
using Zalleren.Net2.Utils;
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// Service for managing timesheet operations.
    /// </summary>
    public class Net2ServerTimesheetService : Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces.ITimesheetServiceLocal
    {
        /// <summary>
        /// Initializes a new instance of the Net2ServerTimesheetService class.
        /// </summary>
        public Net2ServerTimesheetService() { }

        /// <summary>
        /// Adds a clock-in record for the specified user.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <param name="clockInTime">Clock-in time.</param>
        /// <returns>True when the record was added.</returns>
        public bool AddClockInRecord(int userId, DateTime clockInTime)
        {
            // The Lite product is rejected before anything is written, so no event record or
            // work-data regeneration happens there.
            if (Licencing.GetProductType() == Licencing.ProductType.PeninsulaLite)
            {
                var errorMessages = new Dictionary<string, string[]>();
                errorMessages.Add("Net2Lite", new[] { "Lite is a read only system." });
                // Reported as a validation error keyed "Net2Lite" rather than a general failure.
                throw new Zalleren.APIData.DataServiceDataValidationException(errorMessages);
            }

            // The second argument is 1 here and 2 in AddClockOutRecord, which tells the two record
            // kinds apart. The operator is always the manual account.
            var added = EventManager.AddEventRecord(((int)Access.OperatorAccount.Manual), 1, userId, clockInTime, "Timesheet");
            if (!added)
            {
                // A failed insert throws, so the method never returns false.
                throw new Zalleren.APIData.DataServiceException("ClockIn record error");
            }

            // Work data is regenerated only after a successful insert, so the new record is
            // reflected in timesheets.
            DataProvider.ExecuteNonQuery("Timesheet_GenerateUserWorkData");
            return added;
        }

        /// <summary>
        /// Adds a clock-out record for the specified user.
        /// </summary>
        /// <param name="userId">User ID.</param>
        /// <param name="clockOutTime">Clock-out time.</param>
        /// <returns>True when the record was added.</returns>
        public bool AddClockOutRecord(int userId, DateTime clockOutTime)
        {
            // Uses the same Lite guard as clock-in, before any write.
            if (Licencing.GetProductType() == Licencing.ProductType.PeninsulaLite)
            {
                var errorMessages = new Dictionary<string, string[]>();
                errorMessages.Add("Net2Lite", new[] { "Lite is a read only system." });
                throw new Zalleren.APIData.DataServiceDataValidationException(errorMessages);
            }

            // Event type 2 marks a clock-out; otherwise the arguments match clock-in.
            var added = EventManager.AddEventRecord(((int)Access.OperatorAccount.Manual), 2, userId, clockOutTime, "Timesheet");
            if (!added)
            {
                throw new Zalleren.APIData.DataServiceException("ClockOut record error");
            }

            // Regenerated only after the record is stored, as in AddClockInRecord.
            DataProvider.ExecuteNonQuery("Timesheet_GenerateUserWorkData");
            return added;
        }
    }
}
