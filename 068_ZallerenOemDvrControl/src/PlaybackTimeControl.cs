/*
 * A DVR playback transport bar that keeps one signed speed value, turns button clicks into speed
 * changes, shows the speed as a label and a highlighted button, and reports each click-driven
 * change to subscribers. Clicks on the picture-box buttons go through PictureBoxClick, which
 * changes _playbackSpeed, redraws through UpdateDisplay and UpdateImages, and then raises
 * PlaybackSpeedEvent with the new value. SetPlaybackspeed lets the owner push a speed in from
 * outside; it redraws but raises no event. Resizing re-centres the inner panel and redraws.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using Zalleren.DVR;

#endregion

namespace Zalleren.OemDvrControl
{
    /// <summary>
    /// Playback speed transport control.
    /// </summary>
    internal sealed class PlaybackTimeControl : UserControl
    {
        #region Private Constants

        /// <summary>
        /// Shared by every instance; only the click handler's unknown-name branch writes to it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public Delegates

        /// <summary>
        /// Handlers receive the control as sender and the new signed speed in the event args.
        /// </summary>
        public delegate void PlaybackSpeedEventHandler(Object sender, PlaybackSpeedEventArgs e);

        #endregion

        #region Private Fields

        #region Private Event Delegates

        /// <summary>
        /// Backing store for PlaybackSpeedEvent; null while nobody is subscribed.
        /// </summary>
        private PlaybackSpeedEventHandler PlaybackSpeedEventDelegate;

        /// <summary>
        /// The accessors update the backing field without a lock. Each pass builds a new combined
        /// or reduced delegate from a snapshot and swaps it in only if the field still holds that
        /// snapshot. If another thread changed the field in the meantime, CompareExchange returns
        /// the newer value and the loop retries with it.
        /// </summary>
        public event PlaybackSpeedEventHandler PlaybackSpeedEvent
        {
            add
            {
                PlaybackSpeedEventHandler futurePlaybackSpeedEventDelegate, presentPlaybackSpeedEventDelegate;

                // The value of the delegate can only be combined with
                // or removed from itself atomically.
                presentPlaybackSpeedEventDelegate = PlaybackSpeedEventDelegate;
                do
                {
                    futurePlaybackSpeedEventDelegate = presentPlaybackSpeedEventDelegate;

                    presentPlaybackSpeedEventDelegate =
                        System.Threading.Interlocked.CompareExchange(ref PlaybackSpeedEventDelegate,
                                                                     (PlaybackSpeedEventHandler)Delegate.Combine(futurePlaybackSpeedEventDelegate, value),
                                                                     futurePlaybackSpeedEventDelegate);
                }
                while (presentPlaybackSpeedEventDelegate != futurePlaybackSpeedEventDelegate);
            }

            remove
            {
                PlaybackSpeedEventHandler futurePlaybackSpeedEventDelegate, presentPlaybackSpeedEventDelegate;

                // The value of the delegate can only be combined with
                // or removed from itself atomically.
                presentPlaybackSpeedEventDelegate = PlaybackSpeedEventDelegate;
                do
                {
                    futurePlaybackSpeedEventDelegate = presentPlaybackSpeedEventDelegate;
                    presentPlaybackSpeedEventDelegate =
                        System.Threading.Interlocked.CompareExchange(ref PlaybackSpeedEventDelegate,
                                                                     (PlaybackSpeedEventHandler)Delegate.Remove(futurePlaybackSpeedEventDelegate, value),
                                                                     futurePlaybackSpeedEventDelegate);
                }
                while (presentPlaybackSpeedEventDelegate != futurePlaybackSpeedEventDelegate);
            }
        }

        // This is the method that actually does the invocation
        private void OnPlaybackSpeedEvent(PlaybackSpeedEventArgs e)
        {
            if (PlaybackSpeedEventDelegate != null)
            {
                PlaybackSpeedEventDelegate(this, e);
            }
        }

        #endregion Private Event Delegates

        /// <summary>
        /// Signed speed where 100 means normal forward play, each further 100 is one more multiple,
        /// a negative value is rewind and 0 is pause.
        /// </summary>
        private int _playbackSpeed;

        #region Private Controls

        private PictureBox _backgroundPictureBox;
        private StatePictureBox _playReversePictureBox;
        private StatePictureBox _playForwardPictureBox;
        private StatePictureBox _previousImagePictureBox;
        private StatePictureBox _nextImagePictureBox;
        private StatePictureBox _fastRewindPictureBox;
        private StatePictureBox _fastForwardPictureBox;
        private StatePictureBox _stopPictureBox;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label txtSpeed;
        private System.Windows.Forms.PictureBox stretchedBackgroundPictureBox;
        private System.Windows.Forms.Panel panel1;
        private ToolTip ttControls;

        #endregion

        #endregion

        #region Public Events

        #endregion

        #region Constructors And Finalizers

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackTimeControl"/> class.
        /// </summary>
        public PlaybackTimeControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// A speed equal to the current one is ignored, so repeated pushes of the same value cost
        /// no redraw. This path never raises PlaybackSpeedEvent.
        /// </summary>
        public void SetPlaybackspeed(Int32 speed)
        {
            if (speed != _playbackSpeed)
            {
                _playbackSpeed = speed;
                UpdateDisplay();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackTimeControl));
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
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this._stopPictureBox);
            this.panel1.Controls.Add(this.txtSpeed);
            this.panel1.Controls.Add(this._fastForwardPictureBox);
            this.panel1.Controls.Add(this._playForwardPictureBox);
            this.panel1.Controls.Add(this._fastRewindPictureBox);
            this.panel1.Controls.Add(this._backgroundPictureBox);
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
            this._stopPictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._stopPictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._stopPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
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
            this._playReversePictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._playReversePictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._playReversePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
            // 
            // _playForwardPictureBox
            // 
            this._playForwardPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.ActiveImage")));
            resources.ApplyResources(this._playForwardPictureBox, "_playForwardPictureBox");
            this._playForwardPictureBox.BackColor = System.Drawing.Color.Transparent;
            this._playForwardPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.MouseOverImage")));
            this._playForwardPictureBox.Name = "_playForwardPictureBox";
            this._playForwardPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_playForwardPictureBox.PlainImage")));
            this._playForwardPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._playForwardPictureBox, resources.GetString("_playForwardPictureBox.ToolTip"));
            this._playForwardPictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._playForwardPictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._playForwardPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
            // 
            // _fastRewindPictureBox
            // 
            this._fastRewindPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.ActiveImage")));
            resources.ApplyResources(this._fastRewindPictureBox, "_fastRewindPictureBox");
            this._fastRewindPictureBox.BackColor = System.Drawing.Color.Transparent;
            this._fastRewindPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.MouseOverImage")));
            this._fastRewindPictureBox.Name = "_fastRewindPictureBox";
            this._fastRewindPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_fastRewindPictureBox.PlainImage")));
            this._fastRewindPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._fastRewindPictureBox, resources.GetString("_fastRewindPictureBox.ToolTip"));
            this._fastRewindPictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._fastRewindPictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._fastRewindPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
            // 
            // _fastForwardPictureBox
            // 
            this._fastForwardPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.ActiveImage")));
            resources.ApplyResources(this._fastForwardPictureBox, "_fastForwardPictureBox");
            this._fastForwardPictureBox.BackColor = System.Drawing.Color.Transparent;
            this._fastForwardPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.MouseOverImage")));
            this._fastForwardPictureBox.Name = "_fastForwardPictureBox";
            this._fastForwardPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_fastForwardPictureBox.PlainImage")));
            this._fastForwardPictureBox.TabStop = false;
            this.ttControls.SetToolTip(this._fastForwardPictureBox, resources.GetString("_fastForwardPictureBox.ToolTip"));
            this._fastForwardPictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._fastForwardPictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._fastForwardPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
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
            this._previousImagePictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._previousImagePictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._previousImagePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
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
            this._nextImagePictureBox.MouseLeave += new System.EventHandler(this.PictureBoxMouseLeave);
            this._nextImagePictureBox.Click += new System.EventHandler(this.PictureBoxClick);
            this._nextImagePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PictureBoxMouseUp);
            // 
            // PlaybackTimeControl
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(29)))), ((int)(((byte)(29)))), ((int)(((byte)(29)))));
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.stretchedBackgroundPictureBox);
            this.Controls.Add(this._playReversePictureBox);
            this.Controls.Add(this._previousImagePictureBox);
            this.Controls.Add(this._nextImagePictureBox);
            this.Name = "PlaybackTimeControl";
            this.Resize += new System.EventHandler(this.PlaybackTimeControlResize);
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
            // Only on an explicit dispose is the container released; it owns the tooltip
            // component.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void UpdateDisplay()
        {
            // Integer division drops the sign and any remainder, e.g. 250 and -250 both give 2,
            // and 50 gives 0.
            Int32 speed = Math.Abs(_playbackSpeed) / 100;
            // Any nonzero speed shows a multiplier such as "   x2"; only exactly 0 shows PAUSE.
            String speedText = _playbackSpeed != 0 ? string.Concat("   x", speed) : "PAUSE";

            // Update Label
            txtSpeed.Text = speedText;
            // The label is moved back to a fixed left offset inside the panel on every redraw.
            txtSpeed.Left = 8;
            UpdateImages();
        }

        private void UpdateImages()
        {
            // Speed is reduced to a mode before the images are picked: 0 for pause, 1 for 1..100,
            // 2 for above 100, -1 for any negative value. For example, 100 gives 1 and 200 gives
            // 2.
            Int32 mode = 0;
            if (_playbackSpeed != 0)
            {
                if (_playbackSpeed > 0)
                {
                    mode = _playbackSpeed <= 100 ? 1 : 2;
                }
                else
                {
                    mode = -1;
                }
            }
            // Each case sets all five state boxes, so exactly one of play, fast forward, fast
            // rewind or stop shows its active image. The reverse-play box stays plain in every
            // mode.
            switch (mode)
            {
                case 0:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.ActiveImage;
                    break;
                case 1:
                    _playForwardPictureBox.Image = _playForwardPictureBox.ActiveImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    break;
                case 2:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.PlainImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.ActiveImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    break;
                case -1:
                    _playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
                    _fastRewindPictureBox.Image = _fastRewindPictureBox.ActiveImage;
                    _playReversePictureBox.Image = _playReversePictureBox.PlainImage;
                    _fastForwardPictureBox.Image = _fastForwardPictureBox.PlainImage;
                    _stopPictureBox.Image = _stopPictureBox.PlainImage;
                    break;
            }
        }

        /// <summary>
        /// Clicks are ignored while this control shows the wait cursor.
        /// </summary>
        private void PictureBoxClick(Object sender, EventArgs e)
        {
            // Early exit
            if (Cursor == Cursors.WaitCursor) return;

            // Early exit
            if (!(sender is StatePictureBox))
            {
                return;
            }
            StatePictureBox control = sender as StatePictureBox;

            // The box is identified by its Name string, which must match the designer names. Any
            // other name, including the reverse and previous/next image boxes, reaches the default
            // branch, which logs it and still redraws and raises the event with an unchanged
            // speed.
            switch (control.Name)
            {
                case "_playForwardPictureBox":
                    {
                        // Play resets to normal forward speed, whatever the current speed or
                        // direction.
                        _playbackSpeed = 100;
                        break;
                    }
                case "_stopPictureBox":
                    {
                        // Stop sets speed to zero, the state the pause label and stop highlight
                        // describe.
                        _playbackSpeed = 0;
                        break;
                    }
                case "_fastForwardPictureBox":
                    {
                        // Fast forward steps relative to the current speed, e.g. 100 becomes 200
                        // (x2), while -200 becomes -100 and stays in rewind mode.
                        _playbackSpeed += 100;
                        break;
                    }
                case "_fastRewindPictureBox":
                    {
                        // Fast rewind steps down by the same amount, e.g. 100 becomes 0, which the
                        // display then shows as PAUSE.
                        _playbackSpeed -= 100;
                        break;
                    }
                default:
                    {
                        _logger.ErrorFormat("Unknown control: {0}", control.Name);
                        break;
                    }
            }
            // The display is brought up to date before subscribers are told, so they see the
            // control already in its new state.
            UpdateDisplay();

            OnPlaybackSpeedEvent(new PlaybackSpeedEventArgs(_playbackSpeed));
        }

        /// <summary>
        /// Re-applies the speed-derived image set so the box left by the pointer shows its state
        /// image again.
        /// </summary>
        private void PictureBoxMouseLeave(Object sender, EventArgs e)
        {
            UpdateImages();
        }

        /// <summary>
        /// Releasing a button redraws from the current speed; this runs alongside Click, whose own
        /// redraw also ends in UpdateImages.
        /// </summary>
        private void PictureBoxMouseUp(Object sender, MouseEventArgs e)
        {
            UpdateImages();
        }

        #endregion Private Methods

        private void PlaybackTimeControlResize(Object sender, EventArgs e)
        {
            // Centres the panel holding the main buttons and label, e.g. a 400-wide control with a
            // 200-wide panel puts it at 100.
            panel1.Left = (this.Width - panel1.Width) / 2;
            UpdateDisplay();
        }
        #endregion
    }

    //--------------------------------------------------------------------------

    internal class PlaybackSpeedEventArgs : EventArgs
    {
        #region Private Fields

        /// <summary>
        /// Copied once in the constructor and never changed, so each instance carries the speed as
        /// it was when the event was raised.
        /// </summary>
        private readonly Int32 _playbackSpeed;

        #endregion

        #region Public Constructors

        /// <summary>
        /// The value is stored as given, with no range check.
        /// </summary>
        public PlaybackSpeedEventArgs(Int32 playbackSpeed)
        {
            _playbackSpeed = playbackSpeed;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Same signed scale as the control: 100 per multiple and negative for rewind.
        /// </summary>
        public Int32 PlaybackSpeed { get { return _playbackSpeed; } }

        #endregion

    }
}
