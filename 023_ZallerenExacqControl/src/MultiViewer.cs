/*
 * A Windows Forms control that shows ExacqApi video for one or more cameras inside the panel
 * pnlMulti, live or in playback. It also shows a download progress bar, a date and time label, a
 * picture and a description. The constructor subscribes to the static ExacqApi progress and timer
 * events. Login starts the native EVAPI instance, opens the host, logs in and then subscribes to
 * DisplayFrameReady. The Show methods create a native child window whose handle is kept in
 * _subViewWnd, and the resize handler sizes that window to the panel. Handlers can run off the UI
 * thread, so their updates go through downloadPBar.Invoke.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zalleren.DVR;

namespace Zalleren.ExacqControl
{
    public partial class MultiViewer : UserControl, IDVRControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the native video window made by ShowVideoLive or ShowVideoPlayback, and each call
        /// replaces it; until the first call it is IntPtr.Zero.
        /// </summary>
        private IntPtr _subViewWnd = new IntPtr();

        public MultiViewer()
        {
            InitializeComponent();

            pnlMulti.Resize += pnlMulti_Resize;
            playbackTimeControl.PlaybackSpeedEvent += playbackTimeControl_PlaybackSpeedEvent;
            // ExacqApi events are static and keep a reference to this control until
            // UnsubscribeApiEvents removes the handlers during Dispose.
            ExacqApi.UpdateProgress += ExacqApi_UpdateProgress;
            ExacqApi.UpdateTimer += ExacqApi_UpdateTimer;
        }

        /// <summary>
        /// Also removes the DisplayFrameReady handler added by Login; removing a handler that was
        /// never added does nothing in C#.
        /// </summary>
        private void UnsubscribeApiEvents()
        {
            ExacqApi.UpdateProgress -= ExacqApi_UpdateProgress;
            ExacqApi.UpdateTimer -= ExacqApi_UpdateTimer;
            ExacqApi.DisplayFrameReady -= ExacqApi_DisplayFrameReady;
        }

        /// <summary>
        /// An explicit interface member with only a setter, forwarding to Control.Location.
        /// </summary>
        Point IDVRControl.Location
        {
            set { Location = value; }
        }

        /// <summary>
        /// Pads one-character values to two, for example "7" becomes "07"; longer strings are
        /// returned unchanged.
        /// </summary>
        private static string PrefixWithZero(string value)
        {
            return (value.Length < 2) ? "0" + value : value;
        }

        /// <summary>
        /// Shows the DVR date plus a time of day built from e.Timer read as seconds, shifted by the
        /// local UTC offset for that date; for example, Timer 3600 with a +2 hour offset displays
        /// 03:00:00.
        /// </summary>
        private void ExacqApi_UpdateTimer(object sender, TimerEventArgs e)
        {
            var widgetDate = new DateTime(e.DvrDate.Year, e.DvrDate.Month, e.DvrDate.Day);
            var tzAdj = TimeSpan.FromSeconds(Convert.ToUInt32(e.Timer.ToString()));
            // widgetDate has Kind Unspecified, so ToUniversalTime treats it as local time, and the
            // difference is the local offset in force at midnight on that date.
            var utcOffset = widgetDate - widgetDate.ToUniversalTime();
            

            // Keeps only hours, minutes and seconds, dropping any Days part of the offset.
            var offsetTime = new TimeSpan(utcOffset.Hours, utcOffset.Minutes, utcOffset.Seconds);

            tzAdj = tzAdj.Add(offsetTime);

            // The lambda reads the outer e and tzAdj, not its own snd and evt parameters.
            EventHandler<TimerEventArgs> handler = (snd, evt) =>
                                                   lblDisplayDateTime.Text = string.Format("{0} {1}:{2}:{3}", e.DvrDate.ToShortDateString(),
                                                                                        PrefixWithZero(tzAdj.Hours.ToString()),
                                                                                        PrefixWithZero(tzAdj.Minutes.ToString()),
                                                                                        PrefixWithZero(tzAdj.Seconds.ToString()));
            // Invoke is synchronous, so the label is updated on the thread that owns the control
            // before this handler returns.
            if (downloadPBar.InvokeRequired)
                downloadPBar.Invoke(handler, new object[] { sender, e });
            else
                handler(sender, e);
        }

        private void ExacqApi_UpdateProgress(object sender, ProgressEventArgs e)
        {
            // The converted percentage must lie within the bar's Minimum and Maximum, or setting
            // Value throws.
            EventHandler<ProgressEventArgs> handler = (snd, evt) => downloadPBar.Value = Convert.ToInt32(evt.ProgressPct);

            if (downloadPBar.InvokeRequired)
                downloadPBar.Invoke(handler, new object[] { sender, e });
            else
                handler(sender, e);
        }

        private void pnlMulti_Resize(object sender, EventArgs e)
        {
            // Moves the child video window to 0,0 and sizes it to fill the panel's client area.
            UnsafeNativeMethods.SetWindowPos(_subViewWnd, new IntPtr(0), 0, 0, pnlMulti.ClientRectangle.Width, pnlMulti.ClientRectangle.Height, 4);
        }

        /// <summary>
        /// PlaybackSpeed Changed
        /// </summary>
        /// <param name="sender">sender object of event</param>
        /// <param name="e">Event Args.</param>
        private static void playbackTimeControl_PlaybackSpeedEvent(object sender, PlaybackSpeedEventArgs e)
        {
            // The speed is stored first because the direction is derived from it: the sign of the
            // speed gives a negative, zero or positive direction.
            ExacqApi.PlaybackSpeed = e.PlaybackSpeed;
            //Find the direction of travel
            ExacqApi.DirectionOfPlay = Convert.ToInt16(ExacqApi.PlaybackSpeed.CompareTo(0));
            // A failure here is only logged, and the ExacqApi speed and direction fields keep the
            // new values.
            var status = UnsafeNativeMethods.EVAPI_SetPlaySpeed(ExacqApi.InstanceHandle, ExacqApi.PlaybackSpeed);

            if (status != 0)
            {
                _logger.Warn("Failed to set the Playback Speed");
            }
        }

        /// <summary>
        /// Raised after Login subscribes; it may run on a non-UI thread, so the progress bar change
        /// below is marshalled.
        /// </summary>
        private void ExacqApi_DisplayFrameReady(object sender, EventArgs e)
        {
            //This is the trigger to tell the decoder to set the frame as the current frame.
            //else we get random frames.
            var status = ExacqApi.SetRequestedFrameAsCurrent();

            // On failure the handler returns before the resize, so the progress bar stays visible.
            if (!status)
            {
                _logger.Error("Failed to set frame as Current");
                return;
            }
            //Trigger a resize
            pnlMulti_Resize(this, new EventArgs());

            // Hides the progress bar shown by ShowVideoPlayback once a frame has been made
            // current.
            EventHandler<EventArgs> handler = (snd, evt) =>
            {
                if (downloadPBar.Visible)
                    downloadPBar.Visible = false;
            };

            if (downloadPBar.InvokeRequired)
                downloadPBar.Invoke(handler, new object[] { sender, e });
            else
                handler(sender, e);
        }

        public void HideControls()
        {
            pnlControls.Visible = false;
        }

        public void Login(string host, int port, string userName, string password, int authenticationType)
        {
            _logger.Info("SDK Login");

            // Called on every login, before a new instance handle is created.
            ExacqApi.TearDown();

            //Initilise the API
            ExacqApi.InstanceHandle = UnsafeNativeMethods.EVAPI_Init();

            //Check Status Code
            if (ExacqApi.InstanceHandle == new IntPtr(0))
            {
                _logger.Warn("Failed to initilize EVAPI");
                return;
            }

            //The callback will be null the on the first call.
            if (ExacqApi.Callback == null)
            {
                //This should only ever need to be set for the lifetime of the app.
                ExacqApi.Callback = ExacqApi.NewInfoCallback;

                // On failure Callback is reset to null, so the next Login tries to register it
                // again.
                var status = UnsafeNativeMethods.EVAPI_SetCallback(ExacqApi.InstanceHandle, ExacqApi.Callback);
                if (status != 0)
                {
                    ExacqApi.Callback = null;
                    _logger.Warn("EVAPI_SetCallback Failed");
                    return;
                }
            }

            // The port is passed as its 16-bit pattern, so ports above 32767 still reach the
            // library.
            var sPort = unchecked((short)port);

            // Open and then login must both succeed; any early return leaves DisplayFrameReady
            // unsubscribed, so frames are not handled.
            var state = UnsafeNativeMethods.EVAPI_Open(ExacqApi.InstanceHandle, host, sPort);

            if (state != 0)
            {
                _logger.Warn("Host Server not found.");
                return;
            }

            state = UnsafeNativeMethods.EVAPI_Login(ExacqApi.InstanceHandle, userName, password);
            if (state != 0)
            {
                _logger.Warn("login failed");
                return;
            }

            // Any earlier subscription is removed first, so repeated logins keep a single one.
            ExacqApi.DisplayFrameReady -= ExacqApi_DisplayFrameReady;
            // Subscribed only after a successful login.
            ExacqApi.DisplayFrameReady += ExacqApi_DisplayFrameReady;
        }

        public void ShowVideoLive(string cameraString)
        {
            var cameras = ExacqApi.IdentifyCamera(cameraString);

            //Create a framehandle for the video
            _subViewWnd = UnsafeNativeMethods.EVAPI_CreateWindow(ExacqApi.InstanceHandle, pnlMulti.Handle, (uint)ExacqApi.FrameRate);

            // The camera count is passed separately from the array, which goes by ref.
            var length = Convert.ToUInt32(cameras.Length);

            var status = UnsafeNativeMethods.EVAPI_StreamMultiCamera(_subViewWnd, ref cameras, length);

            if (status != 0)
            {
                // Failure is only logged; _subViewWnd still holds the new window.
                _logger.ErrorFormat("Failed to view Live footage for {0}", cameraString);
            }
        }

        public void ShowVideoPlayback(string cameraString, DateTime time)
        {

            var cameras = ExacqApi.IdentifyCamera(cameraString);

            //Create a framehandle for the video
            _subViewWnd = UnsafeNativeMethods.EVAPI_CreateWindow(ExacqApi.InstanceHandle, pnlMulti.Handle, (uint)ExacqApi.FrameRate);

            //Set the Speed at the normal rate for playback
            var status = UnsafeNativeMethods.EVAPI_SetPlaySpeed(ExacqApi.InstanceHandle, 0);

            // A failed speed change is logged, but playback is still started.
            if (status != 0)
            {
                _logger.WarnFormat("Failed to view Playback footage for {0}.", cameraString);
            }
            var state = ExacqApi.StartFootage(time, 6, cameras);

            if (!state)
            {
                _logger.Error("starting footage playback failed");
                return;
            }

            //enable the progress bar
            downloadPBar.Visible = true;
        }
        
        public void ShowPicture(string imageData)
        {
            try{
                // Any failure, such as bad Base64 or data that is not an image, is logged and
                // clears the picture.
                var data = Convert.FromBase64String(imageData);
                // The stream is left open because GDI+ needs it for as long as the Image loaded
                // from it exists.
                var ms = new MemoryStream(data);
                picUser.Image = Image.FromStream(ms);
            }catch(Exception e){
                _logger.Error(e);
                picUser.Image = null;
            }
        }

        public void SetDescription(string description)
        {
            try
            {
                // Any exception while setting the label is logged and swallowed.
                lblName.Text = description;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Static event handlers are removed before the components are disposed.
                UnsubscribeApiEvents();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
