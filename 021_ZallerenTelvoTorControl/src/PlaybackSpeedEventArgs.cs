using System;
using Zalleren.DVR;

namespace Zalleren.TelvoTorControl
{
    /// <summary>
    /// Raised by PlaybackTimeControl after each button click. The speed is a netvuhd mode number
    /// (DM3_MODE_STATE): 1 pause, 2 to 8 rewind, 9 play, 10 to 16 forward; LIVE is live video.
    /// </summary>
    class PlaybackSpeedEventArgs : EventArgs
    {
        public const int LIVE = (int)DM3_MODE_STATE.DM3_MODE_LIVE;

        private readonly int _playbackSpeed;

        public PlaybackSpeedEventArgs(int playbackSpeed)
        {
            _playbackSpeed = playbackSpeed;
        }

        public int PlaybackSpeed
        {
            get { return _playbackSpeed; }
        }
    }
}
