/*
 * Event data pairing a uint timer value with a DVR date.
 */
using System;

namespace Zalleren.DVR
{
    public class TimerEventArgs : EventArgs
    {
        public uint Timer { get; set; }
        public DateTime DvrDate { get; set; }
    }
}
