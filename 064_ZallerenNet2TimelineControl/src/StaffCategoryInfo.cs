using System;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// A staff category's working pattern: minutes per working day, expected start time and
    /// break length in seconds.
    /// </summary>
    public class StaffCategoryInfo
    {
        public float WorkingDay;
        public DateTime ExpectedStart;
        public int ExpectedBreak;
    }
}
