using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Zalleren.DVR;
using Zalleren.DVR.TelvoTor;
using Zalleren.Net2.Language;

namespace Zalleren.TelvoTorControl
{
    /*
     * Steps DVR Integartion
     * 1. UpdateConnection to the Slot location - CreateConnection
     * 2. Register Call back function
     * 3. Login with Slot id
     * 4. Tear Down 
     */
	
    /// <summary>
    /// This is a multiviewer, allowing the playback of up to 9 video feeds in a single, quad or nine way format.
    /// </summary>
    public partial class MultiViewer : UserControl, IDVRControl
    {
        /// <summary>
        /// Delegate used when updating the cursor in this thread.
        /// </summary>
        /// <param name="cursorType"></param>
        /// <param name="displayString"></param>
        private delegate void UpdateCursorCallback(Cursor cursorType, string displayString);

        /// <summary>
        /// Used for putting messages into the log file.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly object _syncConnectObject = new Object();
        /// <summary>
        /// Reasons that end a connect attempt. Any of them wakes the thread waiting in
        /// SetupCameras, whether the attempt succeeded or failed.
        /// </summary>
        private readonly int[] _connectionStatusValues = new [] { StatusEvent.COMPLETE, StatusEvent.NO_CONNECTION_STATUS_MESSAGE, StatusEvent.FAILED, StatusEvent.IMAGE_AUTHENTICATION_FAILED };

        #region Constructors and Destructors

		/// <summary>
		/// Construto rfor this class
		/// </summary>
		public MultiViewer()
			: base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The callback function used when a response occurs on a call to the DLL
		/// If this function is not registered the DLL is useless
		/// as we relay on the callback function to call us back when information is relevant
		/// </summary>
		public void StatusCallBackFunction(int slot, int reason, int data)
		{
		    // Callbacks can still arrive from the native side after disposal. Ignoring them keeps
		    // them from touching disposed controls.
		    if (_disposed) return;
                
		    switch (reason)
		    {
		        case StatusEvent.IMAGE_AUTHENTICATION_SUCCEEDED:
		            _logger.InfoFormat(ResourceStringLoader.GetResourceString(16430));
		            break;
		        case StatusEvent.MOUSE_CLICK:
		            // A zero data value carries no mouse details, so there is nothing to marshal.
		            if (data != 0)
		                SwitchDisplayMode(data);
		            break;
		        case StatusEvent.COMPLETE:
		        case StatusEvent.FAILED:
		        case StatusEvent.IMAGE_AUTHENTICATION_FAILED:
		        case StatusEvent.NO_CONNECTION_STATUS_MESSAGE:
		            _logger.Error("Slot : " + slot + " ReasonID : " + reason + " dataID : " + data);
		            CallbackError(reason);
		            break;
		        default:
		            _logger.Error("Unknown Callback Slot : " + slot + " ReasonID : " + reason + " dataID : " + data);
		            break;
		    }
            //Send a call back that status has been recevied for one of the above - used when connecting!
            if (_connectionStatusValues.Contains(reason))
            {
                // Pulse must be called while holding the same lock that SetupCameras waits on. A
                // pulse sent when nobody is waiting is lost, so the wait in SetupCameras only ends
                // early if it is already waiting.
                lock (_syncConnectObject)
                {
                    Monitor.Pulse(_syncConnectObject);
                }
            }
		}

		/// <summary>
		/// Called by the Register status callback event, this routine can deal with any problems that occur
		/// </summary>
		/// <param name="reason"></param>
		private void CallbackError(int reason)
		{
			_logger.Info(ResourceStringLoader.GetResourceString(16582) + reason.ToString());
			switch (reason)
			{
				case StatusEvent.FAILED:
					//Failed Could not talk to or login to the DVR, the action is initiated by either the first 
					//registertation event - must be fixed before play back can commence or by an error occuring during
					//playback

                    _error = true;
					// If no snapshot is shown, the failure is only flagged. The break then reaches
					// the reset below, so _error ends up false.
					if (cameraPictureBox.Image == null)
					{
						//Could not talk to the DVR to even get a picture
					}
					else
					{
                        MultiViewer.UpdateCursorCallback updateCursor = new MultiViewer.UpdateCursorCallback(UpdateCursor);
                        this.Invoke(updateCursor, new Object[] { Cursors.Default, ResourceStringLoader.GetResourceString(16608) + reason.ToString() });
					    // return here to avoid the resetting of _error - the connection 
					    // needs to be restablished before it is safe to operate
					    return;
					}
					break;

				case StatusEvent.COMPLETE:
					break;
                // These two shouldnt really ever happen since the form should only display
                // when a connection is first made
				case StatusEvent.FORM_CLOSED:
                    //Get the form back again when control is passed back to the UI
                    DMImportedFunctions.ShowDisplayForm(_slot);
				    break;
				case StatusEvent.FORM_DESTROYED:
					Zalleren.DVR.DMImportedFunctions.ShowDisplayForm(_slot);
					break;
				default:
					break;
			}
		    // Any reason other than a FAILED with a picture shown clears the error flag.
		    _error = false;
		}

		/// <summary>
		/// Function which hides the controls on the viewer.
		/// </summary>
		public void HideControls()
		{
			pnlControls.Visible = false;
		}

		/// <summary>
		/// Function that performs the Log On procedure
		/// </summary>
		/// <param name="host">The host name of the DVR</param>
		/// <param name="port">The port Number, this is the TCIP port and not the REST port</param>
		/// <param name="userName">User Name</param>
		/// <param name="password">Password</param>
		/// <param name="authenticationType"><remarks>Although the parameter is here, it does not do anything yet.</remarks></param>
        public void Login(string host, int port, string userName, string password, int authenticationType)
        {
            _logger.Info(ResourceStringLoader.GetResourceString(17194));
            // Any earlier connection is released before re-initialising. Setting _slot to -1
            // afterwards makes the next SetupCameras create a new connection.
            TearDown();
            _slot = -1;
			int result = Zalleren.DVR.DMImportedFunctions.Initialize();

			_logger.InfoFormat(ResourceStringLoader.GetResourceString(17245), result);

            _host = host;
            _userName = userName;
            _password = password;
            _logger.Info(ResourceStringLoader.GetResourceString(17250));
        }

        /// <summary>
        /// Simple function which checks that some cameras have been specified for preview.
        /// </summary>
        /// <param name="Cameras"></param>
        private void CheckCameras(string Cameras)
        {
            if (Cameras.Length == 0)
            {
                _logger.Error(ResourceStringLoader.GetResourceString(17299) + Cameras);
                throw new Exception(ResourceStringLoader.GetResourceString(17339));
            }
        }

        /// <summary>
        /// Function which shows the DVR video when in live mode.
        /// </summary>
        /// <param name="CameraString">The list of cameras to display.</param>
        public void ShowVideoLive(string CameraString)
        {
            SetupCameras(CameraString);
			DMImportedFunctions.ChangeMode(_slot, PlaybackSpeedEventArgs.LIVE);
			Zalleren.DVR.DMImportedFunctions.ShowDisplayForm(_slot);
			// When a failure callback arrived during setup, the error message already shown is
			// left in place and not cleared.
			if (!_error)
			{
                MultiViewer.UpdateCursorCallback updateCursor = new MultiViewer.UpdateCursorCallback(UpdateCursor);
                this.Invoke(updateCursor, new Object[] { Cursors.Default, "" });
			}
        }

        /// <summary>
        /// Function which shows the DVR video when in playback mode.
        /// </summary>
        /// <param name="cameraString">The list of cameras to display.</param>
        /// <param name="time">The time to play back cameras from.</param>
        public void ShowVideoPlayback(string cameraString, DateTime time)
        {
            _logger.Info(ResourceStringLoader.GetResourceString(17364));

            SetupCameras(cameraString);

            // Playback starts paused at the given time. The playback time control then refreshes
            // to show that time.
            Zalleren.DVR.DMImportedFunctions.GotoTimeAndPause(_slot, time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);

            //Prompt do an update of the time whilst playing back
            //this keeps things consistent when the playback
            //time is specified.
            playbackTimeControl.UpdateDisplay();

            Zalleren.DVR.DMImportedFunctions.ShowDisplayForm(_slot);

			if (!_error)
			    {
                    MultiViewer.UpdateCursorCallback updateCursor = new MultiViewer.UpdateCursorCallback(UpdateCursor);
                    this.Invoke(updateCursor, new Object[] { Cursors.Default, "" });
			    }

            _logger.Info(ResourceStringLoader.GetResourceString(17357));
        }

        /// <summary>
        /// Function which performs the necessary methods to set up the preview cameras.
        /// </summary>
        ///<remarks>This method will attempt the login.</remarks>
        /// <param name="cameraString">The list of cameras to display.</param>
        private void SetupCameras(string cameraString)
        {
            _logger.Info(ResourceStringLoader.GetResourceString(16915) + _slot);
            _error = false;
            // An empty camera string throws here, before any connection is made.
            CheckCameras(cameraString);
            _cameraNumbers = cameraString.Split(sep);
            // A slot of -1 means there is no connection yet; Login sets it to -1. The connection
            // and callback registration happen only once per login and are reused by later calls.
            if (_slot == -1)
            {
                // The video window is inset by one pixel on each side of pnlMulti. ResizeViewer
                // uses the same 1,1 and width-2, height-2 rectangle, so the window matches after
                // every resize.
                _slot = Zalleren.DVR.DMImportedFunctions.CreateConnection(1, 1, (pnlMulti.Width-2), (pnlMulti.Height-2), pnlMulti.Handle, true);
                CheckSlot();

                //Define the callback function
                _statusCallBackDelegate = new RegisterStatusDelegate(StatusCallBackFunction);
                Zalleren.DVR.DMImportedFunctions.GetDVRDetailsOnConnect(_slot, true);
                //Register it with the Slot 
                Zalleren.DVR.DMImportedFunctions.RegisterStatusCallback(_slot, _statusCallBackDelegate);
                //We are going to Listen to the mouse
                Zalleren.DVR.DMImportedFunctions.MouseListener(_slot, true);

                _logger.Info(ResourceStringLoader.GetResourceString(16949) + _slot);
            }

            // Camera count maps to a layout. 1 camera gives a single view, 2 to 4 cameras give 4
            // tiles, and 5 or more give 9 tiles. Cameras beyond the ninth get no tile of their own
            // in SetQuadrants' blanking loop, but they are still assigned.
            switch (_cameraNumbers.Length)
            {
                case 1:
                    _displayMode = DMApiEnum.DMAPIMode_Single;
                    _numQuadrants = 1;
                    break;
                case 2:
                case 3:
                case 4:
                    _displayMode = DMApiEnum.DMAPIMode_1x2;
                    _numQuadrants = 4;
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    _displayMode = DMApiEnum.DMAPIMode_2x2;
                    _numQuadrants = 9;
                    break;
                default:
                    _displayMode = DMApiEnum.DMAPIMode_2x2;
                    _numQuadrants = 9;
                    break;
            }

            // This is the layout chosen for the camera list. SwitchDisplayMode returns to it after
            // a single-camera zoom.
            _originaldisplayMode = _displayMode;

            _logger.InfoFormat(ResourceStringLoader.GetResourceString(16983));
            // The lock is taken before Connect1/ConnectMulti so that a status callback arriving
            // while the connect call is still running cannot pulse before this thread is waiting.
            // Monitor.Wait releases the lock, which lets StatusCallBackFunction enter and pulse.
            lock (_syncConnectObject)
            {
                if (_displayMode == DMApiEnum.DMAPIMode_Single)
                {
                    Zalleren.DVR.DMImportedFunctions.Connect1(_slot, _host, -1, _userName, _password);
                }
                else
                {
                    Zalleren.DVR.DMImportedFunctions.ConnectMulti(_slot, _host, _displayMode, -1, _userName, _password);
                }
                // Blocks until the status callback pulses for a connection status (complete,
                // failed, authentication failed or no status) or 20 seconds pass. The result of
                // Wait is not checked, so a timeout falls through to CheckSlot and SetQuadrants as
                // if connected.
                Monitor.Wait(_syncConnectObject, new TimeSpan(0, 0, 20));
            }
			
            CheckSlot();
            SetQuadrants();
            _logger.Info(ResourceStringLoader.GetResourceString(17010) + _slot);
        }

        /// <summary>
        /// Shows a picture from the DVR, this routine takes a string formatted in
        /// Base 64 and then displays it, if the routine fails, the picture is cleared
        /// </summary>
        /// <param name="imageData"></param>
		public void ShowPicture(string imageData)
		{
			MemoryStream ms = null;

			try
			{
                var bytes = Convert.FromBase64String(imageData);

                ms = new MemoryStream(bytes);
                // Image.FromStream needs its stream to stay open for the image's lifetime, so ms
                // is not disposed here.
                cameraPictureBox.Image = Image.FromStream(ms);
			}
			catch (System.Exception ex)
			{
				_logger.Error(ex);
                // Any decode failure, including bad Base64 or a bad image format, clears the
                // snapshot instead of throwing.
                cameraPictureBox.Image = null;
			}
		}

		/// <summary>
		/// Change the camera description in the viewer.
		/// </summary>
		/// <param name="description">The descriptoin of the camera to use.</param>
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
        /// Change the cursor used by the DLLs WM in this viewer. Also changes the cursor on this control.
        /// </summary>
        /// <remarks>This is required to be on the correct thread so this is possibly why, if required.</remarks>
        /// <param name="cursorType">The cursor to use.</param>
        /// <param name="displayString">Associated text to the cursor.</param>
        private void UpdateCursor(Cursor cursorType, string displayString)
        {
            lblMessage.Text = displayString;
            this.Cursor = cursorType;
            pnlMulti.Cursor = cursorType;
        }

        /// <summary>
        /// Switch between showing all cameras and showing the clicked camera alone.
        /// </summary>
        /// <param name="data">The mouse details used to work out the quadrant to display.</param>
        private void SwitchDisplayMode(int data)
        {
            var cameraPanelPos = 0;
            IntPtr ptr;
            MouseDetails mouseDetails;

            //Only switch mode when the viewer was set up to show several cameras
            if (_originaldisplayMode != DMApiEnum.DMAPIMode_Single)
            {
                // Callbacks arrive on the DLL's thread, so label and cursor changes are marshalled
                // to the UI thread with Invoke.
                MultiViewer.UpdateCursorCallback updateCursor = new MultiViewer.UpdateCursorCallback(UpdateCursor);
                this.Invoke(updateCursor, new Object[] { Cursors.WaitCursor, Zalleren.Net2.Language.Lang.LoadString(509) });

                try
                {
                    // Already zoomed in, so this click returns to the original multi-tile layout.
                    // cameraPanelPos stays 0 and the single-camera connect below is skipped.
                    if (_displayMode == DMApiEnum.DMAPIMode_Single)
                    {
                        DMImportedFunctions.ChangeCameraMulti(_slot, DMApiEnum.DMAPIMode_Single, 1, Convert.ToInt32(_cameraNumbers[0]));
                        _displayMode = _originaldisplayMode;
                    }
                    else
                    {
                        var picHeight = pnlMulti.Height - 2;
                        var picWidth = pnlMulti.Width - 2;
                        ptr = new IntPtr(data);
                        // For a mouse click, data is a native pointer to a MouseDetails structure,
                        // not a value. StatusCallBackFunction passes only non-zero data here.
                        mouseDetails = (MouseDetails)Marshal.PtrToStructure(ptr, typeof(MouseDetails));

                        // Maps the click to a 1-based tile index in row-major order. For a 9-tile
                        // grid, the row adds 0, 3 or 6 and the column adds 1, 2 or 3. For example,
                        // with picHeight 300, a click at Y=150 adds 3 and X in the right third
                        // adds 3, giving tile 6.
                        if (_numQuadrants == 9)
                        {
                            if (mouseDetails.YMousePos >= (2 * picHeight / 3))
                            {
                                cameraPanelPos += 6;
                            }
                            else if (mouseDetails.YMousePos >= picHeight / 3)
                            {
                                cameraPanelPos += 3;
                            }
                            if ((mouseDetails.XMousePos >= 2 * picWidth / 3))
                            {
                                cameraPanelPos += 3;
                            }
                            else
                            {
                                if (mouseDetails.XMousePos >= picWidth / 3)
                                {
                                    cameraPanelPos += 2;
                                }
                                else
                                {
                                    cameraPanelPos += 1;
                                }
                            }
                        }
                        else if (_numQuadrants == 4)
                        {
                            if (mouseDetails.YMousePos >= picHeight / 2)
                            {
                                cameraPanelPos += 2;
                            }
                            if ((mouseDetails.XMousePos >= picWidth / 2))
                            {
                                cameraPanelPos += 2;
                            }
                            else
                            {
                                cameraPanelPos += 1;
                            }
                        }

                        // A click on a blank tile, one beyond the listed cameras, is ignored and
                        // the mode is left unchanged. The finally block still restores the cursor.
                        if (cameraPanelPos > _cameraNumbers.Length)
                        {
                            return;
                        }
                        _displayMode = DMApiEnum.DMAPIMode_Single;
                    }
                    DMImportedFunctions.ChangeDisplayMode(_slot, _displayMode);

                    SetQuadrants();

                    //Connect to the slot
                    if (_displayMode == DMApiEnum.DMAPIMode_Single)
                    {
                        DMImportedFunctions.Connect1(_slot, _host, Convert.ToInt32(_cameraNumbers[cameraPanelPos - 1]), _userName, _password);
                        DMImportedFunctions.ChangeCameraMulti(_slot, DMApiEnum.DMAPIMode_Single, 1, Convert.ToInt32(_cameraNumbers[cameraPanelPos - 1]));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
                finally
                {
                    MultiViewer.UpdateCursorCallback restoreCursor = new MultiViewer.UpdateCursorCallback(UpdateCursor);
                    this.Invoke(restoreCursor, new Object[] { Cursors.Default, "" });
                }
            }
        }

        /// <summary>
        /// Takes the list of cameras and sets them into the quadrant camers of the control
        /// based on the quad mode specified.
        /// </summary>
        private void SetQuadrants()
        {
            _logger.Info(ResourceStringLoader.GetResourceString(17033));

            // Gives the DVR time after a connect or mode change before cameras are assigned to
            // tiles.
            Thread.Sleep(500);
            for (var i = 0; i < _cameraNumbers.Length; i++)
            {
                Zalleren.DVR.DMImportedFunctions.ChangeCameraMulti(_slot, _displayMode, i + 1, Convert.ToInt32(_cameraNumbers[i]));
            }
            // Tiles left over after the listed cameras are set to camera -1. For example, 3
            // cameras in a 4-tile layout leaves tile 4 with -1.
            for (var i = _cameraNumbers.Length; i < _numQuadrants; i++)
            {
                Zalleren.DVR.DMImportedFunctions.ChangeCameraMulti(_slot, _displayMode, i + 1, -1);
            }

            _logger.Info(ResourceStringLoader.GetResourceString(17105));
        }

        /// <summary>
        /// Tear down the entire viewer, destroying the viewer and disconnecting. Also performs a clean up.
        /// </summary>
        private void TearDown()
        {
            _logger.Info(ResourceStringLoader.GetResourceString(19732));
			DMImportedFunctions.Disconnect(_slot);
			DMImportedFunctions.HideDisplayForm(_slot);
			DMImportedFunctions.DestroyConnection(_slot);
			DMImportedFunctions.CleanUp();

            _logger.Info(ResourceStringLoader.GetResourceString(19719));
        }

        /// <summary>
        /// A function used to confirm that the connection is OK to the DVR.
        /// </summary>
        private void CheckSlot()
        {
            if (_slot < 0)
            {
                // A negative slot is a DLL error code and is converted directly into the
                // exception's enum value.
                throw new DVRException((DVRExEnum)_slot);
            }
        }

        void playbackTimeControl_PlaybackSpeedEvent(object sender, PlaybackSpeedEventArgs e)
        {
            DMImportedFunctions.ChangeMode(_slot, e.PlaybackSpeed);
        }

        private void pnlMulti_Resize(object sender, EventArgs e)
        {
            ResizeViewer();
        }

        /// <summary>
        /// Resizes the video and displays it in the middle of the viewer
        /// </summary>
        public void ResizeViewer()
        {
            Zalleren.DVR.DMImportedFunctions.ResizeAndPositionWindow(_slot, 1, 1, (pnlMulti.Width - 2), (pnlMulti.Height - 2));
        }

        #region IDVRControl Members

        /// <summary>
        /// Setter to the Location of the control.
        /// </summary>
        Point IDVRControl.Location
        {
            set { Location = value; }
        }

        #endregion


        #endregion Public Methods

        #region IDisposable Members

        /// <summary>
        /// Clean up all unmanaged code.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!_disposed)
                {
                    if ((disposing) && components != null)
                    {
                        components.Dispose();
                    }
                    _disposed = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ResourceStringLoader.GetResourceString(19769), ex);
            }
            finally
            {
                base.Dispose(disposing);
                // TearDown runs on every Dispose call, even after _disposed is set and even if
                // base.Dispose throws first.
                TearDown();
            }
        }

        #endregion

        #region UI

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblName = new System.Windows.Forms.Label();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.playbackTimeControl = new Zalleren.TelvoTorControl.PlaybackTimeControl();
            this.cameraPictureBox = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlMulti = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            ((System.ComponentModel.ISupportInitialize)(this.cameraPictureBox)).BeginInit();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.BackColor = System.Drawing.Color.Transparent;
            this.lblName.Font = new System.Drawing.Font("Lucida Sans Unicode", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.ForeColor = System.Drawing.Color.White;
            this.lblName.Location = new System.Drawing.Point(0, 156);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(180, 24);
            this.lblName.TabIndex = 6;
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.playbackTimeControl);
            this.pnlControls.Controls.Add(this.lblMessage);
            this.pnlControls.Controls.Add(this.cameraPictureBox);
            this.pnlControls.Controls.Add(this.lblName);
            this.pnlControls.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlControls.Location = new System.Drawing.Point(0, 0);
            this.pnlControls.Margin = new System.Windows.Forms.Padding(0);
            this.pnlControls.MinimumSize = new System.Drawing.Size(184, 550);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(184, 550);
            this.pnlControls.TabIndex = 10;
            // 
            // playbackTimeControl
            // 
            this.playbackTimeControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.playbackTimeControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.playbackTimeControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playbackTimeControl.Location = new System.Drawing.Point(0, 0);
            this.playbackTimeControl.Name = "playbackTimeControl1";
            this.playbackTimeControl.Size = new System.Drawing.Size(178, 377);
            this.playbackTimeControl.TabIndex = 9;
            this.playbackTimeControl.PlaybackSpeedEvent += playbackTimeControl_PlaybackSpeedEvent;
            // 
            // cameraPictureBox
            // 
            this.cameraPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.cameraPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.cameraPictureBox.Location = new System.Drawing.Point(3, 14);
            this.cameraPictureBox.Name = "pbPicture";
            this.cameraPictureBox.Size = new System.Drawing.Size(168, 126);
            this.cameraPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.cameraPictureBox.TabIndex = 5;
            this.cameraPictureBox.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = System.Drawing.Color.White;
            this.lblMessage.Location = new System.Drawing.Point(3, 142);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(168, 12);
            this.lblMessage.TabIndex = 8;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pnlMulti
            // 
            this.pnlMulti.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMulti.Location = new System.Drawing.Point(184, 0);
            this.pnlMulti.Margin = new System.Windows.Forms.Padding(0);
            this.pnlMulti.Name = "pnlMulti";
            this.pnlMulti.Size = new System.Drawing.Size(180, 550);
            this.pnlMulti.TabIndex = 12;
            this.pnlMulti.Resize += new System.EventHandler(pnlMulti_Resize);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(184, 0);
            this.splitter1.Margin = new System.Windows.Forms.Padding(0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 550);
            this.splitter1.TabIndex = 10;
            this.splitter1.TabStop = false;
            // 
            // MultiViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlMulti);
            this.Controls.Add(this.pnlControls);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "MultiViewer";
            this.Size = new System.Drawing.Size(214, 550);
            ((System.ComponentModel.ISupportInitialize)(this.cameraPictureBox)).EndInit();
            this.pnlControls.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        #endregion

        #region Member Variables
        private RegisterStatusDelegate _statusCallBackDelegate = null;
		private int _slot = 0;
		private string _host = "";
        private string _userName = "";
		private string _password = "";
		private char[] sep = new char[] {','};
		private string[] _cameraNumbers;
		private int _displayMode = 0;
		private int _originaldisplayMode = 0;
		private int _numQuadrants = 0;
        private bool _error = false;
        #endregion

        private bool _disposed = false;

        private System.ComponentModel.IContainer components;
        private Label lblName;
        private PictureBox cameraPictureBox;
        private Label lblMessage;
        private Panel pnlMulti;
        private PlaybackTimeControl playbackTimeControl;
        private Panel pnlControls;
        private Splitter splitter1;

    }
}
