using System;

namespace Zalleren.Net2.AirCommsServer
{
	public class Net2NanoMessageEventArgs : EventArgs
    {
        private readonly NanoEvent _nanoEvent;

        public Net2NanoMessageEventArgs(NanoEvent newEvent)
        {
            _nanoEvent = newEvent;
        }

        // calling it this way because the framework base EventArgs has an Event property and we don't want to create a clash
        public NanoEvent Net2NanoEvent
        {
            get { return _nanoEvent; }
        }
    }
}
