/*
 * Shows playback transport buttons and a speed label, and reports speed changes to listeners.
 * Clicking a button changes the signed speed in _playbackSpeed, then UpdateDisplay refreshes the
 * label and, through UpdateImages, which button shows its active image, and PlaybackSpeedEvent is
 * raised with the new speed. Mouse-leave and mouse-up only reapply those images, and resizing
 * keeps the button panel against the right edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalleren.DVR;

namespace Zalleren.ExacqControl
{
    /// <summary>
    /// A user control for the video playback time seek bar.
    /// </summary>
    internal sealed class PlaybackTimeControl : UserControl
    {
        /// <summary>
        /// Event handler called when a PlaybackSpeedEvent is fired.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PlaybackSpeedEventArgs"/> instance containing the event data.</param>
        public delegate void PlaybackSpeedEventHandler(object sender, PlaybackSpeedEventArgs e);

        /// <summary>
        /// Fired when the user moves the playback speed slider
        /// </summary>
        public event PlaybackSpeedEventHandler PlaybackSpeedEvent;

        /// <summary>
        /// Raises PlaybackSpeedEvent only when a handler is attached; with no subscribers the call
        /// does nothing.
        /// </summary>
        private void OnPlaybackSpeedEvent(PlaybackSpeedEventArgs e)
        {
            if (PlaybackSpeedEvent != null)
            {
                PlaybackSpeedEvent(this, e);
            }
        }

        /// <summary>
        /// Signed speed in steps of 4 per displayed unit: 0 is stopped, positive is forward,
        /// negative is rewind; clicks only ever change it by 4 or set it to 0 or 4.
        /// </summary>
        private int _playbackSpeed;
        private System.Windows.Forms.PictureBox _backgroundPictureBox;
        private Zalleren.DVR.StatePictureBox _playReversePictureBox;
        private Zalleren.DVR.StatePictureBox _playForwardPictureBox;
        private Zalleren.DVR.StatePictureBox _previousImagePictureBox;
        private Zalleren.DVR.StatePictureBox _nextImagePictureBox;
        private Zalleren.DVR.StatePictureBox _fastRewindPictureBox;
        private Zalleren.DVR.StatePictureBox _fastForwardPictureBox;
        private Zalleren.DVR.StatePictureBox _stopPictureBox;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label txtSpeed;
        private System.Windows.Forms.PictureBox stretchedBackgroundPictureBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolTip ttControls;

        /// <summary>
        /// Constructor
        /// </summary>
        public PlaybackTimeControl()
        {
            // Creates the picture boxes and wires their Click, MouseUp and MouseLeave handlers, so
            // it must run before any handler can fire.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackTimeControl));
            this.components = new System.ComponentModel.Container();
            this._backgroundPictureBox = new System.Windows.Forms.PictureBox();
            this.ttControls = new System.Windows.Forms.ToolTip(this.components);
            this.txtSpeed = new System.Windows.Forms.Label();
            this.stretchedBackgroundPictureBox = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this._stopPictureBox = new Zalleren.DVR.StatePictureBox();
            this._playReversePictureBox = new Zalleren.DVR.StatePictureBox();
            this._playForwardPictureBox = new Zalleren.DVR.StatePictureBox();
            this._fastRewindPictureBox = new Zalleren.DVR.StatePictureBox();
            this._fastForwardPictureBox = new Zalleren.DVR.StatePictureBox();
            this._previousImagePictureBox = new Zalleren.DVR.StatePictureBox();
            this._nextImagePictureBox = new Zalleren.DVR.StatePictureBox();
            ((System.ComponentModel.ISupportInitialize)(this._backgroundPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stretchedBackgroundPictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._stopPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._playReversePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._playForwardPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._fastRewindPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._fastForwardPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._previousImagePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._nextImagePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _backgroundPictureBox
            // 
            resources.ApplyResources(this._backgroundPictureBox, "_backgroundPictureBox");
            this._backgroundPictureBox.Name = "_backgroundPictureBox";
            this._backgroundPictureBox.TabStop = false;
            // 
            // txtSpeed
            // 
            resources.ApplyResources(this.txtSpeed, "txtSpeed");
            this.txtSpeed.BackColor = System.Drawing.Color.Transparent;
            this.txtSpeed.ForeColor = System.Drawing.Color.White;
            this.txtSpeed.Name = "txtSpeed";
            // 
            // stretchedBackgroundPictureBox
            // 
            resources.ApplyResources(this.stretchedBackgroundPictureBox, "stretchedBackgroundPictureBox");
            this.stretchedBackgroundPictureBox.Name = "stretchedBackgroundPictureBox";
            this.stretchedBackgroundPictureBox.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this._stopPictureBox);
            this.panel1.Controls.Add(this.txtSpeed);
            this.panel1.Controls.Add(this._fastForwardPictureBox);
            this.panel1.Controls.Add(this._playForwardPictureBox);
            this.panel1.Controls.Add(this._fastRewindPictureBox);
            this.panel1.Controls.Add(this._backgroundPictureBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _stopPictureBox
            // 
            this._stopPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_stopPictureBox.ActiveImage")));
            this._stopPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._stopPictureBox, "_stopPictureBox");
            this._stopPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_stopPictureBox.MouseOverImage")));
            this._stopPictureBox.Name = "_stopPictureBox";
            this._stopPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_stopPictureBox.PlainImage")));
            this._stopPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._stopPictureBox, resources.GetString("_stopPictureBox.ToolTip"));
            this._stopPictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._stopPictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._stopPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // _playReversePictureBox
            // 
            this._playReversePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.ActiveImage")));
            resources.ApplyResources(this._playReversePictureBox, "_playReversePictureBox");
            this._playReversePictureBox.BackColor = System.Drawing.Color.Transparent;
            this._playReversePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.MouseOverImage")));
            this._playReversePictureBox.Name = "_playReversePictureBox";
            this._playReversePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.PlainImage")));
            this._playReversePictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._playReversePictureBox, resources.GetString("_playReversePictureBox.ToolTip"));
            this._playReversePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            this._playReversePictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._playReversePictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            // 
            // _playForwardPictureBox
            // 
            this._playForwardPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.ActiveImage")));
            this._playForwardPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._playForwardPictureBox, "_playForwardPictureBox");
            this._playForwardPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.MouseOverImage")));
            this._playForwardPictureBox.Name = "_playForwardPictureBox";
            this._playForwardPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.PlainImage")));
            this._playForwardPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._playForwardPictureBox, resources.GetString("_playForwardPictureBox.ToolTip"));
            this._playForwardPictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._playForwardPictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._playForwardPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // _fastRewindPictureBox
            // 
            this._fastRewindPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.ActiveImage")));
            this._fastRewindPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._fastRewindPictureBox, "_fastRewindPictureBox");
            this._fastRewindPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.MouseOverImage")));
            this._fastRewindPictureBox.Name = "_fastRewindPictureBox";
            this._fastRewindPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.PlainImage")));
            this._fastRewindPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._fastRewindPictureBox, resources.GetString("_fastRewindPictureBox.ToolTip"));
            this._fastRewindPictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._fastRewindPictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._fastRewindPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // _fastForwardPictureBox
            // 
            this._fastForwardPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.ActiveImage")));
            this._fastForwardPictureBox.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._fastForwardPictureBox, "_fastForwardPictureBox");
            this._fastForwardPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.MouseOverImage")));
            this._fastForwardPictureBox.Name = "_fastForwardPictureBox";
            this._fastForwardPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.PlainImage")));
            this._fastForwardPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._fastForwardPictureBox, resources.GetString("_fastForwardPictureBox.ToolTip"));
            this._fastForwardPictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._fastForwardPictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._fastForwardPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // _previousImagePictureBox
            // 
            this._previousImagePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_previousImagePictureBox.ActiveImage")));
            resources.ApplyResources(this._previousImagePictureBox, "_previousImagePictureBox");
            this._previousImagePictureBox.BackColor = System.Drawing.Color.Transparent;
            this._previousImagePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_previousImagePictureBox.MouseOverImage")));
            this._previousImagePictureBox.Name = "_previousImagePictureBox";
            this._previousImagePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_previousImagePictureBox.PlainImage")));
            this._previousImagePictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._previousImagePictureBox, resources.GetString("_previousImagePictureBox.ToolTip"));
            this._previousImagePictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._previousImagePictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._previousImagePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // _nextImagePictureBox
            // 
            this._nextImagePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_nextImagePictureBox.ActiveImage")));
            resources.ApplyResources(this._nextImagePictureBox, "_nextImagePictureBox");
            this._nextImagePictureBox.BackColor = System.Drawing.Color.Transparent;
            this._nextImagePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_nextImagePictureBox.MouseOverImage")));
            this._nextImagePictureBox.Name = "_nextImagePictureBox";
            this._nextImagePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_nextImagePictureBox.PlainImage")));
            this._nextImagePictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._nextImagePictureBox, resources.GetString("_nextImagePictureBox.ToolTip"));
            this._nextImagePictureBox.MouseLeave += new System.EventHandler(this.PictureBox_MouseLeave);
            this._nextImagePictureBox.Click += new System.EventHandler(this.PictureBox_Click);
            this._nextImagePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBox_MouseUp);
            // 
            // PlaybackTimeControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._playReversePictureBox);
            this.Controls.Add(this._previousImagePictureBox);
            this.Controls.Add(this._nextImagePictureBox);
            this.Controls.Add(this.stretchedBackgroundPictureBox);
            this.Name = "PlaybackTimeControl";
            this.Resize += new System.EventHandler(this.PlaybackTimeControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this._backgroundPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stretchedBackgroundPictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._stopPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._playReversePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._playForwardPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._fastRewindPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._fastForwardPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._previousImagePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._nextImagePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns the tooltip created in InitializeComponent, so disposing it
                // releases the tooltip too.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void UpdateDisplay()
        {
            // Integer division maps the stored speed to the shown rate, e.g. 12 gives 3 and -8
            // gives 2.
            int videoRate = Math.Abs(_playbackSpeed)/4;

            // Any nonzero speed, including a negative one, is shown as ">> " plus the rate; only 0
            // shows "||".
            string speed = (_playbackSpeed == 0) ? "||" : ">> " + videoRate;

            txtSpeed.Text = speed;
            txtSpeed.Left = 37;

            UpdateImages();
        }

        private void UpdateImages()
        {
            // State codes: 0 stopped, 1 forward up to 4, 2 forward above 4, -1 any negative speed.
            int state = 0;
            if (_playbackSpeed != 0)
            {
                if (_playbackSpeed > 0) // forward
                {
                    // A speed of 4 (plain play) highlights play forward, while 8 or more
                    // highlights fast forward.
                    state = _playbackSpeed > 4 ? 2 : 1;
                }
                else
                {
                    state = -1;
                }
            }

            switch (state)
            {
                default:
                    break;

                case 0:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.ActiveImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    break;

                case 1:
                    _playForwardPictureBox.Image = _playForwardPictureBox.ActiveImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    break;

                case 2:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.ActiveImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    break;

                case -1:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.ActiveImage;
                    break;
            }
        }

        private void PictureBox_Click(object sender, EventArgs e)
        {
            // Clicks are ignored while the control shows the wait cursor.
            if (Cursor != Cursors.WaitCursor)
            {
                StatePictureBox pb = sender as StatePictureBox;

                if (pb != null)
                {
                    // Buttons are told apart by their Name; reverse, previous and next have no
                    // case here, so their clicks leave the speed unchanged but still refresh the
                    // display and raise the event.
                    switch (pb.Name)
                    {
                        case "_playForwardPictureBox":

                            _playbackSpeed = 4;

                            break;

                        case "_stopPictureBox":

                            _playbackSpeed = 0;

                            break;

                        case "_fastForwardPictureBox":

                            // Each fast-forward click adds another step, e.g. 4 → 8 → 12, shown as
                            // 1, 2, 3.
                            _playbackSpeed += 4;

                            break;

                        case "_fastRewindPictureBox":

                            // Rewind steps down through 0 into negative values, e.g. 4 → 0 → -4.
                            _playbackSpeed -= 4;

                            break;
                    }

                    UpdateDisplay();

                    OnPlaybackSpeedEvent(new PlaybackSpeedEventArgs(_playbackSpeed));
                }
            }
        }

        private void PictureBox_MouseLeave(object sender, EventArgs e)
        {
            // Reapplies the images chosen by the current speed so the highlight matches
            // _playbackSpeed after the pointer leaves a button.
            UpdateImages();
        }

        private void PictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateImages();
        }

        private void PlaybackTimeControl_Resize(object sender, EventArgs e)
        {
            // Keeps the panel aligned to the right edge whatever the control's width.
            panel1.Left = Width - panel1.Width;

            UpdateDisplay();
        }
    }
}
