/*
 * Event data that reports the outcome status of a reader action for one user id, tagged with the
 * id of the client it belongs to. UserId and Outcome are fixed at construction, but ClientId is a
 * public field that can still be changed afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.TelbenorReaderInterfaces
{
	[ComVisible(false)]
	public class TelbenorActionCompleteStatusEventArgs : EventArgs
	{
		public uint UserId { get; private set; }

		public TelbenorReaderStatus Outcome { get; private set; }

		public TelbenorActionCompleteStatusEventArgs(uint userId, TelbenorReaderStatus outcome, Guid clientId)
		{
			this.UserId = userId;
			this.Outcome = outcome;
			this.ClientId = clientId;
		}

		public Guid ClientId;
	}
}
