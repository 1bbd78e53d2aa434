using System;
using System.Windows.Forms;

namespace Zalleren.ExacqControl
{
    /// <summary>
    /// Immutable payload raised by PlaybackTimeControl after each button click; the speed is fixed
    /// at construction.
    /// </summary>
    class PlaybackSpeedEventArgs : EventArgs
    {
        private readonly int _playbackSpeed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="playbackSpeed">Current Play Back Speed</param>
        public PlaybackSpeedEventArgs(int playbackSpeed)
        {
            _playbackSpeed = playbackSpeed;
        }

        /// <summary>
        /// Property: PlaybackSpeed
        /// </summary>
        public int PlaybackSpeed
        {
            get { return _playbackSpeed; }
        }
    }
}
