/*
 * Hosts a grid of camera video from a video management server through the VideoOS Platform SDK,
 * with a right-hand panel that holds playback time controls, a caption and a picture. Credentials,
 * the server URL and the camera catalogue live in one SystemInfo instance. Callers connect first
 * and then pass space-separated camera ids. The ids are resolved against SystemInfo.Cameras, the
 * grid is put in live or recorded mode, and a private Show overload fills and connects the matrix.
 * In playback, the time control's buttons are forwarded to the views as recorder commands, and
 * each received frame moves the time control to that frame's time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Zalleren.DVR;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK.Config;

namespace Zalleren.MilestoneControl
{
    public class VideoView : UserControl, IDVRControl
    {
        /// <summary>
        /// Single holder of user name, password, URL, connection state and cameras. The properties
        /// below read and write it directly, and grid items copy the credential strings when they
        /// are built, so later changes do not reach items already in the grid.
        /// </summary>
        private readonly SystemInfo _systemInfo = new SystemInfo();

        public VideoView()
        {
            InitializeComponent();

            // The SDK environments are initialized only after InitializeComponent has created the
            // MatrixView and time control, and before this instance can make any Connect call.
            VideoOS.Platform.SDK.Environment.Initialize();
            VideoOS.Platform.SDK.UI.Environment.Initialize();
            // Frame timestamps from the grid drive the time control; see _matrix_ImageReceived.
            _matrix.ImageReceived += _matrix_ImageReceived;
        }

        public string UserName
        {
            get { return _systemInfo.UserName; }
            set { _systemInfo.UserName = value; }
        }

        public string Password
        {
            get { return _systemInfo.Password; }
            set { _systemInfo.Password = value; }
        }

        public string Url
        {
            get { return _systemInfo.Url; }
            set { _systemInfo.Url = value; }
        }

        public bool IsConnected { get { return _systemInfo.IsConnected; } }

        public Cameras Cameras { get { return _systemInfo.Cameras; } }

        bool Connect(string userName, string password, string url, AuthenticationType authenticationType)
        {
            return _systemInfo.Connect(userName, password, url, authenticationType);
        }

        /// <summary>
        /// The int authenticationType makes this call bind to the logging Connect overload. The
        /// bool it returns is dropped, so success shows only through IsConnected and the log.
        /// </summary>
        public void Login(string url, int port, string username, string password, int authenticationType)
        {
            Connect(username, password, url, authenticationType);
        }
  
        bool Connect(string userName, string password, string url, int authenticationType)
        {
            _logger.Info("Connecting to Milestone...");
 
            // The cast uses the integer as the enum's underlying value, so a number that matches
            // no AuthenticationType member is still cast without error.
            var result = _systemInfo.Connect(userName, password, url, (AuthenticationType)authenticationType);

            if (!result)
            {
                _logger.Error("Failed to connect to milestone");                
            }

            return result;
        }

        bool Connect()
        {
            return _systemInfo.Connect();
        }


        /// <summary>
        /// Reads and writes _timeControl.Time; the playback Show and _matrix_ImageReceived both set
        /// it.
        /// </summary>
        DateTime Time
        {
            get { return _timeControl.Time; }
            set { _timeControl.Time = value; }
        }

        SystemInfo SystemInfo
        {
            get { return _systemInfo; }
        }

        /// <summary>
        /// Hides the whole right-hand panel, so the caption and picture disappear along with the
        /// time controls.
        /// </summary>
        public void HideControls()
        {
            _timeControlPanel.Visible = false;
        }

        /// <summary>
        /// Builds and connects the grid for playback. Matrix items are replaced, not appended to,
        /// and the saved cursor is restored on both the empty path and the success path.
        /// </summary>
        void Show(Camera[] cameras, DateTime time)
        {
            try
            {
                var cursor = Cursor;
                Cursor = Cursors.WaitCursor;

                // Grid-level credentials are set before the items are added and before
                // ImageViews.Connect runs further down.
                _matrix.ImageViews.Password = _systemInfo.Password;
                _matrix.ImageViews.UserName = _systemInfo.UserName;

                _matrix.Items.Clear();

                foreach (var camera in cameras)
                {
                    var matrixCameraItem = new VideoViewerMatrixItem();
                    // Each camera's configuration item is looked up by its server id and the GUID
                    // parsed from CameraInfo.Id. new Guid throws FormatException on a malformed
                    // id, and the catch below logs it with the loop stopped at that camera.
                    matrixCameraItem.Camera = Configuration.Instance.GetItem(((IConfigurationChildItem)camera.CameraInfo).ServerId, new Guid(camera.CameraInfo.Id), Kind.Camera);
                    matrixCameraItem.Password = _systemInfo.Password;
                    matrixCameraItem.ServerAddress = ((IConfigurationChildItem)camera.CameraInfo).ServerId.ServerHostname;
                    matrixCameraItem.UserName = _systemInfo.UserName;
                    matrixCameraItem.AuthenticationType = camera.AuthenticationType;
                    _matrix.Items.Add(matrixCameraItem);
                }

                _logger.Info("Cameras in grid: " + _matrix.Items.Count);

                // Zero items means the id list was null or empty; the user gets a message box and
                // the grid stays cleared.
                if (_matrix.Items.Count > 0)
                {
                    _matrix.AutoSizeGrid();

                    _logger.Info("Shown video called");

                    _matrix.ImageViews.Connect();

                    _logger.Info("Video connected");

                    // The requested start time is applied to the time control only after the views
                    // are connected.
                    Time = time;
                }
                else
                {
                    Cursor = cursor;

                    MessageBox.Show("Camera not found");

                    return;
                }

                Cursor = cursor;
            }
            catch (Exception ex)
            {
                _logger.Error("Error playing camera", ex);
            }
        }

        /// <summary>
        /// Live counterpart of the overload above, with the same item building but no time set and
        /// no success logging.
        /// </summary>
        void Show(Camera[] cameras)
        {
            try
            {
                var cursor = Cursor;
                Cursor = Cursors.WaitCursor;

                _matrix.ImageViews.Password = _systemInfo.Password;
                _matrix.ImageViews.UserName = _systemInfo.UserName;

                _matrix.Items.Clear();

                // Each item gets its camera, server and credentials as in playback.
                foreach (var camera in cameras)
                {
                    var matrixCameraItem = new VideoViewerMatrixItem();
                    matrixCameraItem.Camera = Configuration.Instance.GetItem(((IConfigurationChildItem)camera.CameraInfo).ServerId, new Guid(camera.CameraInfo.Id), Kind.Camera);
                    matrixCameraItem.Password = _systemInfo.Password;
                    matrixCameraItem.ServerAddress = ((IConfigurationChildItem)camera.CameraInfo).ServerId.ServerHostname;
                    matrixCameraItem.UserName = _systemInfo.UserName;
                    matrixCameraItem.AuthenticationType = camera.AuthenticationType;
                    _matrix.Items.Add(matrixCameraItem);
                }


                if (_matrix.Items.Count > 0)
                {
                    _matrix.AutoSizeGrid();
                    _matrix.ImageViews.Connect();
                }
                else
                {
                    Cursor = cursor;

                    MessageBox.Show("No camera selected in configuration");

                    return;
                }

                Cursor = cursor;
            }
            catch (Exception ex)
            {
                _logger.Error("Error playing camera", ex);
            }
        }

        /// <summary>
        /// Ids are split on single spaces, so "a b" gives two ids, while "a  b" gives an empty id
        /// between them that is looked up like any other.
        /// </summary>
        public void ShowVideoPlayback(string cameraIdString, DateTime time)
        {
            Show(cameraIdString.Split(' '), time);
        }

        /// <summary>
        /// Uses the same splitting as ShowVideoPlayback; a null string throws here, before any try
        /// block.
        /// </summary>
        public void ShowVideoLive(string cameraIdString)
        {
            Show(cameraIdString.Split(' '));
        }

        /// <summary>
        /// Expects base64-encoded image bytes. Bad base64 or undecodable image data is logged and
        /// clears the picture instead of throwing. The stream is left open, as Image.FromStream
        /// needs for as long as the image is used.
        /// </summary>
        public void ShowPicture(string imageData)
        {
            try
            {
                var imageBytes = Convert.FromBase64String(imageData);
                var ms = new MemoryStream(imageBytes);
                picUser.Image = Image.FromStream(ms);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                picUser.Image = null;
            }
        }

        public void SetDescription(string description)
        {
            try
            {
                lblName.Text = description;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Maps ids to Camera objects through the SystemInfo.Cameras indexer, keeping their order
        /// and any duplicates. Null or empty input yields an empty array, which ends in the "Camera
        /// not found" message.
        /// </summary>
        public void Show(string[] cameraIds, DateTime time)
        {
            try
            {
                var cameras = new Camera[0];
                if (cameraIds != null && cameraIds.Length > 0)
                {
                    cameras = new Camera[cameraIds.Length];
                    var i = 0;
                    foreach (var cameraId in cameraIds)
                    {
                        cameras[i++] = _systemInfo.Cameras[cameraId];
                    }
                }

                // Set before Show, as in the live path: the views connect in the mode set here.
                _matrix.ImageViews.LiveStream = false;
                Show(cameras, time);
            }
            catch (Exception ex)
            {
                _logger.Error("Error creating camera list", ex);
            }

                // Sits after the try/catch, so it is logged even when the list could not be built
                // or no camera was shown.
                _logger.Info("Played Playback");
        }

        /// <summary>
        /// Live path; unlike the playback overload it has no try block, so a failing id lookup
        /// reaches the caller.
        /// </summary>
        public void Show(string[] cameraIds)
        {
            var cameras = new Camera[0];
            if (cameraIds != null && cameraIds.Length > 0)
            {
                cameras = new Camera[cameraIds.Length];
                var i = 0;
                foreach (var cameraId in cameraIds)
                {
                    cameras[i++] = _systemInfo.Cameras[cameraId];
                }
            }
            _matrix.ImageViews.LiveStream = true;
            Show(cameras);
        }

        /// <summary>
        /// Pushes the control's current time into the views, reading the Time property rather than
        /// the event args.
        /// </summary>
        void _timeControl_ChangeTime(object sender, ChangeTimeEventArgs e)
        {
            _matrix.ImageViews.Time = Time;
        }

        /// <summary>
        /// Each handler from here through _timeControl_PlayForward maps one time-control button to
        /// a single RecorderCommands value on the grid's ImageViews.
        /// </summary>
        void _timeControl_PlayReverse(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.PlayReverse);
        }

        void _timeControl_StopPlayback(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.Off);
        }

        void _timeControl_FirstImage(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.First);
        }

        void _timeControl_LatestImage(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.Latest);
        }

        void _timeControl_NextImage(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.Next);
        }

        void _timeControl_NextSequence(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.NextSequence);
        }

        void _timeControl_PreviousImage(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.Previous);
        }

        void _timeControl_PreviousSequence(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.PreviousSequence);
        }

        void _timeControl_PlayForward(object sender, EventArgs e)
        {
            _matrix.ImageViews.Recorder(RecorderCommands.Play);
        }

        /// <summary>
        /// Copies each frame's timestamp to the time control so the displayed time follows
        /// playback.
        /// </summary>
        void _matrix_ImageReceived(object sender, ImageReceivedEventArgs e)
        {
            Time = e.Time;
            _timeControl.Time = Time;
        }

        /// <summary>
        /// Speed and play state are passed on together from the args.
        /// </summary>
        void _timeControl_SpeedChange(object sender, SpeedChangeEventArgs e)
        {
            _matrix.ImageViews.UpdateSpeed(e.Speed, e.PlayState);
        }

        /// <summary>
        /// Jumps the views straight to the time in the args, unlike ChangeTime, which rereads the
        /// control's Time.
        /// </summary>
        void _timeControl_GoTo(object sender, ChangeTimeEventArgs e)
        {
            _matrix.ImageViews.GoTo(e.Time);
        }

        /// <summary>
        /// Child controls in Controls are disposed by base.Dispose; components stays null as
        /// declared, since nothing assigns it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            _matrixPanel = new System.Windows.Forms.Panel();
            _matrix = new MatrixView();
            _splitter = new System.Windows.Forms.Splitter();
            _timeControlPanel = new System.Windows.Forms.Panel();
            _timeControl = new PlaybackTimeControl();
            lblName = new System.Windows.Forms.Label();
            picUser = new System.Windows.Forms.PictureBox();
            _matrixPanel.SuspendLayout();
            _timeControlPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(picUser)).BeginInit();
            SuspendLayout();
            // 
            // _matrixPanel
            // 
            _matrixPanel.Controls.Add(_matrix);
            _matrixPanel.Controls.Add(_splitter);
            _matrixPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _matrixPanel.Location = new System.Drawing.Point(5, 2);
            _matrixPanel.Name = "_matrixPanel";
            _matrixPanel.Size = new System.Drawing.Size(35, 36);
            _matrixPanel.TabIndex = 3;
            // 
            // _matrix
            // 
            _matrix.Dock = System.Windows.Forms.DockStyle.Fill;
            _matrix.LiveStream = false;
            _matrix.Location = new System.Drawing.Point(1, 2);
            _matrix.Name = "_matrix";
            _matrix.Size = new System.Drawing.Size(31, 32);
            _matrix.TabIndex = 3;
            // 
            // _splitter
            // 
            _splitter.Location = new System.Drawing.Point(2, 2);
            _splitter.Name = "_splitter";
            _splitter.Size = new System.Drawing.Size(1, 36);
            _splitter.TabIndex = 0;
            _splitter.TabStop = false;
            // 
            // _timeControlPanel
            // 
            _timeControlPanel.Controls.Add(_timeControl);
            _timeControlPanel.Controls.Add(lblName);
            _timeControlPanel.Controls.Add(picUser);
            _timeControlPanel.Dock = System.Windows.Forms.DockStyle.Right;
            _timeControlPanel.Location = new System.Drawing.Point(2, 2);
            _timeControlPanel.Name = "_timeControlPanel";
            _timeControlPanel.Size = new System.Drawing.Size(5, 36);
            _timeControlPanel.TabIndex = 1;
            // 
            // _timeControl
            // 
            _timeControl.Dock = System.Windows.Forms.DockStyle.Top;
            _timeControl.Location = new System.Drawing.Point(2, 2);
            _timeControl.Name = "_timeControl";
            _timeControl.Play = PlayState.Forward;
            _timeControl.Size = new System.Drawing.Size(5, 8);
            _timeControl.TabIndex = 2;
            _timeControl.Time = new System.DateTime(2012, 4, 23, 12, 0, 51, 34);
            _timeControl.ChangeTime += _timeControl_ChangeTime;
            _timeControl.PlayForward += _timeControl_PlayForward;
            _timeControl.PlayReverse += _timeControl_PlayReverse;
            _timeControl.FirstImage += _timeControl_FirstImage;
            _timeControl.PreviousImage += _timeControl_PreviousImage;
            _timeControl.PreviousSequence += _timeControl_PreviousSequence;
            _timeControl.LatestImage += _timeControl_LatestImage;
            _timeControl.NextSequence += _timeControl_NextSequence;
            _timeControl.NextImage += _timeControl_NextImage;
            _timeControl.StopPlayback += _timeControl_StopPlayback;
            _timeControl.SpeedChange += _timeControl_SpeedChange;
            _timeControl.GoTo += _timeControl_GoTo;
            // 
            // lblName
            // 
            lblName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            lblName.Font = new System.Drawing.Font("Roboto-Medium", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblName.Location = new System.Drawing.Point(1, 43);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(44, 16);
            lblName.TabIndex = 28;
            lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picUser
            // 
            picUser.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            picUser.BackColor = System.Drawing.SystemColors.Control;
            picUser.Location = new System.Drawing.Point(1, 48);
            picUser.Name = "picUser";
            picUser.Size = new System.Drawing.Size(44, 28);
            picUser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picUser.TabIndex = 1;
            picUser.TabStop = false;
            // 
            // VideoView
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(_matrixPanel);
            Controls.Add(_timeControlPanel);
            Name = "VideoView";
            Size = new System.Drawing.Size(50, 36);
            _matrixPanel.ResumeLayout(false);
            _timeControlPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(picUser)).EndInit();
            ResumeLayout(false);

        }
        #endregion

        readonly System.ComponentModel.IContainer components = null;

        System.Windows.Forms.Panel _matrixPanel;
        System.Windows.Forms.Panel _timeControlPanel;
        private System.Windows.Forms.Splitter _splitter;
        /// <summary>
        /// The video grid whose Items and ImageViews every Show overload and recorder handler works
        /// on.
        /// </summary>
        private MatrixView _matrix;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.PictureBox picUser;
        /// <summary>
        /// Its Time is the value the private Time property wraps.
        /// </summary>
        PlaybackTimeControl _timeControl;

        /// <summary>
        /// Explicit IDVRControl member with only a setter, forwarding to the control's own
        /// Location.
        /// </summary>
        System.Drawing.Point Zalleren.DVR.IDVRControl.Location
        {
            set { Location = value; }
        }

        /// <summary>
        /// One logger per class, named after VideoView through the reflected declaring type.
        /// </summary>
        readonly static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
