/*
 * Holds a list of time-slot records, and that list starts null.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    public class TimeZone
    {
        public List<TimeSlotRecord> TimeSlots;
    }
}
