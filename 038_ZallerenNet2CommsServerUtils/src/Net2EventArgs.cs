/*
 * Carries a single Net2Event to handlers that match the delegate declared here.
 */
using System;

namespace Zalleren.Net2.CommsServerUtils
{
    public delegate void Net2EventHandler(object sender, Net2EventArgs e);

    public class Net2EventArgs : EventArgs
    {
        private readonly Net2Event _net2Event;

        public Net2Event N2Event
        {
            get { return _net2Event; }
        }

        /// <summary>
        ///     Net2EventArgs Constructor
        /// </summary>
        /// <param name="n2Event"></param>
        public Net2EventArgs(Net2Event n2Event)
        {
            // The event is stored as given, with no null check, so N2Event can return null.
            _net2Event = n2Event;
        }
    }
}
