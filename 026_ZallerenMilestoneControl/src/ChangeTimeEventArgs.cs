/*
 * Event data carrying the single time value passed along with a time-change notification.
 */
using System;
namespace Zalleren.MilestoneControl
{
	internal class ChangeTimeEventArgs : EventArgs
	{
		private DateTime _time;
		internal ChangeTimeEventArgs(DateTime time)
		{
			this._time = time;
		}
		public DateTime Time
		{
			get
			{
				return this._time;
			}
		}
	}
}
