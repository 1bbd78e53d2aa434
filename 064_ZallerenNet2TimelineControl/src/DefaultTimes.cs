/*
 * Holds five public integer fields, two start and end pairs plus a session duration, with no
 * behaviour of its own.
 */
using System;

namespace Zalleren.Net2.Timeline.Control
{
    public class DefaultTimes
    {
        public Int32 FirstStart;
        public Int32 FirstEnd;

        public Int32 SecondStart;
        public Int32 SecondEnd;

        public Int32 SessionDuration;
    }
}
