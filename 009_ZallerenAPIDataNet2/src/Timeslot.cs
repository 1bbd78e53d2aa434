/*
 * A timeslot on a day, with its start and end times held as strings in public fields.
 */
namespace Zalleren.APIData.Net2
{
    public class Timeslot
    {
        public int SlotID;
        public string StartTime;
        public string EndTime;
        public int DayID;
    }
}
