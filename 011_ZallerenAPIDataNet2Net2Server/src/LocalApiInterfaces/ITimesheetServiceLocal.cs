/*
 * Declares synchronous calls that add a clock-in or clock-out record for a user at a given time.
 */
using System;

namespace Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces
{
    public interface ITimesheetServiceLocal
    {
        bool AddClockInRecord(int userId, DateTime clockInTime);
        bool AddClockOutRecord(int userId, DateTime clockOutTime);
    }
}
