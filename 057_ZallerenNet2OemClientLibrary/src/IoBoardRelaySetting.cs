/*
 * Holds the settings for one I/O board relay: a relay index, an open-or-closed state and an open
 * duration value, all set and read through plain properties with no checks.
 */
using System;

namespace Zalleren.Net2.OemClientLibrary
{
	public class IoBoardRelaySetting
	{
		private Int16 _relayIndex;
		private IoBoardSettingStates _relaySetting;
		private Int32 _relayOpenDuration;

		/// <summary>
		/// Closed is 0 and Open is 1, so a new instance defaults to the closed state.
		/// </summary>
		public enum IoBoardSettingStates
		{
			IoBoardRelayClosed = 0,
			IoBoardRelayOpen = 1,
		}

		public Int16 RelayIndex
		{
			get { return _relayIndex; }
			set { _relayIndex = value; }
		}
		public IoBoardSettingStates RelaySetting
		{
			get { return _relaySetting; }
			set { _relaySetting = value; }
		}
		public Int32 RelayOpenDuration
		{
			get { return _relayOpenDuration; }
			set { _relayOpenDuration = value; }
		}
	}
}
