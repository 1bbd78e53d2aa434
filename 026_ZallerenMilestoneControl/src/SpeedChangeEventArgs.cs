/*
 * Immutable event data pairing a speed with a PlayState, both fixed at construction and exposed
 * only through read-only properties.
 */
using System;
namespace Zalleren.MilestoneControl
{
	internal class SpeedChangeEventArgs : EventArgs
	{
		private double _speed;
		private PlayState _playState;
		internal SpeedChangeEventArgs(double speed, PlayState playState)
		{
			this._speed = speed;
			this._playState = playState;
		}
		public double Speed
		{
			get
			{
				return this._speed;
			}
		}
		public PlayState PlayState
		{
			get
			{
				return this._playState;
			}
		}
	}
}
