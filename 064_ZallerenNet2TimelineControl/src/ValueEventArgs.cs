using System;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Carries a scroller, slider or row value; Refresh says whether the receiver should repaint.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(int value) : this(value, true)
        {
        }

        public ValueEventArgs(int value, bool refresh)
        {
            Value = value;
            Refresh = refresh;
        }

        public int Value { get; private set; }
        public bool Refresh { get; private set; }
    }
}
