/*
 * A WinForms user control, exposed through IDVRControl, that plays back DVR footage through the
 * static OemDvrUnidriver layer. Calls must come in order: setting OemdllPath initialises the
 * driver layer and keeps the path only if the driver list contains it, Login then records
 * connection details only when a path is kept, and ShowVideoPlayback passes those details, the
 * path and a parsed camera list to the driver, which renders into pnlMulti. Speed changes raised
 * by playbackTimeControl are turned into pause, fast-forward or rewind calls on the same driver.
 * Driver failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zalleren.DVR;
using Zalleren.Net2.OemDvrInterfaces;
using Zalleren.Net2.OemDvrUniDriver;
using log4net;

namespace Zalleren.OemDvrControl
{
    /// <summary>
    ///  Used to play back recorded footage recorded by an OEM DVR
    /// </summary>
    public class MultiViewer : UserControl, IDVRControl
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The selected driver name; an empty string means no usable driver, which makes Login
        /// refuse, while playback and speed calls still pass it to the driver.
        /// </summary>
        private string _dllName;
        /// <summary>
        /// Set only by Login once a driver is chosen, and handed unchanged to every PlayFootage
        /// call.
        /// </summary>
        private OemDvrConnection _connectinfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiViewer"/> class.
        /// </summary>
        public MultiViewer()
        {
            InitializeComponent();
            pnlMulti.Resize += pnlMulti_Resize;
            _dllName = "";
            Load += MultiViewer_Load;
            // Speed changes from the embedded playback control go straight to the driver through
            // this handler.
            playbackTimeControl.PlaybackSpeedEvent += PlaybackTimeControlPlaybackSpeedEvent;
        }

        private void MultiViewer_Load(object sender, EventArgs e)
        {
            
        }

        private void pnlMulti_Resize(object sender, EventArgs e)
        {
            _logger.Info("Panel Resized");
        }

        /// <summary>
        /// Handles skipping/fast forward/rewind requests from the playback control
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PlaybackSpeedEventArgs"/> instance containing the event data.</param>
        private void PlaybackTimeControlPlaybackSpeedEvent(object sender, PlaybackSpeedEventArgs e)
        {
            // The sign of the requested speed picks the driver function and its magnitude the
            // unsigned speed: 0 pauses, 2 fast-forwards at 2, and -4 rewinds at 4.
            OemDvrPlaybackFunction function;
            uint speed;

            if (e.PlaybackSpeed == 0)
            {
                function = OemDvrPlaybackFunction.PauseFootage;
                speed = 0;
            }
            else if (e.PlaybackSpeed > 0)
            {
                function = OemDvrPlaybackFunction.FastForwardFootage;
                speed = Convert.ToUInt32(e.PlaybackSpeed);
            }
            else
            {
                function = OemDvrPlaybackFunction.RewindFootage;
                speed = Convert.ToUInt32(Math.Abs(e.PlaybackSpeed));
            }
            
            // The call uses whatever _dllName holds at the time, and a non-success status is only
            // logged, so the caller gets no error back.
            OemDvrStatus result = OemDvrUnidriver.ControlFootage(function, speed, _dllName);
            if (result != OemDvrStatus.Success)
            {
                _logger.ErrorFormat("Unable to skip footage by {0}: {1}", e.PlaybackSpeed, result);
            }
        }

        /// <summary>
        /// Sets the path of the oem driver to be used.
        /// </summary>
        public string OemdllPath
        {
            set
            {
                // Initialise runs on every assignment, before the path is checked, so a rejected
                // path still reinitialises the driver layer.
                OemDvrUnidriver.Initialise();
                _dllName = value;
                if (CheckDllPath(_dllName))
                {
                    return;
                }
                // A path that fails the check is cleared, so Login later returns early instead of
                // building a connection.
                _dllName = "";
            }
        }

        /// <summary>
        /// Checks the path of the oem driver to be used.
        /// </summary>
        /// <param name="dllPath">The path of the dll.</param>
        /// <returns>
        /// True or false, depending on whether this driver exists and has the right functions loaded.
        /// </returns>
        private bool CheckDllPath(string dllPath)
        {
            //Check that the list of drivers provided matches what was expected
            List<OemDvrAssembly> assemblies = new List<OemDvrAssembly>();
            // ListOemDrivers fills the list and returns a flag; a false flag rejects the path
            // without searching.
            if (!OemDvrUnidriver.ListOemDrivers(assemblies))
            {
                _logger.Error("No path set for OEM driver");
                return false;
            }

            // The match uses C# string equality, so it is exact and case-sensitive against each
            // assembly's DllName.
            OemDvrAssembly driver = assemblies.FirstOrDefault(assembly => assembly.DllName == dllPath);
            if (driver == null)
            {
                _logger.ErrorFormat("The driver selected ({0}) could not be found", dllPath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extracts the cameras from string.
        /// </summary>
        /// <param name="cameraDescription">The camera description.</param>
        /// <returns></returns>
        private OemDvrCamera[] ExtractCamerasFromString(string cameraDescription)
        {
            // Splitting on commas and dropping empty entries turns "1,,3" into two cameras, "1"
            // and "3". Parts are not trimmed, so "1, 2" gives "1" and " 2".
            string[] separator = { "," };
            string[] subStrings =
                cameraDescription.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            // An empty input, or one made only of commas, yields a zero-length array that callers
            // treat as a request to ignore.
            if (subStrings.Length <= 0)
            {
                _logger.ErrorFormat("Error, camera string {0} did not contain any cameras", cameraDescription);
                return new OemDvrCamera[0];
            }

            // Each camera is built with an empty string as its second argument.
            return subStrings.Select(c => new OemDvrCamera(c, "")).ToArray();
            
        }

        #region IDVRControl Members

        Point IDVRControl.Location
        {
            // The explicit interface setter forwards to the control's own Location, placing the
            // viewer within its parent.
            set { this.Location = value; }
        }

        /// <summary>
        /// Hides the controls.
        /// </summary>
        public void HideControls()
        {
            // pnlControls is docked left and pnlMulti fills the rest, so hiding the controls lets
            // the footage panel take the freed width.
            pnlControls.Visible = false;
        }

        public void Login(string host, int port, string userName, string password, int authenticationType)
        {
            _logger.Info("Attempting to log in");

            // With no driver selected, the method returns before creating a connection, so any
            // earlier _connectinfo stays in place.
            if (_dllName.Length <= 0)
            {
                _logger.ErrorFormat("Could not play back camera from {0}, no driver selected", host);
                return;
            }

            // Convert.ToUInt32 throws OverflowException for a negative port, and that exception is
            // not caught here.
            uint newport = Convert.ToUInt32(port);
            _connectinfo = new OemDvrConnection(host, newport, userName, password);
        }

        /// <summary>
        /// Shows the video live.
        /// </summary>
        /// <param name="cameraString">The camera string.</param>
        public void ShowVideoLive(string cameraString)
        {
        }

        /// <summary>
        /// Shows the video playback.
        /// </summary>
        /// <param name="cameraString">The camera string.</param>
        /// <param name="time">The time.</param>
        public void ShowVideoPlayback(string cameraString, DateTime time)
        {
            OemDvrCamera[] cameras = ExtractCamerasFromString(cameraString);

            if (cameras.Length <= 0)
            {
                _logger.WarnFormat("Could not locate any cameras for footage in panel {0}, ignoring request to play back at time {1}", cameraString, time);
                return;
            }

            // A speed of 1 requests normal forward play from the given time across all parsed
            // cameras.
            OemDvrFootageRequest request = new OemDvrFootageRequest(time, OemDvrPlaybackFunction.PlayFootage, 1, cameras);

            // pnlMulti is handed to the driver as the surface that receives the footage.
            OemDvrStatus result = OemDvrUnidriver.PlayFootage(_connectinfo, _dllName, request, pnlMulti);

            // On success the playback control is set to the request's speed, 1 here, so its later
            // speed events start from normal play.
            if (result == OemDvrStatus.Success)
            {
                //Initialise playback control
                playbackTimeControl.SetPlaybackspeed(Convert.ToInt32(request.PlaybackSpeed));
            }
            else
            {
                _logger.ErrorFormat("Could not play back camera(s) {0} at {1}. Zalleren Error Code: {2}", cameraString,
                                time, result);
            }
        }

        /// <summary>
        /// Shows the picture.
        /// </summary>
        /// <param name="imageData">The image data.</param>
        public void ShowPicture(string imageData)
        {
            try
            {
                // The stream stays open for the image's lifetime; bad data clears the picture.
                picUser.Image = Image.FromStream(new System.IO.MemoryStream(Convert.FromBase64String(imageData)));
            }
            catch (Exception e)
            {
                // Any decoding failure, such as bad base64 or bytes that are not an image, is
                // logged, and the picture is cleared instead of being left unchanged.
                _logger.Error(e);
                picUser.Image = null;
            }
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        /// <param name="description">The description.</param>
        public void SetDescription(string description)
        {
            try
            {
                // Any exception from setting the label text is logged and swallowed, so the caller
                // never sees it.
                lblName.Text = description;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }
        #endregion

        #region Windows Form Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so this null check is what keeps
                // Dispose from failing.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.picUser = new PictureBox();
            this.lblMessage = new Label();
            this.pnlMulti = new Panel();
            this.splitter1 = new Splitter();
            this.pnlControls = new Panel();
            this.lblDisplayDateTime = new System.Windows.Forms.Label();
            this.downloadPBar = new ProgressBar();
            this.playbackTimeControl = new PlaybackTimeControl();
            ((System.ComponentModel.ISupportInitialize)(this.picUser)).BeginInit();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.lblName.BackColor = System.Drawing.Color.Transparent;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.ForeColor = System.Drawing.Color.White;
            this.lblName.Location = new System.Drawing.Point(0, 6);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(166, 21);
            this.lblName.TabIndex = 6;
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picUser
            // 
            this.picUser.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.picUser.BackColor = Color.Transparent;
            this.picUser.Location = new Point(3, 48);
            this.picUser.Name = "picUser";
            this.picUser.Size = new Size(166, 78);
            this.picUser.SizeMode = PictureBoxSizeMode.Zoom;
            this.picUser.TabIndex = 5;
            this.picUser.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblMessage.BackColor = Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblMessage.ForeColor = Color.White;
            this.lblMessage.Location = new Point(0, 27);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(158, 19);
            this.lblMessage.TabIndex = 10;
            this.lblMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnlMulti
            // 
            this.pnlMulti.Dock = DockStyle.Fill;
            this.pnlMulti.Location = new Point(170, 0);
            this.pnlMulti.Margin = new Padding(0);
            this.pnlMulti.Name = "pnlMulti";
            this.pnlMulti.Size = new Size(169, 130);
            this.pnlMulti.TabIndex = 24;
            // 
            // splitter1
            // 
            this.splitter1.Location = new Point(170, 0);
            this.splitter1.Margin = new Padding(0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new Size(3, 130);
            this.splitter1.TabIndex = 25;
            this.splitter1.TabStop = false;
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.lblDisplayDateTime);
            this.pnlControls.Controls.Add(this.downloadPBar);
            this.pnlControls.Controls.Add(this.playbackTimeControl);
            this.pnlControls.Controls.Add(this.lblMessage);
            this.pnlControls.Controls.Add(this.picUser);
            this.pnlControls.Controls.Add(this.lblName);
            this.pnlControls.Dock = DockStyle.Left;
            this.pnlControls.Location = new Point(0, 0);
            this.pnlControls.Margin = new Padding(0);
            this.pnlControls.MinimumSize = new System.Drawing.Size(170, 130);
            this.pnlControls.Name = "pnlControls";
            this.pnlControls.Size = new System.Drawing.Size(170, 130);
            this.pnlControls.TabIndex = 25;
            // 
            // lblDisplayDateTime
            // 
            this.lblDisplayDateTime.AutoSize = true;
            this.lblDisplayDateTime.BackColor = System.Drawing.Color.Transparent;
            this.lblDisplayDateTime.ForeColor = System.Drawing.Color.White;
            this.lblDisplayDateTime.Location = new System.Drawing.Point(3, 110);
            this.lblDisplayDateTime.MinimumSize = new System.Drawing.Size(143, 0);
            this.lblDisplayDateTime.Name = "lblDisplayDateTime";
            this.lblDisplayDateTime.Size = new System.Drawing.Size(143, 13);
            this.lblDisplayDateTime.TabIndex = 0;
            this.lblDisplayDateTime.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // downloadPBar
            // 
            this.downloadPBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.downloadPBar.BackColor = System.Drawing.Color.Black;
            this.downloadPBar.ForeColor = System.Drawing.Color.PaleGreen;
            this.downloadPBar.Location = new System.Drawing.Point(19, 98);
            this.downloadPBar.Name = "downloadPBar";
            this.downloadPBar.Size = new System.Drawing.Size(161, 21);
            this.downloadPBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.downloadPBar.TabIndex = 25;
            this.downloadPBar.Visible = false;
            // 
            // playbackTimeControl
            // 
            this.playbackTimeControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.playbackTimeControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(29)))), ((int)(((byte)(29)))));
            this.playbackTimeControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.playbackTimeControl.Location = new System.Drawing.Point(0, 0);
            this.playbackTimeControl.Name = "playbackTimeControl";
            this.playbackTimeControl.Size = new System.Drawing.Size(170, 128);
            this.playbackTimeControl.TabIndex = 32;
            // 
            // MultiViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(29)))), ((int)(((byte)(29)))));
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlMulti);
            this.Controls.Add(this.pnlControls);
            this.Margin = new Padding(0);
            this.Name = "rovCameraControl";
            this.Size = new System.Drawing.Size(339, 130);
            ((System.ComponentModel.ISupportInitialize)(this.picUser)).EndInit();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Stays null because the designer code creates no components that need a container.
        /// </summary>
        private IContainer components;
        private Label lblName;
        private PictureBox picUser;
        private Label lblMessage;
        /// <summary>
        /// The footage surface: it fills the space beside the controls panel, and its Resize event
        /// is only logged.
        /// </summary>
        private Panel pnlMulti;
        /// <summary>
        /// Raises PlaybackSpeedEvent, which the constructor wires to the speed handler, and takes
        /// its starting speed from ShowVideoPlayback.
        /// </summary>
        private PlaybackTimeControl playbackTimeControl;
        private Panel pnlControls;
        private Splitter splitter1;
        /// <summary>
        /// Created hidden, and nothing in this class shows it or updates it.
        /// </summary>
        private ProgressBar downloadPBar;
        private Label lblDisplayDateTime;
        #endregion

    }
}
