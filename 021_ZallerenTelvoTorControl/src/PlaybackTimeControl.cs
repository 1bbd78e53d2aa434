/*
 * Builds a row of picture-box buttons that step a DVR playback speed code and report each click to
 * listeners. Every button shares one click handler, which picks the new code from the clicked
 * box's Name and the current code. UpdateDisplay then writes the speed label, and UpdateImages
 * highlights the matching button. _playbackSpeed is the only state the handlers share. Hover and
 * mouse-up handlers only repaint from that code, and resizing recentres the inner panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalleren.TelvoTor.Language;
using Zalleren.DVR;

namespace Zalleren.TelvoTorControl
{
    internal class PlaybackTimeControl : UserControl
    {
        private PictureBox _backgroundPictureBox;
        private StatePictureBox _playReversePictureBox;
        private StatePictureBox _playForwardPictureBox;
        private StatePictureBox _previousImagePictureBox;
        private StatePictureBox _nextImagePictureBox;
        private StatePictureBox _fastRewindPictureBox;
        private StatePictureBox _fastForwardPictureBox;
        private StatePictureBox _stopPictureBox;
        private IContainer components;
        private Label txtSpeed;
        private PictureBox stretchedBackgroundPictureBox;
        private Panel panel1;
        private ToolTip ttControls;

        /// <summary>
        /// Starts paused, but the label and button images are not derived from this value until
        /// UpdateDisplay or UpdateImages first runs.
        /// </summary>
        private int _playbackSpeed = (int)DM3_MODE_STATE.DM3_MODE_PAUSE;

        public delegate void PlaybackSpeedEventHandler(object sender, PlaybackSpeedEventArgs e);

        public event PlaybackSpeedEventHandler PlaybackSpeedEvent;

        protected virtual void OnPlaybackSpeedEvent(PlaybackSpeedEventArgs e)
        {
            // With no subscribers, a click still updates the control, but nothing outside it is
            // told.
            if (PlaybackSpeedEvent != null)
            {
                //Notify the listeners.
                PlaybackSpeedEvent(this, e);
            }
        }

        public PlaybackTimeControl()
        {
            InitializeComponent();
        }

        #region Initialisation
        /// <summary>
        /// Stop, play, fast-forward, fast-rewind, the speed label and a background go inside
        /// panel1, while reverse, previous and next sit directly on the control. The stop box's
        /// plain image is loaded under the background section. Each box's Name must equal a string
        /// PictureBox_Click switches on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(PlaybackTimeControl));
            _backgroundPictureBox = new PictureBox();
            ttControls = new ToolTip(components);
            txtSpeed = new Label();
            stretchedBackgroundPictureBox = new PictureBox();
            panel1 = new Panel();
            _stopPictureBox = new StatePictureBox();
            _playReversePictureBox = new StatePictureBox();
            _playForwardPictureBox = new StatePictureBox();
            _fastRewindPictureBox = new StatePictureBox();
            _fastForwardPictureBox = new StatePictureBox();
            _previousImagePictureBox = new StatePictureBox();
            _nextImagePictureBox = new StatePictureBox();
            ((ISupportInitialize)(_backgroundPictureBox)).BeginInit();
            ((ISupportInitialize)(stretchedBackgroundPictureBox)).BeginInit();
            panel1.SuspendLayout();
            ((ISupportInitialize)(_stopPictureBox)).BeginInit();
            ((ISupportInitialize)(_playReversePictureBox)).BeginInit();
            ((ISupportInitialize)(_playForwardPictureBox)).BeginInit();
            ((ISupportInitialize)(_fastRewindPictureBox)).BeginInit();
            ((ISupportInitialize)(_fastForwardPictureBox)).BeginInit();
            ((ISupportInitialize)(_previousImagePictureBox)).BeginInit();
            ((ISupportInitialize)(_nextImagePictureBox)).BeginInit();
            SuspendLayout();
            // 
            // _backgroundPictureBox
            // 
            _stopPictureBox.PlainImage = resources.GetObject("PlainImage32") as Image;
            
            resources.ApplyResources(_backgroundPictureBox, "_backgroundPictureBox");
            _backgroundPictureBox.Name = "_backgroundPictureBox";
            _backgroundPictureBox.TabStop = false;
            // 
            // txtSpeed
            // 
            resources.ApplyResources(txtSpeed, "txtSpeed");
            txtSpeed.BackColor = Color.Transparent;
            txtSpeed.ForeColor = Color.White;
            txtSpeed.Name = "txtSpeed";
            // 
            // stretchedBackgroundPictureBox
            // 
            resources.ApplyResources(stretchedBackgroundPictureBox, "stretchedBackgroundPictureBox");
            stretchedBackgroundPictureBox.Name = "stretchedBackgroundPictureBox";
            stretchedBackgroundPictureBox.TabStop = false;
            // 
            // panel1
            // 
            panel1.Controls.Add(_stopPictureBox);
            panel1.Controls.Add(txtSpeed);
            panel1.Controls.Add(_fastForwardPictureBox);
            panel1.Controls.Add(_playForwardPictureBox);
            panel1.Controls.Add(_fastRewindPictureBox);
            panel1.Controls.Add(_backgroundPictureBox);
            panel1.BackColor = Color.Transparent;
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // _playReversePictureBox
            // 
            _playReversePictureBox.ActiveImage = resources.GetObject("_playReversePictureBox.ActiveImage") as Image;
            
            resources.ApplyResources(_playReversePictureBox, "_playReversePictureBox");
            _playReversePictureBox.BackColor = Color.Transparent;
            _playReversePictureBox.MouseOverImage = resources.GetObject("_playReversePictureBox.MouseOverImage") as Image;
            
            _playReversePictureBox.Name = "_playReversePictureBox";
            _playReversePictureBox.PlainImage = resources.GetObject("_playReversePictureBox.PlainImage") as Image;
            
            _playReversePictureBox.TabStop = false;
            ttControls.SetToolTip(_playReversePictureBox, resources.GetString("_playReversePictureBox.ToolTip"));
            _playReversePictureBox.MouseLeave += PictureBox_MouseLeave;
            _playReversePictureBox.Click += PictureBox_Click;
            _playReversePictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // _stopPictureBox
            // 
            _stopPictureBox.ActiveImage = resources.GetObject("_stopPictureBox.ActiveImage") as Image;
            
            _stopPictureBox.BackColor = Color.Transparent;
            resources.ApplyResources(_stopPictureBox, "_stopPictureBox");
            _stopPictureBox.MouseOverImage = resources.GetObject("_stopPictureBox.MouseOverImage") as Image;
            
            _stopPictureBox.Name = "_stopPictureBox";
            _stopPictureBox.TabStop = false;
            ttControls.SetToolTip(_stopPictureBox, resources.GetString("_stopPictureBox.ToolTip"));
            _stopPictureBox.MouseLeave += PictureBox_MouseLeave;
            _stopPictureBox.Click += PictureBox_Click;
            _stopPictureBox.MouseUp += PictureBox_MouseUp;            
            // 
            // _playForwardPictureBox
            // 
            _playForwardPictureBox.ActiveImage = resources.GetObject("_playForwardPictureBox.ActiveImage") as Image;
            
            _playForwardPictureBox.BackColor = Color.Transparent;
            resources.ApplyResources(_playForwardPictureBox, "_playForwardPictureBox");
            _playForwardPictureBox.MouseOverImage = resources.GetObject("_playForwardPictureBox.MouseOverImage") as Image;
            
            _playForwardPictureBox.Name = "_playForwardPictureBox";
            _playForwardPictureBox.PlainImage = resources.GetObject("_playForwardPictureBox.PlainImage") as Image;
            
            _playForwardPictureBox.TabStop = false;
            ttControls.SetToolTip(_playForwardPictureBox, resources.GetString("_playForwardPictureBox.ToolTip"));
            _playForwardPictureBox.MouseLeave += PictureBox_MouseLeave;
            _playForwardPictureBox.Click += PictureBox_Click;
            _playForwardPictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // _fastRewindPictureBox
            // 
            _fastRewindPictureBox.ActiveImage = resources.GetObject("_fastRewindPictureBox.ActiveImage") as Image;
            
            resources.ApplyResources(_fastRewindPictureBox, "_fastRewindPictureBox");
            _fastRewindPictureBox.BackColor = Color.Transparent;
            _fastRewindPictureBox.MouseOverImage = resources.GetObject("_fastRewindPictureBox.MouseOverImage") as Image;
            
            _fastRewindPictureBox.Name = "_fastRewindPictureBox";
            _fastRewindPictureBox.PlainImage = resources.GetObject("_fastRewindPictureBox.PlainImage") as Image;
            
            _fastRewindPictureBox.TabStop = false;
            ttControls.SetToolTip(_fastRewindPictureBox, resources.GetString("_fastRewindPictureBox.ToolTip"));
            _fastRewindPictureBox.MouseLeave += PictureBox_MouseLeave;
            _fastRewindPictureBox.Click += PictureBox_Click;
            _fastRewindPictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // _fastForwardPictureBox
            // 
            _fastForwardPictureBox.ActiveImage = resources.GetObject("_fastForwardPictureBox.ActiveImage") as Image;
            
            resources.ApplyResources(_fastForwardPictureBox, "_fastForwardPictureBox");
            _fastForwardPictureBox.BackColor = Color.Transparent;
            _fastForwardPictureBox.MouseOverImage = resources.GetObject("_fastForwardPictureBox.MouseOverImage") as Image;
            
            _fastForwardPictureBox.Name = "_fastForwardPictureBox";
            _fastForwardPictureBox.PlainImage = resources.GetObject("_fastForwardPictureBox.PlainImage") as Image;
            
            _fastForwardPictureBox.TabStop = false;
            ttControls.SetToolTip(_fastForwardPictureBox, resources.GetString("_fastForwardPictureBox.ToolTip"));
            _fastForwardPictureBox.MouseLeave += PictureBox_MouseLeave;
            _fastForwardPictureBox.Click += PictureBox_Click;
            _fastForwardPictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // _previousImagePictureBox
            // 
            _previousImagePictureBox.ActiveImage = resources.GetObject("_previousImagePictureBox.ActiveImage") as Image;
            
            resources.ApplyResources(_previousImagePictureBox, "_previousImagePictureBox");
            _previousImagePictureBox.BackColor = Color.Transparent;
            _previousImagePictureBox.MouseOverImage = resources.GetObject("_previousImagePictureBox.MouseOverImage") as Image;
            
            _previousImagePictureBox.Name = "_previousImagePictureBox";
            _previousImagePictureBox.PlainImage = resources.GetObject("_previousImagePictureBox.PlainImage") as Image;
            
            _previousImagePictureBox.TabStop = false;
            ttControls.SetToolTip(_previousImagePictureBox, resources.GetString("_previousImagePictureBox.ToolTip"));
            _previousImagePictureBox.MouseLeave += PictureBox_MouseLeave;
            _previousImagePictureBox.Click += PictureBox_Click;
            _previousImagePictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // _nextImagePictureBox
            // 
            _nextImagePictureBox.ActiveImage = resources.GetObject("_nextImagePictureBox.ActiveImage") as Image;
            
            resources.ApplyResources(_nextImagePictureBox, "_nextImagePictureBox");
            _nextImagePictureBox.BackColor = Color.Transparent;
            _nextImagePictureBox.MouseOverImage = resources.GetObject("_nextImagePictureBox.MouseOverImage") as Image;
            
            _nextImagePictureBox.Name = "_nextImagePictureBox";
            _nextImagePictureBox.PlainImage = resources.GetObject("_nextImagePictureBox.PlainImage") as Image;
            
            _nextImagePictureBox.TabStop = false;
            ttControls.SetToolTip(_nextImagePictureBox, resources.GetString("_nextImagePictureBox.ToolTip"));
            _nextImagePictureBox.MouseLeave += PictureBox_MouseLeave;
            _nextImagePictureBox.Click += PictureBox_Click;
            _nextImagePictureBox.MouseUp += PictureBox_MouseUp;
            // 
            // PlaybackTimeControl
            // 
            BackColor = Color.FromArgb(32, 32, 32);
            resources.ApplyResources(this, "$this");
            Controls.Add(panel1);
            Controls.Add(_playReversePictureBox);
            Controls.Add(_previousImagePictureBox);
            Controls.Add(_nextImagePictureBox);
            Controls.Add(stretchedBackgroundPictureBox);
            Name = "VCControl";
            Resize += VCControl_Resize;
            ((ISupportInitialize)(_backgroundPictureBox)).EndInit();
            ((ISupportInitialize)(stretchedBackgroundPictureBox)).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)(_stopPictureBox)).EndInit();
            ((ISupportInitialize)(_playReversePictureBox)).EndInit();
            ((ISupportInitialize)(_playForwardPictureBox)).EndInit();
            ((ISupportInitialize)(_fastRewindPictureBox)).EndInit();
            ((ISupportInitialize)(_fastForwardPictureBox)).EndInit();
            ((ISupportInitialize)(_previousImagePictureBox)).EndInit();
            ((ISupportInitialize)(_nextImagePictureBox)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The tooltip was created with components, so disposing the container releases it;
            // base.Dispose handles the child controls.
            if (disposing)
            {
                //
                // Dispose code for all contained controls.
                //

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Shows any text in the speed label until the next UpdateDisplay call replaces it.
        /// </summary>
        public void OverrideDisplay(string displayString)
        {
            txtSpeed.Text = displayString;
        }

        public void UpdateDisplay()
        {
            var speedString = "";
            // Codes without a case keep an empty label at x 42; codes 2–4 and 14–16 move it to 38.
            var frameOffset = 42;

            switch (_playbackSpeed)
            {
                // Codes pair up mirror-wise around 9: 2 and 16 share a label, then 3 and 15, down
                // to 7 and 11.
                case 2:
                case 16:
                    speedString = Language8.lbl1;
                    frameOffset = 38;
                    break;
                case 3:
                case 15:
                    speedString = Language8.lbl2;
                    frameOffset = 38;
                    break;
                case 4:
                case 14:
                    speedString = Language8.lbl4;
                    frameOffset = 38;
                    break;
                case 5:
                case 13:
                    speedString = Language8.lbl8;
                    break;
                case 6:
                case 12:
                    speedString = Language8.lbl16;
                    break;
                case 7:
                case 11:
                    speedString = Language8.lbl32;
                    break;
                default:
                    break;
                
            }
            txtSpeed.Text = speedString;
            txtSpeed.Left = frameOffset;
            UpdateImages();
        }

        private void UpdateImages()
        {
            // Exactly one of stop, play, fast-forward or fast-rewind gets its active image, and
            // play-reverse is always plain. Codes outside 1–18 leave the images as they were, and
            // previous and next are never touched.
            switch (_playbackSpeed)
            {
                case 1:
                case 17:
                case 18:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.ActiveImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    break;
                case 9:
                case 10:
                    _playForwardPictureBox.Image = _playForwardPictureBox.ActiveImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.ActiveImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.ActiveImage;
                    break;
            }
        }

        #region Event Handlers
        private void PictureBox_Click(object sender, EventArgs e)
        {
            // Clicks are ignored while the control shows the wait cursor, so no speed change or
            // event happens then.
            if (Cursor == Cursors.WaitCursor)
            {
                return;
            }

            // Previous and next fall to default: the code stays the same, but the display still
            // refreshes and the event is still raised.
            switch ((sender as StatePictureBox).Name)
            {
                case "_playReversePictureBox":
                    _playbackSpeed = (int)DM3_MODE_STATE.DM3_MODE_REWIND;
                    break;
                case "_stopPictureBox":
                    _playbackSpeed = (int)DM3_MODE_STATE.DM3_MODE_PAUSE;
                    break;
                case "_playForwardPictureBox":
                case "_fastForwardPictureBox":
                    // Any code below PLAY jumps straight to PLAY. From PLAY upward, each click
                    // adds one, stopping at FORWARD_x64.
                    if (_playbackSpeed < (int)DM3_MODE_STATE.DM3_MODE_PLAY)
                    {
                        _playbackSpeed = (int)DM3_MODE_STATE.DM3_MODE_PLAY;
                    }
                    else if (_playbackSpeed != (int)DM3_MODE_STATE.DM3_MODE_FORWARD_x64)
                    {
                        _playbackSpeed++;
                    }
                    
                    break;
                case "_fastRewindPictureBox":
                    // From pause or any code above REWIND, fast-rewind restarts at REWIND. At or
                    // below REWIND, each click subtracts one, stopping at REWIND_x64.
                    if (_playbackSpeed > (int)DM3_MODE_STATE.DM3_MODE_REWIND || _playbackSpeed == (int)DM3_MODE_STATE.DM3_MODE_PAUSE)
                    {
                        _playbackSpeed = (int)DM3_MODE_STATE.DM3_MODE_REWIND;
                    }
                    else if (_playbackSpeed != (int)DM3_MODE_STATE.DM3_MODE_REWIND_x64)
                    {
                        _playbackSpeed--;
                    }
                    break;
                default:
                    break;
            }
            // The display is refreshed before listeners are notified, so they see the new label
            // and images.
            UpdateDisplay();
            OnPlaybackSpeedEvent(new PlaybackSpeedEventArgs(_playbackSpeed));
        }

        /// <summary>
        /// Repaints from the current code, replacing whatever image the box showed while hovered.
        /// </summary>
        private void PictureBox_MouseLeave(object sender, EventArgs e)
        {
            UpdateImages();
        }

        /// <summary>
        /// Same repaint after a press.
        /// </summary>
        private void PictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateImages();
        }

        private void VCControl_Resize(object sender, EventArgs e)
        {
            // Centres panel1 using integer division. A control narrower than the panel gives a
            // negative Left: width 100 with a 160-wide panel gives -30.
            panel1.Left = (Width - panel1.Width)/2;
        }
        #endregion
    }
}
