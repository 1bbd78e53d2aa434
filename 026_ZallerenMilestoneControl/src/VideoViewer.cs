using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.SDK;
using log4net;
using VideoOS.Platform.SDK.Config;
using VideoOS.Platform.Messaging;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Represents a Milestone video viewer that can be used as one of the viewing sections within a matrix for
    /// Milestone-based video applications.
    /// </summary>
    internal class VideoViewer : System.Windows.Forms.UserControl, IDisposable
    {

        // Log object for logging
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Invocation list behind ConnectResponseReceived; null until a handler is added, so
        /// OnConnectResponseReceived checks it before invoking.
        /// </summary>
        private EventHandler _onConnectResponseReceived;
        private VideoViewer.ImageReceivedEventHandler _onImageReceived;
        private bool _headerVisible;
        private bool _displayCameraName;
        private bool _displayTimestamp;
        private VideoOS.Platform.Client.ImageViewerControl _axImageViewer;
        private bool _displayLiveIndicator;
        /// <summary>
        /// Starts as ClientLive to match the constructor; SetMode compares against this value and
        /// only sends a mode change when the requested mode differs.
        /// </summary>
        private VideoOS.Platform.Mode _myMode;
        /// <summary>
        /// Generated once in InitializeComponent and handed to the image viewer in Connect; mode
        /// change messages in SetMode are addressed to this controller.
        /// </summary>
        private VideoOS.Platform.FQID _playbackControllerFQID;
        private bool _isPlaying;
        /// <summary>
        /// Playback speed sent with PlayForwards and PlayBackwards; defaults to 1 and is changed
        /// only through UpdateSpeed.
        /// </summary>
        private double _speed;

        #region Constructor
        /// <summary>
        /// Default no-arg constructor for the viewer control
        /// </summary>
        public VideoViewer()
        {
            // These defaults must be set before InitializeComponent and SetHeaderState run,
            // because SetHeaderState copies them straight onto the image viewer.
            _headerVisible = true;
            _displayCameraName = true;
            _displayTimestamp = true;
            _displayLiveIndicator = true;
            _myMode = VideoOS.Platform.Mode.ClientLive;
            _speed = 1;

            // Setup
            InitializeComponent();
            // Applies the header flags to the freshly created image viewer so its overlays match
            // the property defaults from the start.
            SetHeaderState();
        }
        #endregion

        #region Private Methods

        ////////////////////
        // TIMELINE CALLS //
        ////////////////////

        /// <summary>
        /// Executes the specified recorder/playback command
        /// </summary>
        /// <param name="command">Enum-based command</param>
        public void Recorder(RecorderCommands command)
        {
            // Every timeline command switches to playback first; if the viewer is already in
            // playback, SetMode sends nothing.
            SetMode(VideoOS.Platform.Mode.ClientPlayback); // We need to be in playback mode to do any timeline
            // The viewer is selected before the command is sent to its playback controller.
            _axImageViewer.Selected = true;
            switch (command)
            {
                case RecorderCommands.GoToStart:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpToBeginning }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.GoToEnd:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpToEnd }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.GoToNext:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpFrameForward }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.GoToPrevious:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpFrameBackward }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.GoToNextSquence:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpEventForward }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.GotoPreviousSquence:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.JumpEventBackward }), _axImageViewer.PlaybackControllerFQID);
                    break;

                case RecorderCommands.StopPlayback:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.StopPlayback }), _axImageViewer.PlaybackControllerFQID);
                    // _isPlaying records only the last command issued here, not what the server
                    // reports; UpdateSpeed depends on it to decide whether to resend a play
                    // command.
                    _isPlaying = false;
                    break;

                case RecorderCommands.PlayFoward:
                    // Speed is read from _speed at send time, so a later speed change takes effect
                    // only when a play command is sent again.
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.PlayForwards, Speed = _speed }), _axImageViewer.PlaybackControllerFQID);
                    _isPlaying = true;
                    break;

                case RecorderCommands.PlayReverse:
                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.PlayBackwards, Speed = _speed }), _axImageViewer.PlaybackControllerFQID);
                    _isPlaying = true;
                    break;

                default:
                    // Any value not handled above ends here, so adding a RecorderCommands member
                    // without a case makes Recorder throw.
                    throw new InvalidOperationException("NotSupportedCommand");
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a value determining whether or not the Milestone header functionality is enabled for this
        /// viewer.
        /// </summary>
        public bool HeaderVisible
        {
            get
            {
                return _headerVisible;
            }
            set
            {
                _headerVisible = value;
                // Each setter pushes the full header state to the image viewer at once, so changes
                // show without reconnecting.
                SetHeaderState();
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether the camera name should be displayed within the viewer's header
        /// </summary>
        public bool DisplayCameraName
        {
            get
            {
                return _displayCameraName;
            }
            set
            {
                _displayCameraName = value;
                SetHeaderState();
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether a timestamp should be displayed within the viewer's header
        /// </summary>
        public bool DisplayTimestamp
        {
            get
            {
                return _displayTimestamp;
            }
            set
            {
                _displayTimestamp = value;
                SetHeaderState();
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether an indicator stating whether the viewer is connected to ok of a
        /// live feed
        /// </summary>
        public bool DisplayLiveIndicator
        {
            get
            {
                return _displayLiveIndicator;
            }
            set
            {
                _displayLiveIndicator = value;
                SetHeaderState();
            }
        }

        [DefaultValue(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        #endregion /Public Properties

        #region Event Handler
        /// <summary>
        /// Event indicating that the control has been asked to redisplay the header information(e.g. possibly after
        /// camera info has changed)
        /// </summary>
        private void SetHeaderState()
        {
            // Called from the constructor, so _axImageViewer must already exist;
            // InitializeComponent has to run first.
            _axImageViewer.EnableVisibleCameraName = DisplayCameraName;
            _axImageViewer.EnableVisibleHeader = HeaderVisible;
            _axImageViewer.EnableVisibleTimeStamp = DisplayTimestamp;
            _axImageViewer.EnableVisibleLiveIndicator = DisplayLiveIndicator;
            // Aspect ratio is set again on every call, keeping it on whatever the caller changed.
            _axImageViewer.MaintainImageAspectRatio = true;
        }
        #endregion /Event Handlers

        #region Other Public Methods
        /// <summary>
        /// Will cause this viewer to connect itself to a Milestone server as defined by the public properties of
        /// this class
        /// </summary>
        public void Connect()
        {
            _logger.Info("Connecting to the server(controller)");
            // Credentials and the server address are only checked for null here; an empty string
            // passes the checks.
            if (UserName == null)
            {
                throw new InvalidOperationException("No username defined. Call SetConnectionParameters first");
            }
            if (Password == null)
            {
                throw new InvalidOperationException("No password defined. Call SetConnectionParameters first");
            }
            if (ServerAddress == null)
            {
                throw new InvalidOperationException("No serverAddress defined. Call SetConnectionParameters first");
            }
            if (_axImageViewer != null)
            {
                // The playback controller is assigned before Initialize and Connect so timeline
                // and mode messages reach this viewer's own controller.
                _axImageViewer.PlaybackControllerFQID = _playbackControllerFQID;
                _axImageViewer.Initialize();
                // Set our headers up as required
                SetHeaderState();

                // Camera must be set before Connect; a null Camera throws here after the
                // credential checks have passed.
                _axImageViewer.CameraFQID = Camera.FQID;
                // Connect to the data source
                _axImageViewer.EnableMousePtzEmbeddedHandler = false;
                _axImageViewer.Selected = true;
                // The connection result arrives later through ConnectResponseEvent, which sets
                // IsConnected; it is not known when this call returns.
                _axImageViewer.Connect();
                _logger.Info("Connected to the camera: " + Camera.Name);
                _logger.Info("No AxImageViewer was found");
            }
        }

        /// <summary>
        /// Will cause the viewer to start displaying a live feed
        /// </summary>
        public void LiveStart()
        {
            // Establish that we are "live"
            if (_axImageViewer != null)
            {
                // The live indicator is turned on here, and SetMode sets it again only when the
                // mode actually changes.
                _axImageViewer.EnableVisibleLiveIndicator = true;
            }
            SetMode(VideoOS.Platform.Mode.ClientLive);
        }

        /// <summary>
        /// Will cause the viewer to stop displaying a live feed
        /// </summary>
        public void StopLive()
        {
            if (_axImageViewer != null)
            {
                _axImageViewer.EnableVisibleLiveIndicator = false;
            }
            // Leaving live means switching to playback; the indicator is hidden even if the mode
            // was already playback.
            SetMode(VideoOS.Platform.Mode.ClientPlayback);
        }

        /// <summary>
        /// Will cause the viewer to move to the specified time in the recorded feed
        /// </summary>
        /// <param name="time">Time to move to</param>
        public void GoTo(DateTime time)
        {
            SetMode(VideoOS.Platform.Mode.ClientPlayback); // We need to be in playback to do goto
            // The target time is passed unchanged in the GoToDateTime command.
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Control.PlaybackCommand, new PlaybackCommandData() { Command = PlaybackCommand.GoToDateTime, DateTime = time }), _axImageViewer.PlaybackControllerFQID);
        }

        /// <summary>
        /// Update the speed being played back at
        /// </summary>
        /// <param name="speed"></param>
        public void UpdateSpeed(double speed, PlayState direction)
        {
            // An unchanged speed does nothing, so repeated calls with the same value do not
            // restart playback.
            if (this._speed != speed)
            {
                this._speed = speed;

                // A running play command is resent with the new speed only while playing and
                // connected; otherwise the speed is just stored for the next play command. For
                // example, playing forward at 1 and calling UpdateSpeed(4, PlayState.Forward)
                // resends PlayForwards with Speed 4.
                if (_isPlaying && IsConnected)
                {
                    RecorderCommands command = direction == PlayState.Forward ? RecorderCommands.PlayFoward : RecorderCommands.PlayReverse;
                    Recorder(command);
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Overridden Dispose for cleanup
        /// </summary>
        /// <param name="disposing"></param>
        override protected void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_axImageViewer != null)
                    {
                        // Close, Disconnect and Dispose run in that order and are skipped if the
                        // inner viewer is already disposing.
                        if (_axImageViewer.Disposing == false)
                        {
                            _axImageViewer.Close();
                            _axImageViewer.Disconnect();
                            _axImageViewer.Dispose();
                        }
                    }
                }
                // Errors from the cleanup above or from base disposal are logged and swallowed, so
                // Dispose never throws to the caller.
                base.Dispose(disposing);
            }
            catch (Exception error)
            {
                _logger.Error(error);
                Console.Write(error);
            }
        }
        #endregion

        #region Milestone Event Handlers
        private void _axImageViewer_onClick(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void _axImageViewer_onDoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }
        private void _axImageViewer_ImageReceived(object sender, VideoOS.Platform.Client.RecordedImageReceivedEventArgs e)
        {
            // Recorded frame times are converted to local time before subscribers see them.
            OnImageReceived(new ImageReceivedEventArgs(e.DateTime.ToLocalTime()));
        }
        private void _axImageViewer_ConnectionStateChanged(object sender, VideoOS.Platform.Client.ConnectResponseEventEventArgs e)
        {
            // ConnectionGranted equal to 1 counts as connected; any other value counts as not
            // connected.
            _logger.Info("Connecting.......to the event mgmt of camera " + e.ConnectionGranted);
            // Notify any interested parties that we are connected to the feed
            var args = new ConnectResponseReceivedEventArgs(e.ConnectionGranted == 1);
            // Now let anyone who is interested know of this fact
            IsConnected = e.ConnectionGranted == 1;
            // IsConnected is updated before subscribers are notified, so handlers read the new
            // state.
            OnConnectResponseReceived(args);
        }
        #endregion /Milestone Event Handlers

        #region Private methods
        /// <summary>
        /// Only real changes are sent, so the mode change message and indicator update happen once
        /// per transition.
        /// </summary>
        private void SetMode(VideoOS.Platform.Mode newMode)
        {
            if (_myMode != newMode)
            {
                _myMode = newMode;
                // The mode change goes to the controller generated for this instance, not to a
                // shared one.
                VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand, newMode), _playbackControllerFQID);
                // The live indicator follows the mode: shown in ClientLive, hidden in any other
                // mode.
                _axImageViewer.EnableVisibleLiveIndicator = (_myMode == VideoOS.Platform.Mode.ClientLive);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        /// <value>The user name.</value>
        public string UserName
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Gets or sets the camera.
        /// </summary>
        /// <value>The camera.</value>
        public Item Camera
        {
            get { return _camera; }
            set { _camera = value; }
        }

        /// <summary>
        /// Gets or sets the type of the authentication.
        /// </summary>
        /// <value>The type of the authentication.</value>
        public AuthenticationType AuthenticationType
        {
            get { return _authenticationType; }
            set { _authenticationType = value; }
        }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        /// <value>The server address.</value>
        public string ServerAddress
        {
            get { return _serverAddress; }
            set { _serverAddress = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        private string _username;
        private string _password;
        private string _serverAddress;
        private Item _camera;
        private AuthenticationType _authenticationType;
        private bool _isConnected;
        private bool _isSelected;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InitializeComponent()
        {
            _playbackControllerFQID = VideoOS.Platform.ClientControl.Instance.GeneratePlaybackController();
            this._axImageViewer = VideoOS.Platform.ClientControl.Instance.GenerateImageViewerControl();
            this.SuspendLayout();
            // 
            // axImageViewer
            // 
            _axImageViewer.ConnectResponseEvent += new VideoOS.Platform.Client.ConnectResponseEventHandler(_axImageViewer_ConnectionStateChanged);
            _axImageViewer.EnableMousePtzEmbeddedHandler = true;
            _axImageViewer.EnableVisibleHeader = true;
            _axImageViewer.Location = new System.Drawing.Point(0, 0);
            _axImageViewer.Name = "axImageViewer";
            _axImageViewer.Size = new System.Drawing.Size(45, 45);
            _axImageViewer.RecordedImageReceivedEvent += new VideoOS.Platform.Client.RecordedImageReceivedHandler(_axImageViewer_ImageReceived);
            _axImageViewer.EnableRecordedImageDisplayedEvent = true;
            _axImageViewer.EnableVisibleTimeStamp = true;
            _axImageViewer.MaintainImageAspectRatio = true;
            // 
            // VideoViewer
            // 
            Name = "VideoViewer";
            Controls.Add(this._axImageViewer);
            _axImageViewer.Click += new System.EventHandler(_axImageViewer_onClick);
            _axImageViewer.DoubleClick += new System.EventHandler(_axImageViewer_onDoubleClick);
            _axImageViewer.Dock = System.Windows.Forms.DockStyle.None;
            _axImageViewer.EnableVisibleLiveIndicator = true;
            _axImageViewer.TabIndex = 0;
            _axImageViewer.AdaptiveStreaming = false;
            _axImageViewer.EnableVisibleCameraName = true;

            ResumeLayout(false);

        }

        /// <summary>
        /// Event indicating that the viewer has received a response back from the connection process
        /// </summary>
        public event EventHandler ConnectResponseReceived
        {
            add
            {
                _onConnectResponseReceived += value;
            }

            remove
            {
                _onConnectResponseReceived -= value;
            }
        }

        /// <summary>
        /// Raises the connect response received.
        /// </summary>
        /// <param name="e">The <see cref="Zalleren.MilestoneControl.ConnectResponseReceivedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnConnectResponseReceived(ConnectResponseReceivedEventArgs e)
        {
            _logger.Info("Event that will BE raised");
            // With no subscribers the response is only logged and then dropped.
            if (_onConnectResponseReceived != null)
            {
                _logger.Info("Event WILL BE raised");
                _onConnectResponseReceived(this, e);
            }
        }

        /// <summary>
        /// Event indicating that the viewer has received an image from the director
        /// </summary>
        public event VideoViewer.ImageReceivedEventHandler ImageReceived
        {
            add
            {
                _onImageReceived += value;
            }
            remove
            {
                _onImageReceived -= value;
            }
        }

        /// <summary>
        /// Event triggered by ImageReceived
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnImageReceived(ImageReceivedEventArgs e)
        {
            if (_onImageReceived != null)
            {
                _onImageReceived(this, e);
            }
        }

        internal delegate void ImageReceivedEventHandler(object sender, ImageReceivedEventArgs e);

        /// <summary>
        /// The explicit IDisposable implementation routes to Dispose(true), so both paths share the
        /// same cleanup.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        #endregion /Public Properties
    }
}
