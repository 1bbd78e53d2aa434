/*
 * Event argument types for losing and regaining the server connection. Each records the server
 * host name and stamps its own creation time as the event time.
 */
using System;

namespace Zalleren.Net2.OemClientLibrary
{
	public class Net2OemDisconnectedEventArgs : EventArgs
    {
        public DateTime ServerLastKnowUpTime;
		public string ServerHostName;
        public DateTime ThisEventTime;

        public Net2OemDisconnectedEventArgs(DateTime serverCheckedTime, string serverName)
        {
			ServerLastKnowUpTime = serverCheckedTime;
			ServerHostName = serverName;
			// Local clock time when these arguments are built, unlike ServerLastKnowUpTime, which
			// the caller supplies.
			ThisEventTime = DateTime.Now;
        }
    }

	public class Net2OemReconnectedEventArgs : EventArgs
	{
		public string ServerHostName;
		public DateTime ThisEventTime;
		public bool ReAuthenticationRequired;

		public Net2OemReconnectedEventArgs(string serverName, bool requiresAuthentication)
		{
			ServerHostName = serverName;
			ThisEventTime = DateTime.Now;
			ReAuthenticationRequired = requiresAuthentication;
		}
	}
}
