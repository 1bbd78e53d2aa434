using System;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Provides a specialized version of <see cref="EventArgs">EventArgs</see> that has a single property, a
    /// <see cref="Net2Event">Net2Event</see>.
    /// </summary>
    public class Net2EventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor and never reassigned, so listeners all see the same event.
        /// </summary>
        Net2Event _net2Event;

        /// <summary>
        /// Gets the Net2 Event that has been encapsulated by this class.
        /// </summary>
        public Net2Event N2Event
        {
            get { return _net2Event; }
        }

        /// <summary>
        /// n2Event is stored without a null check.
        /// </summary>
        public Net2EventArgs(Net2Event n2Event)
        {
            _net2Event = n2Event;
        }
    }
}
