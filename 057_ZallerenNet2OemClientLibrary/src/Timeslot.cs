/*
 * Copies the five columns of one TimeslotsRow from a TimezonesSet into an object that is set once,
 * in its constructor.
 */
using System;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// One timeslot of a timezone.
    /// </summary>
    internal class Timeslot : ITimeslot
    {
        /// <summary>
        /// Nothing here tests for null. A DBNull in any of the five columns makes that row getter
        /// throw StrongTypingException.
        /// </summary>
        public Timeslot(TimezonesSet.TimeslotsRow thisRow)
        {
            SlotId = thisRow.SlotID;
            TimezoneId = thisRow.TimezoneID;
            DayNo = thisRow.Day;
            StartTime = thisRow.StartTime;
            EndTime = thisRow.EndTime;
        }

        public short DayNo { get; private set; }
        public DateTime EndTime { get; private set; }
        public DateTime StartTime { get; private set; }
        public int SlotId { get; private set; }
        public int TimezoneId { get; private set; }
    }
}
