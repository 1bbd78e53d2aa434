/*
 * Records a time entry for a user at a given date and time.
 */
using System;

namespace Zalleren.APIData.Net2
{
    public class TimesheetDetail
    {
        public int UserId { get; set; }
        public DateTime RecordTime { get; set; }
    }
}
