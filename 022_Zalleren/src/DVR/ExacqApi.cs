using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;

namespace Zalleren.DVR
{
    /// <summary>
    /// Wrapper class over exacqVision DVR APIs (ExacqVision.dll)
    /// </summary>
    public static class ExacqApi
    {
        #region Static variables

        /// <summary>
        /// Instance reference, assigned to when we begin connecting
        /// </summary>
        public static IntPtr InstanceHandle { get; set; }

        /// <summary>
        /// This method type represents a callback, which the modified ExacqVision library will trigger when
        /// certain events are fired internally.
        /// </summary>
        /// <param name="param">Event id</param>
        /// <param name="value">Value of event parameter (context)</param>
        /// <param name="pt">PayloadType struct instance pointer</param>
        /// <param name="size">Size of struct instance</param>
        /// <returns>-1 if closing callback thread (exiting), or 1</returns>
        public delegate int EvCallback(Int32 param, Int32 value, IntPtr pt, Int32 size);
        /// <summary>
        /// Callback to trigger when an internal EventType event occurs
        /// </summary>
        public static EvCallback Callback { get; set; }

        /// <summary>
        /// We mark the private payload as static, as we will use this as an internal reference once we have 
        /// inited it via the callback
        /// </summary>
        private static PayloadType _currentPload;
        /// <summary>
        /// Flag for indicating whether the payload has been initialised first time (can only happen once)
        /// </summary>
        private static Boolean _payloadInited = false;

        /// <summary>
        /// Number of estimated frames to return from server
        /// </summary>
        private static Int32 _estFrames = 0;

        /// <summary>
        /// ID of statring frame to request
        /// </summary>
        private static UInt32 _frameStartNo = 0;

        /// <summary>
        /// ID of last frame successfully delivered
        /// </summary>
        private static UInt32? _frameStartedNo = null;

        /// <summary>
        /// ID of the last frame successfully delivered
        /// </summary>
        private static UInt32 _frameDeliveryCount = 0;

        /// <summary>
        /// Date/time of the current frame being played back
        /// </summary>
        private static UInt32 _framePlaybackPos = 0;

        /// <summary>
        /// Start stamp of footage when being delivered (replayed) or when in loop
        /// </summary>
        private static UInt32 _frameStartTime = 0;
        /// <summary>
        /// Flag indicating buffer overlap amount
        /// </summary>
        private static UInt32 _bufferReOrderSecs = 0;
        /// <summary>
        /// Start time of segment
        /// </summary>
        private static UInt32 _startStamp;
        /// <summary>
        /// End timestamp of segment
        /// </summary>
        private static UInt32 _endStamp;

        /// <summary>
        /// Last timestamp of delivered frame
        /// </summary>
        private static UInt32 _lastDeliveryStamp;
        /// <summary>
        /// Direction of playback (0 stationary, 1 forward and -1 backward
        /// </summary>
        public static Int16 DirectionOfPlay { private get; set; }
        /// <summary>
        /// Playback speed (1, 2, 4 etc)
        /// </summary>
        public static Int32 PlaybackSpeed { get; set; }

        /// <summary>
        /// Frame rate the viewer asks of EVAPI_CreateWindow for its video window
        /// </summary>
        public static Int32 FrameRate { get; set; }

        /// <summary>
        /// List of camera indices to pull back
        /// </summary>
        private static UInt32[] _cameras;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler definition for a frame becoming available
        /// </summary>
        public static event EventHandler<EventArgs> DisplayFrameReady;

        /// <summary>
        /// Event handler definition for an update in progress on DVR connection
        /// </summary>
        public static event EventHandler<ProgressEventArgs> UpdateProgress;

        /// <summary>
        /// One instance is reused for every progress event. Handlers see its values overwritten on
        /// the next raise.
        /// </summary>
        private static readonly ProgressEventArgs _progressArgs = new ProgressEventArgs();

        /// <summary>
        /// Event handler definition for an update in progress on DVR connection
        /// </summary>
        public static event EventHandler<TimerEventArgs> UpdateTimer;

        /// <summary>
        /// One instance is reused for every timer event, as with _progressArgs.
        /// </summary>
        private static readonly TimerEventArgs _timerArgs = new TimerEventArgs();

        /// <summary>
        /// Current date/time of DVR client timer
        /// </summary>
        private static DateTime _dvrDate;

        #endregion

        #region Methods

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used to being frame-by-frame (FrameReady) footage requests
        /// </summary>
        /// <param name="meanTime">Matching record creation date (also, can be the mean average of the starting and ending frame dates), which will be the point over the timeline that playback will begin</param>
        /// <param name="timeBufferSecs">Number of seconds to get before and after the currently requested time block (makes for smoother playback)</param>
        /// <param name="cameraIds">Array of camera indicies that match specified camera names</param>
        /// <returns>Binary flag (yes or no)</returns>
        public static bool StartFootage(DateTime meanTime, Int32 timeBufferSecs, UInt32[] cameraIds)
        {
            _logger.Info(Strings.message_1);

            // Configure playback params
            var epochStartTime = new DateTime(1970, 1, 1);

            TimeSpan range;
            Int32 startStampOffset, endStampOffset;

            // The requested window is centred on meanTime in UTC. With timeBufferSecs = 30 it
            // spans 60 seconds, from 30 s before meanTime to 30 s after.
            DateTime rawStartDate = meanTime.ToUniversalTime().AddSeconds(timeBufferSecs * -1);
            DateTime rawEndDate = meanTime.ToUniversalTime().AddSeconds(timeBufferSecs);

            // Stamps are whole seconds since 1970-01-01. Convert.ToInt32 rounds the double and
            // throws OverflowException for values outside the Int32 range.
            range = rawStartDate - epochStartTime;
            startStampOffset = Convert.ToInt32(range.TotalSeconds);

            range = rawEndDate - epochStartTime;
            endStampOffset = Convert.ToInt32(range.TotalSeconds);

            // Keeps the buffer width so OrderMoreFrames can size later windows. Convert.ToUInt32
            // throws OverflowException for a negative timeBufferSecs.
            _bufferReOrderSecs = Convert.ToUInt32(timeBufferSecs);

            // This is the caller's local meanTime, not the UTC value. It is passed unchanged on
            // every UpdateTimer event.
            _dvrDate = meanTime;

            // We now use the public constructor to open our connection with the DLL
            return OrderFootageFromServer(startStampOffset, endStampOffset, cameraIds, 0.5f);
        }

        /// <summary>
        /// Send an order to the environment for footage
        /// </summary>
        /// <param name="startStamp">The start date of the search period</param>
        /// <param name="endStamp">The end date of the search period</param>
        /// <param name="cameraIds">Array of camera ids to search for</param>
        /// <param name="progressFrac">Progress amount made up to now</param>
        /// <returns></returns>
        private static bool OrderFootageFromServer(Int32 startStamp, Int32 endStamp, UInt32[] cameraIds, float progressFrac)
        {
            // The delivery count restarts with each order. Because of this, _frameStartNo, which
            // DeliverFrame takes from it, is an index within the current order only.
            _frameDeliveryCount = 0;

            // Simple var definition for now
            UInt32 cameraId;

            try
            {
                // Check how many cam ids have been sent
                UInt32 totalCameras = Convert.ToUInt32(cameraIds.Length);

                // Clearing this lets DeliverFrame raise DisplayFrameReady once more for the new
                // order. SetRequestedFrameAsCurrent sets it again.
                _frameStartedNo = null;
                _startStamp = Convert.ToUInt32(startStamp);

                // If it's one, use the singular version - multiple is useful for specific servers that accept joint requests, but we normally use a per camera approach
                if (cameraIds.Length == 1)
                {
                    cameraId = cameraIds[0];
                    // The stamps are passed by ref, so the native search can rewrite the bounds.
                    // _endStamp is read from endStamp only after the search returns.
                    _estFrames = UnsafeNativeMethods.EVAPI_SearchCamera(InstanceHandle, cameraId, ref startStamp, ref endStamp);
                }
                else
                    _estFrames = UnsafeNativeMethods.EVAPI_SearchMultiCamera(InstanceHandle, cameraIds, totalCameras, ref startStamp, ref endStamp);

                // Immediately tell the environment to start off an async search- we'll get notifications when frames start coming (or when it's complete)
                if (_estFrames < 1)
                {
                    _logger.WarnFormat(Strings.message_2, cameraIds);
                    // On an empty result both stamps are zeroed. This makes later position
                    // arithmetic start from zero rather than from stale bounds.
                    _startStamp = _endStamp = 0;
                    return false;
                }

                _startStamp = Convert.ToUInt32(startStamp);
                _endStamp = Convert.ToUInt32(endStamp);

                // This is the first frame time at which DeliverFrame treats playback as started.
                // With start 1000, end 1060 and progressFrac 2/3, the result is floor(60 * 0.667)
                // + 1000 = 1040. A progressFrac of 1.0 gives 1060 and 0.0 gives 1000.
                UInt32 delta = _endStamp - _startStamp;
                _frameStartTime = Convert.ToUInt32(Math.Floor(Convert.ToSingle(delta) * progressFrac)) + _startStamp;

                return true;
            }
            catch
            {
                // Any exception, such as a null cameraIds array or a stamp conversion overflow, is
                // reported as false with no logging.
                return false;
            }
        }
        /// <summary>
        /// Retrieve cameras by their numerical ID using a couple of methods
        /// </summary>
        /// <param name="camName">Optionally comma-delimited strong list of camera names</param>
        /// <returns>List of camera indices</returns>
        public static UInt32[] IdentifyCamera(String camName)
        {
            UInt32 cameraId;

            UInt32 cameraCount = UnsafeNativeMethods.EVAPI_NumCameras(InstanceHandle);

            if (cameraCount <= 0)
            {
                _logger.WarnFormat(Strings.message_3);
                return new UInt32[0];
            }

            var cameraIds = new List<UInt32>();
            // The string is split on commas without trimming. "1, 2" gives " 2", which matches no
            // camera.
            var cameraNames = camName.Split(@",".ToCharArray()).ToList();
            for (UInt32 i = 0; i < cameraCount; i++)
            {
                cameraId = UnsafeNativeMethods.EVAPI_GetCameraId(InstanceHandle, i);
                // Each entry is compared with the camera id's decimal text, not with a camera
                // name. Duplicate entries still add a camera only once per index.
                if (cameraNames.Contains(cameraId.ToString()))
                {
                    cameraIds.Add(cameraId);
                }
            }
            if (cameraNames.Count <= 0)
            {
                _logger.WarnFormat(Strings.message_4, camName);
            }
            // The result is kept so that ConsumeFrame can reorder for the same cameras.
            _cameras = cameraIds.ToArray();
            return _cameras;
        }

        /// <summary>
        /// Request a frame to be set as the currently running frame
        /// </summary>
        /// <returns>Frame is ready - yes or no</returns>
        public static bool SetRequestedFrameAsCurrent()
        {
            // The index is the delivery count recorded when the first frame reached
            // _frameStartTime.
            var start = Convert.ToInt32(_frameStartNo);
            var res = UnsafeNativeMethods.EVAPI_SetFrame(InstanceHandle, start);

            // Check that the frame was immediately available
            if (res == 0)
            {
                // The timer starts at the computed start time, not at the stamp of the delivered
                // frame.
                _framePlaybackPos = _frameStartTime;

                _frameStartedNo = _frameStartNo;

                return true;
            }

            return false;
        }

        #endregion

        #region Utility functions

        /// <summary>
        /// This method replicates a callback function provided in older DLL versions. We can pass a reference to
        /// this as a id-based event handler, as user interface updates are rarely required anyway.
        /// </summary>
        /// <param name="param">Parameter id (an event ID from the exacqVision SDK)</param>
        /// <param name="value">Integer value of param (i.e. id of a camera by which to identify which frame's being ready)</param>
        /// <param name="payload">Pointer to a PayloadType struct instance</param>
        /// <param name="length">Size of struct instance</param>
        /// <returns>Yes (1) or cancel (-1)</returns>
        public static Int32 NewInfoCallback(Int32 param, Int32 value, IntPtr payload, Int32 length)
        {
            try
            {
                // A null payload pointer keeps the previously marshalled payload. A blank
                // PayloadType is used only before the first real payload has arrived.
                if (payload.ToInt32() > 0)
                {
                    // As we're in the pinned segment - we can safely update our variable that will be passed to the frame-getter
                    _currentPload = (PayloadType)Marshal.PtrToStructure(payload, typeof(PayloadType));
                    _payloadInited = true;
                }
                else
                    if (_payloadInited == false)
                    {
                        // Send through a blank class structure
                        _currentPload = new PayloadType();
                        _payloadInited = false;
                    }

                // Ids without a named member still cast. They fall to the default branch and are
                // logged.
                TagParamType paramType = (TagParamType)param;

                switch (paramType)
                {
                    // This is the function that will be hit when we've ordered footage from the server
                    case TagParamType.Stored:
                        // DeliverFrame runs before the increment. The count it reads is therefore
                        // the zero-based index of the current frame.
                        DeliverFrame();
                        _frameDeliveryCount++;
                        // This stamp drives OrderIsInProgress. It must be updated after every
                        // stored frame, including the ones before the target.
                        _lastDeliveryStamp = Convert.ToUInt32(_currentPload.Time);
                        break;
                    case TagParamType.EvapiDisplay:
                        ConsumeFrame();
                        break;
                    case TagParamType.Invalid:
                    case TagParamType.Discover:
                    case TagParamType.Login:
                    case TagParamType.Config:
                    case TagParamType.Status:
                    case TagParamType.Loss:
                    case TagParamType.Motion:
                    case TagParamType.Connected:
                    case TagParamType.Live:
                    case TagParamType.SoftTrigger:
                    case TagParamType.InputTrigger:
                    case TagParamType.SearchComplete:
                        // Do nothing - client ones we don't monitor for now
                        break;
                    default:
                        _logger.WarnFormat(Strings.message_6, param);
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            // The callback always returns 1. Exceptions are logged here and never reach the native
            // callback thread.
            return 1;
        }

        /// <summary>
        /// Check the current progress status
        /// </summary>
        private static void CheckProgress()
        {
            // Progress is measured from the segment start toward the target time. With start 1000,
            // target 1040 and a frame at 1020, targetSpan is 40 and remainingSpan is 20, giving 50 percent.
            float targetSpan = Convert.ToSingle(_frameStartTime - _startStamp);
            float remainingSpan = Convert.ToSingle(_frameStartTime - Convert.ToUInt32(_currentPload.Time));

            float progressPct = (targetSpan - remainingSpan) / targetSpan * 100;

            // Frames past the target would give more than 100, so the value is capped.
            if (progressPct > 100.0)
                progressPct = 100;

            // Every 10 percent of progress we will update the progressbar aspect of the SDK client
            if (progressPct % 10 == 0 && UpdateProgress != null)
            {
                _progressArgs.ProgressPct = progressPct;
                UpdateProgress(null, _progressArgs);
            }
        }

        /// <summary>
        /// Used to indicate when a frame is delivered to the framegrabber (whether it's ready or not!)
        /// </summary>
        private static void DeliverFrame()
        {
            // Frames earlier than _frameStartTime only report progress. The first frame at or
            // after it raises DisplayFrameReady, and only once per order.
            if (_currentPload.Time >= _frameStartTime)
            {
                if (_frameStartedNo.HasValue)
                    return;

                // With no subscriber, _frameStartNo is not updated and no timer event is sent.
                if (DisplayFrameReady == null)
                    return;

                // Re-assert the current frame
                _frameStartNo = _frameDeliveryCount;

                // Broadcast to the system that the frame is ready, and so is the timer
                DisplayFrameReady(null, new EventArgs());

                if (UpdateTimer != null)
                {
                    _timerArgs.Timer = _framePlaybackPos;
                    _timerArgs.DvrDate = _dvrDate;

                    UpdateTimer(null, _timerArgs);
                }

                // Don't forget to set the thread pointer back to normal speed now!
                if (DirectionOfPlay < 0)
                {
                    // Reverse reorders set the play speed to 0 in OrderMoreFrames. It is restored
                    // here once the requested frame is ready.
                    var ret = UnsafeNativeMethods.EVAPI_SetPlaySpeed(InstanceHandle, PlaybackSpeed);
                    if (ret != 0)
                        _logger.Warn(Strings.message_7);
                }
            }
            else
            {
                CheckProgress();
            }
        }

        /// <summary>
        /// Pull out a frame from the staggered delivery (either every 2nd frame in uni-directional fast-forward or 8
        /// frames per second for bidirectional directions (Annoyingly not all servers deliver at the same rate!)
        /// </summary>
        private static void ConsumeFrame()
        {
            // Display frames are ignored while playback is stationary.
            if (DirectionOfPlay == 0)
                return;

            if (DirectionOfPlay < 0)
            {
                // In reverse, display frames are skipped while the current order is still being
                // received.
                if (OrderIsInProgress())
                    return;
            }

            // Timer updates follow each displayed frame's own stamp.
            _framePlaybackPos = Convert.ToUInt32(_currentPload.Time);

            if (UpdateTimer != null)
            {
                _timerArgs.Timer = _framePlaybackPos;
                _timerArgs.DvrDate = _dvrDate;

                UpdateTimer(null, _timerArgs);
            }

            // The distance left to the segment edge in the direction of play. Forward measures to
            // _endStamp and reverse measures back to _startStamp.
            UInt32 delta;

            if (DirectionOfPlay > 0)
                delta = _framePlaybackPos >= _endStamp ? 0 : _endStamp - _framePlaybackPos;
            else
                delta = _framePlaybackPos <= _startStamp ? 0 : _framePlaybackPos - _startStamp;

            // If we've reached the point when we need to stop pulling in frames, and there isn't already an order that's in progress, then kick off another one.
            if (delta <= 0)
            {
                if (OrderIsInProgress() == false)
                    OrderMoreFrames(_cameras);
            }
        }

        /// <summary>
        /// Close DVR connection, if it exists. Flags newly created sessions as stale.
        /// </summary>
        public static void TearDown()
        {
            // Only a nonzero handle is closed, and the handle is zeroed afterwards. A second
            // TearDown call does nothing.
            if (InstanceHandle != new IntPtr(0))
            {
                // Now try and close the instance - returns 0 if it works!
                Int32 res = UnsafeNativeMethods.EVAPI_Close(InstanceHandle);
                _logger.InfoFormat(Strings.message_8, res);
                // Cleanup runs whatever EVAPI_Close returned. That result is only logged.
                UnsafeNativeMethods.EVAPI_Cleanup(InstanceHandle);

                InstanceHandle = new IntPtr(0x00);
            }
        }

        /// <summary>
        /// Request that more frames are to be pulled out
        /// </summary>
        /// <param name="cameraId">Array of camera ids</param>
		private static void OrderMoreFrames(UInt32[] cameraId)
        {
            // Work out where we're at and job accordingly
            UInt32 windowStart;
            // Forward orders the next window [end, end + buffer]. Reverse orders [start - buffer,
            // start + 1]. With a buffer of 30 and start 1000, reverse orders 970 to 1001.
            if (DirectionOfPlay > 0)
                windowStart = _endStamp;
            else
                windowStart = _startStamp - _bufferReOrderSecs;

            Int32 signedWindowStart = Convert.ToInt32(windowStart);

            UInt32 windowEnd;
            if (DirectionOfPlay > 0)
                windowEnd = _endStamp + _bufferReOrderSecs;
            else
                windowEnd = _startStamp + 1;

            Int32 signedWindowEnd = Convert.ToInt32(windowEnd);

            // Reverse playback begins two thirds into the new window, near its later edge. Forward
            // playback begins at the window start.
            float progressFrac = 2.0f / 3.0f;

            // For non-frame-by-frame playback, for now just turn off playback speed
            // (simply because, ultimately, the server is sending us back frames at a preset nominal (whole) number of frames per second -
            // so we need to up the speed further if we're going faster than the rate the DVR is sending - alternatively ask for
            // the ones afterwards and workout an average point
            if (DirectionOfPlay < 1)
            {
                // A speed of 0 is set while the reverse order fills. DeliverFrame restores
                // PlaybackSpeed when the target frame arrives.
                var ret = UnsafeNativeMethods.EVAPI_SetPlaySpeed(InstanceHandle, 0);

                if (ret != 0)
                    _logger.Error(Strings.message_9);
            }
            else
                progressFrac = 0.0f;

            if (OrderFootageFromServer(signedWindowStart, signedWindowEnd, cameraId, progressFrac) == false)
                _logger.Warn(Strings.message_10);
        }

        /// <summary>
        /// Indicate when we're taking requests still (or are in the process of receiving them)
        /// </summary>
        /// <returns>Yes or No</returns>
        private static Boolean OrderIsInProgress()
        {
            // An order counts as in progress until a delivered frame stamp reaches _endStamp.
            if (_lastDeliveryStamp >= _endStamp)
                return false;

            return true;
        }
        #endregion
    }
}
