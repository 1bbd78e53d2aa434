using System;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// Immutable playback request; the fields are passed along as given and never range-checked.
    /// </summary>
    public class OemDvrFootageRequest
    {
        /// <summary>
        /// Stored as given: the DateTime Kind is neither checked nor converted, so the caller must
        /// supply UTC.
        /// </summary>
        public DateTime StartTimeUtc { get; private set; }
        public OemDvrPlaybackFunction PlaybackFunction { get; private set; }
        /// <summary>
        /// An index understood by the remote DVR software, not a multiplier.
        /// </summary>
        public UInt32 PlaybackSpeed { get; private set; }
        public OemDvrCamera[] DvrCameras { get; private set; }

        /// <summary>
        /// describes a request for playback of recorded footage
        /// </summary>
        /// <param name="eventTime">time to skip to for playback</param>
        /// <param name="pbFunc">action to take at that point</param>
        /// <param name="speedIndex">reference number understood by the remote DVR software describing how fast to play footage back</param>
        /// <param name="cams">the camera systems to fetch recordings from</param>
        public OemDvrFootageRequest(DateTime eventTime, OemDvrPlaybackFunction pbFunc, UInt32 speedIndex, OemDvrCamera[] cams)
        {
            this.StartTimeUtc = eventTime;
            this.PlaybackFunction = pbFunc;
            this.PlaybackSpeed = speedIndex;
            // The array reference itself is kept, so later changes by the caller show through;
            // null and empty pass unchecked.
            this.DvrCameras = cams;
        }
    }
}
