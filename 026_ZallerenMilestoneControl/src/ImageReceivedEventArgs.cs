using System;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Event arguments for the ImageReceivedEventHandler event
    /// </summary>
    internal class ImageReceivedEventArgs : EventArgs
    {
		DateTime _time;

        /// <summary>
        /// Constructor
        /// </summary>
        private ImageReceivedEventArgs()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time">the time object when the image was received</param>
        internal ImageReceivedEventArgs(DateTime time)
        {
			// The time is stored exactly as passed; its DateTimeKind, local or UTC, is not
			// normalised here.
			_time = time;
        }

        /// <summary>
        /// Property used to retrieve the time that the image was received from the Milestone SDK
        /// </summary>
		public DateTime Time
		{
			get{return _time;}
		}
    }
}
