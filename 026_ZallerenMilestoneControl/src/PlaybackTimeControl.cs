/*
 * Runs a 130 by 120 design-unit playback panel whose controls are laid out in design coordinates
 * and scaled to the control's current inner size, with each child's design rectangle kept in its
 * Tag. Two fine and coarse drag buttons scrub Time while stopped: the 500 ms update timer moves
 * Time at an exponential rate set by how far the button sits from design x 3, and on release the
 * 50 ms drag timer springs the button back. A third drag button sets the playback speed, and the
 * forward and reverse buttons make the same update timer advance or rewind Time by speed times the
 * interval. Each Time assignment repaints the date, time and speed text and raises ChangeTime.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Zalleren.DVR;
using System.Reflection;

namespace Zalleren.MilestoneControl
{
	/// <summary>
	/// Control for playback time.
	/// </summary>
	internal class PlaybackTimeControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Places the buttons at their design positions, then stores those positions in each
		/// child's Tag. Resize later casts every Tag back to a Rectangle, so this must run once for
		/// every child before the first resize.
		/// </summary>
		public PlaybackTimeControl()
		{
			InitializeComponent();

			#region Layout
			_nextPictureBox.Location = new Point(12, 11);
			_previousPictureBox.Location = new Point(104, 11);
			_nextSequencePictureBox.Location = new Point(15, 14);
			_previousSequencePictureBox.Location = new Point(13, 14);
			_firstImagePictureBox.Location = new Point(16, 11);
			_lastImagePictureBox.Location = new Point(17, 11);
			_playForwardPictureBox.Location = new Point(20, 21);
			_playReversePictureBox.Location = new Point(83, 21);
			// Centres each drag button on design x 3. Width / 2 is integer division, so a
			// 9-pixel-wide button gets x = 3 - 4 = -1.
			_dragButtonPlaybackPictureBox.Location = new Point((int)(3.0 - _dragButtonPlaybackPictureBox.Width / 2), 9);
			_dragButtonCoarsePictureBox.Location = new Point((int)(3.0 - _dragButtonCoarsePictureBox.Width / 2), 8);
			_dragButtonFinePictureBox.Location = new Point((int)(3.0 - _dragButtonFinePictureBox.Width / 2), 7);
			_stopPictureBox.Location = new Point(18, 19);
			_backgroundPictureBox.Size = new Size(130, 120);

			foreach (Control child in _backgroundPanel.Controls)
			{
				// Builds the rectangle at the origin and offsets it by the child's location,
				// giving a rectangle with that location and the client size.
				Rectangle designBounds = new Rectangle();
				designBounds.Offset(child.Location);
				designBounds.Size = child.ClientRectangle.Size;
				child.Tag = designBounds;
			}
			_dragButtonFinePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_dragButtonCoarsePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_dragButtonPlaybackPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_previousPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_nextPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_firstImagePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_lastImagePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_previousSequencePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_nextSequencePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_playForwardPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_playReversePictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			_stopPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;


			#endregion

			// Provides the label strings that the paint handler looks up by key.
			_resources = new System.Resources.ResourceManager(Assembly.GetExecutingAssembly().GetName().Name + ".ResourcesPlaceholder", Assembly.GetExecutingAssembly());
			// InternalWidth is a double, so this is a fractional ratio. An inner width of 195
			// gives 1.5.
			_scalex = InternalWidth / 130;
			_scaley = InternalHeight / 120;
		}

		/// <summary>
		/// The getter returns the ratio of inner width to 130. The setter sizes the control to 120
		/// and 130 times the value, plus 36 and the dock padding, and the Resize handler then
		/// rescales the children.
		/// </summary>
		[DefaultValue(1d)]
		public double Scale
		{
			get
			{
				return InternalWidth / 130;
			}
			set
			{
				// Setting 1 gives a height of 156 plus the top and bottom padding.
				this.Height = (int)(120 * value + 36) + this.DockPadding.Top + this.DockPadding.Bottom;
				this.Width = (int)(130 * value + 36) + this.DockPadding.Left + this.DockPadding.Right;
			}
		}

		[Browsable(false)]
		public PlayState Play
		{
			get
			{
				return _play;
			}
			set
			{
				// The setter also swaps the forward, reverse and stop images through
				// UpdateButtons.
				_play = value;
				UpdateButtons();
			}
		}

		/// <summary>
		/// Gets or sets the time of day of the playback control.
		/// </summary>
		public DateTime Time
		{
			get 
			{
				return _time;
			}
			set 
			{
				// Invalidates only the text box and raises ChangeTime on every assignment, even
				// when the value is the same.
				_time = value;
				_backgroundPictureBox.Invalidate();
				OnChangeTime(this, new ChangeTimeEventArgs(_time));
			}
		}

		/// <summary>
		/// Gets a Boolean value indicating whether the playback is playing.
		/// </summary>
		public Boolean IsPlaying
		{
			get
			{
				// Both Forward and Reverse count as playing.
				return Play != PlayState.Stop;
			}
		}

		#region Events
		/// <summary>
		/// Event raised when playback is stopped by the control.
		/// </summary>
		public event EventHandler StopPlayback;

		/// <summary>
		/// Raises the <see cref="StopPlayback"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		public void OnStopPlayback(Object sender, EventArgs e)
		{
			// Turns off the update timer first so that no further tick moves Time. Setting Play
			// then resets the button images before subscribers are told.
			_updateTimer.Enabled = false;
			Play = PlayState.Stop;
			if ( StopPlayback != null )
			{
				StopPlayback(this, e);
			}
		}

		/// <summary>
		/// Event raised when the time changes.
		/// </summary>
		public event ChangeTimeEventHandler ChangeTime;

		/// <summary>
		/// Raises the <see cref="ChangeTime"/> event.
		/// This is called on the timer based on user input or automatically
		/// from based on the play state. 
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">A <see cref="ChangeTimeEventArgs"/> that contains the event data.</param>
		protected virtual void OnChangeTime(Object sender, ChangeTimeEventArgs e)
		{
			if ( ChangeTime != null )
			{
				ChangeTime(this, e);
			}
		}

		/// <summary>
		/// Event raised when speed changes.
		/// </summary>
		public event SpeedChangeEventHandler SpeedChange;

		/// <summary>
		/// Raises the <see cref="SpeedChange"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">A <see cref="SpeedChangeEventArgs"/> that contains the event data.</param>
		protected virtual void OnSpeedChange(Object sender, SpeedChangeEventArgs e)
		{
			if ( SpeedChange != null )
			{
				SpeedChange(this, e);
			}
		}

		/// <summary>
		/// Event raised when the time on the control is changed.
		/// </summary>
		public event GoToEventHandler GoTo;

		/// <summary>
		/// Raises the <see cref="GoTo"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="ChangeTimeEventArgs"/> that contains the event data.</param>
		protected virtual void OnGoTo(Object sender, ChangeTimeEventArgs e)
		{
			if ( GoTo != null )
			{
				GoTo(this, e);
			}
		}
		
		/// <summary>
		/// Event raised when the first image button is clicked.
		/// </summary>
		public event EventHandler FirstImage;

		/// <summary>
		/// Raises the <see cref="FirstImage"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnFirstImage(Object sender, EventArgs e)
		{
			if ( FirstImage != null )
			{
				FirstImage(this, e);
			}
		}

		/// <summary>
		/// Event raised when the previous sequence button is clicked.
		/// </summary>
		public event EventHandler PreviousSequence;

		/// <summary>
		/// Raises the <see cref="PreviousSequence"/> event. 
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnPreviousSequence(Object sender, EventArgs e)
		{
			if ( PreviousSequence != null )
			{
				PreviousSequence(this, e);
			}
		}

		/// <summary>
		/// Event raised when the previous button is clicked.
		/// </summary>
		public event EventHandler PreviousImage;

		/// <summary>
		/// Raises the <see cref="PreviousImage"/> event.
		/// </summary>
		/// <param name="sender">An <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnPreviousImage(Object sender, EventArgs e)
		{
			if ( PreviousImage != null )
			{
				PreviousImage(this, e);
			}
		}

		/// <summary>
		/// Event raised when the next image button is clicked.
		/// </summary>
		public event EventHandler NextImage;

		/// <summary>
		/// Raises the <see cref="NextImage"/> event.
		/// </summary>
		/// <param name="sender">An <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnNextImage(Object sender, EventArgs e)
		{
			if ( NextImage != null )
			{
				NextImage(this, e);
			}
		}

		/// <summary>
		/// Event raised when the next sequence button is clicked.
		/// </summary>
		public event EventHandler NextSequence;

		/// <summary>
		/// Raises the <see cref="NextSequence"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnNextSequence(Object sender, EventArgs e)
		{
			if ( NextSequence != null )
			{
				NextSequence(this, e);
			}
		}

		/// <summary>
		/// Event raised when the latest image button is clicked.
		/// </summary>
		public event EventHandler LatestImage;

		/// <summary>
		/// Raises the <see cref="LatestImage"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnLatestImage(Object sender, EventArgs e)
		{
			if ( LatestImage != null )
			{
				LatestImage(this, e);
			}
		}

		/// <summary>
		/// Event raised when the forward play button is clicked.
		/// </summary>
		public event EventHandler PlayForward;

		/// <summary>
		/// Raises the <see cref="PlayForward"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnPlayForward(Object sender, EventArgs e)
		{
			if ( PlayForward != null )
			{
				PlayForward(this, e);
			}
		}

		/// <summary>
		/// Event raised when the reverse play button is clicked.
		/// </summary>
		public event EventHandler PlayReverse;

		/// <summary>
		/// Raises the <see cref="PlayReverse"/> event.
		/// </summary>
		/// <param name="sender">The <see cref="Object"/> that raised the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void onPlayReverse(Object sender, EventArgs e)
		{
			if ( PlayReverse != null )
			{
				PlayReverse(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Creates the child buttons, loads their images and tooltips from resources, and wires
		/// their handlers. All three drag buttons share the same three mouse handlers, which tell
		/// them apart by the Name strings assigned here. The drag timer ticks every 50 ms and the
		/// update timer every 500 ms.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaybackTimeControl));
			this._backgroundPanel = new System.Windows.Forms.Panel();
			this._previousPictureBox = new StatePictureBox();
			this._nextPictureBox = new StatePictureBox();
			this._previousSequencePictureBox = new StatePictureBox();
			this._nextSequencePictureBox = new StatePictureBox();
			this._firstImagePictureBox = new StatePictureBox();
			this._lastImagePictureBox = new StatePictureBox();
			this._playForwardPictureBox = new StatePictureBox();
			this._playReversePictureBox = new Zalleren.DVR.StatePictureBox();
			this._stopPictureBox = new Zalleren.DVR.StatePictureBox();
			this._dragButtonFinePictureBox = new Zalleren.DVR.StatePictureBox();
			this._dragButtonCoarsePictureBox = new Zalleren.DVR.StatePictureBox();
			this._dragButtonPlaybackPictureBox = new Zalleren.DVR.StatePictureBox();
			this._backgroundPictureBox = new System.Windows.Forms.PictureBox();
			this._updateTimer = new System.Windows.Forms.Timer(this.components);
			this._dragTimer = new System.Windows.Forms.Timer(this.components);
			this.ttControls = new System.Windows.Forms.ToolTip(this.components);
			this._backgroundPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._previousPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._nextPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._previousSequencePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._nextSequencePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._firstImagePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._lastImagePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._stopPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._playForwardPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._playReversePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonFinePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonCoarsePictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonPlaybackPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._backgroundPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _backgroundPanel
			// 
			this._backgroundPanel.Controls.Add(this._previousPictureBox);
			this._backgroundPanel.Controls.Add(this._nextPictureBox);
			this._backgroundPanel.Controls.Add(this._previousSequencePictureBox);
			this._backgroundPanel.Controls.Add(this._nextSequencePictureBox);
			this._backgroundPanel.Controls.Add(this._firstImagePictureBox);
			this._backgroundPanel.Controls.Add(this._lastImagePictureBox);
			this._backgroundPanel.Controls.Add(this._stopPictureBox);
			this._backgroundPanel.Controls.Add(this._playForwardPictureBox);
			this._backgroundPanel.Controls.Add(this._playReversePictureBox);
			this._backgroundPanel.Controls.Add(this._dragButtonFinePictureBox);
			this._backgroundPanel.Controls.Add(this._dragButtonCoarsePictureBox);
			this._backgroundPanel.Controls.Add(this._dragButtonPlaybackPictureBox);
			this._backgroundPanel.Controls.Add(this._backgroundPictureBox);
			resources.ApplyResources(this._backgroundPanel, "_backgroundPanel");
			this._backgroundPanel.Name = "_backgroundPanel";
			this._backgroundPanel.Paint += new System.Windows.Forms.PaintEventHandler(this._backgroundPanel_Paint);
			// 
			// _previousPictureBox
			// 
			this._previousPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_previousPictureBox.ActiveImage")));
			this._previousPictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._previousPictureBox, "_previousPictureBox");
			this._previousPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_previousPictureBox.MouseOverImage")));
			this._previousPictureBox.Name = "_previousPictureBox";
			this._previousPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_previousPictureBox.PlainImage")));
			this._previousPictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._previousPictureBox, resources.GetString("_previousPictureBox.ToolTip"));
			this._previousPictureBox.Click += new System.EventHandler(this.OnPreviousImage);
			// 
			// _nextPictureBox
			// 
			this._nextPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_nextPictureBox.ActiveImage")));
			this._nextPictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._nextPictureBox, "_nextPictureBox");
			this._nextPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_nextPictureBox.MouseOverImage")));
			this._nextPictureBox.Name = "_nextPictureBox";
			this._nextPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_nextPictureBox.PlainImage")));
			this._nextPictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._nextPictureBox, resources.GetString("_nextPictureBox.ToolTip"));
			this._nextPictureBox.Click += new System.EventHandler(this.OnNextImage);
			// 
			// _previousSequencePictureBox
			// 
			this._previousSequencePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_previousSequencePictureBox.ActiveImage")));
			this._previousSequencePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._previousSequencePictureBox, "_previousSequencePictureBox");
			this._previousSequencePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_previousSequencePictureBox.MouseOverImage")));
			this._previousSequencePictureBox.Name = "_previousSequencePictureBox";
			this._previousSequencePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_previousSequencePictureBox.PlainImage")));
			this._previousSequencePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._previousSequencePictureBox, resources.GetString("_previousSequencePictureBox.ToolTip"));
			this._previousSequencePictureBox.Click += new System.EventHandler(this.OnPreviousSequence);
			// 
			// _nextSequencePictureBox
			// 
			this._nextSequencePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_nextSequencePictureBox.ActiveImage")));
			this._nextSequencePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._nextSequencePictureBox, "_nextSequencePictureBox");
			this._nextSequencePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_nextSequencePictureBox.MouseOverImage")));
			this._nextSequencePictureBox.Name = "_nextSequencePictureBox";
			this._nextSequencePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_nextSequencePictureBox.PlainImage")));
			this._nextSequencePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._nextSequencePictureBox, resources.GetString("_nextSequencePictureBox.ToolTip"));
			this._nextSequencePictureBox.Click += new System.EventHandler(this.OnNextSequence);
			// 
			// _firstImagePictureBox
			// 
			this._firstImagePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_firstImagePictureBox.ActiveImage")));
			this._firstImagePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._firstImagePictureBox, "_firstImagePictureBox");
			this._firstImagePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_firstImagePictureBox.MouseOverImage")));
			this._firstImagePictureBox.Name = "_firstImagePictureBox";
			this._firstImagePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_firstImagePictureBox.PlainImage")));
			this._firstImagePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._firstImagePictureBox, resources.GetString("_firstImagePictureBox.ToolTip"));
			this._firstImagePictureBox.Click += new System.EventHandler(this.OnFirstImage);
			// 
			// _lastImagePictureBox
			// 
			this._lastImagePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_lastImagePictureBox.ActiveImage")));
			this._lastImagePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._lastImagePictureBox, "_lastImagePictureBox");
			this._lastImagePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_lastImagePictureBox.MouseOverImage")));
			this._lastImagePictureBox.Name = "_lastImagePictureBox";
			this._lastImagePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_lastImagePictureBox.PlainImage")));
			this._lastImagePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._lastImagePictureBox, resources.GetString("_lastImagePictureBox.ToolTip"));
			this._lastImagePictureBox.Click += new System.EventHandler(this.OnLatestImage);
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
			this._playForwardPictureBox.MouseLeave += new System.EventHandler(this._playForwardPictureBox_MouseLeave);
			this._playForwardPictureBox.Click += new System.EventHandler(this._playForwardPictureBox_Click);
			this._playForwardPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this._playForwardPictureBox_MouseUp);
			// 
			// _playReversePictureBox
			// 
			this._playReversePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.ActiveImage")));
			this._playReversePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._playReversePictureBox, "_playReversePictureBox");
			this._playReversePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.MouseOverImage")));
			this._playReversePictureBox.Name = "_playReversePictureBox";
			this._playReversePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_playReversePictureBox.PlainImage")));
			this._playReversePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._playReversePictureBox, resources.GetString("_playReversePictureBox.ToolTip"));
			this._playReversePictureBox.MouseLeave += new System.EventHandler(this._playReversePictureBox_MouseLeave);
			this._playReversePictureBox.Click += new System.EventHandler(this._playReversePictureBox_Click);
			this._playReversePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this._playReversePictureBox_MouseUp);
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
			this._stopPictureBox.Click += new System.EventHandler(this._stopPictureBox_Click);
			// 
			// _dragButtonFinePictureBox
			// 
			this._dragButtonFinePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonFinePictureBox.ActiveImage")));
			this._dragButtonFinePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._dragButtonFinePictureBox, "_dragButtonFinePictureBox");
			this._dragButtonFinePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonFinePictureBox.MouseOverImage")));
			this._dragButtonFinePictureBox.Name = "_dragButtonFinePictureBox";
			this._dragButtonFinePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonFinePictureBox.PlainImage")));
			this._dragButtonFinePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._dragButtonFinePictureBox, resources.GetString("_dragButtonFinePictureBox.ToolTip"));
			this._dragButtonFinePictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseDown);
			this._dragButtonFinePictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseMove);
			this._dragButtonFinePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseUp);
			// 
			// _dragButtonCoarsePictureBox
			// 
			this._dragButtonCoarsePictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonCoarsePictureBox.ActiveImage")));
			this._dragButtonCoarsePictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._dragButtonCoarsePictureBox, "_dragButtonCoarsePictureBox");
			this._dragButtonCoarsePictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonCoarsePictureBox.MouseOverImage")));
			this._dragButtonCoarsePictureBox.Name = "_dragButtonCoarsePictureBox";
			this._dragButtonCoarsePictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonCoarsePictureBox.PlainImage")));
			this._dragButtonCoarsePictureBox.TabStop = false;
			this.ttControls.SetToolTip(this._dragButtonCoarsePictureBox, resources.GetString("_dragButtonCoarsePictureBox.ToolTip"));
			this._dragButtonCoarsePictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseDown);
			this._dragButtonCoarsePictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseMove);
			this._dragButtonCoarsePictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseUp);
			// 
			// _dragButtonPlaybackPictureBox
			// 
			this._dragButtonPlaybackPictureBox.ActiveImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonPlaybackPictureBox.ActiveImage")));
			this._dragButtonPlaybackPictureBox.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._dragButtonPlaybackPictureBox, "_dragButtonPlaybackPictureBox");
			this._dragButtonPlaybackPictureBox.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonPlaybackPictureBox.MouseOverImage")));
			this._dragButtonPlaybackPictureBox.Name = "_dragButtonPlaybackPictureBox";
			this._dragButtonPlaybackPictureBox.PlainImage = ((System.Drawing.Image)(resources.GetObject("_dragButtonPlaybackPictureBox.PlainImage")));
			this._dragButtonPlaybackPictureBox.TabStop = false;
			this._dragButtonPlaybackPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseDown);
			this._dragButtonPlaybackPictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseMove);
			this._dragButtonPlaybackPictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this._dragButton_MouseUp);
			// 
			// _backgroundPictureBox
			// 
			resources.ApplyResources(this._backgroundPictureBox, "_backgroundPictureBox");
			this._backgroundPictureBox.Name = "_backgroundPictureBox";
			this._backgroundPictureBox.TabStop = false;
			this._backgroundPictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this._backgroundPictureBox_Paint);
			// 
			// _dragTimer
			// 
			this._dragTimer.Interval = 50;
			this._dragTimer.Tick += new System.EventHandler(this._dragTimer_Tick);
			// 
			// _updateTimer
			// 
			this._updateTimer.Interval = 500;
			this._updateTimer.Tick += new System.EventHandler(this._updateTimer_Tick);
			// 
			// PlaybackTimeControl
			// 
			this.Controls.Add(this._backgroundPanel);
			this.Name = "PlaybackTimeControl";
			resources.ApplyResources(this, "$this");
			this.Resize += new System.EventHandler(this.PlaybackTimeControl_Resize);
			this._backgroundPanel.ResumeLayout(false);
			this._backgroundPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._previousPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._nextPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._previousSequencePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._nextSequencePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._firstImagePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._lastImagePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._stopPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._playForwardPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._playReversePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonFinePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonCoarsePictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dragButtonPlaybackPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._backgroundPictureBox)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose( Boolean disposing )
		{
			if ( disposing )
			{
				// The container owns both timers and the tooltip, so disposing it stops the
				// timers.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Variables
		private Panel _backgroundPanel;
		private PictureBox _backgroundPictureBox;
		private StatePictureBox _dragButtonFinePictureBox;
		private StatePictureBox _dragButtonCoarsePictureBox;
		private StatePictureBox _dragButtonPlaybackPictureBox;
		/// <summary>
		/// The drag button most recently pressed. It is read by both timer handlers.
		/// </summary>
		private StatePictureBox _currentDragPictureBox;
		private System.Windows.Forms.Timer _dragTimer;
		private System.Windows.Forms.Timer _updateTimer;
		/// <summary>
		/// The spring-back velocity in design units per drag-timer tick.
		/// </summary>
		private double _fineVx;
		/// <summary>
		/// Chosen so that exp(slope * 250) is 50. The fine scrub rate grows from 50 times real time
		/// at the centre to 2500 times at 250 design units.
		/// </summary>
		private static readonly double _fineSpeedSlope = (float)Math.Log(50.0) / 250.0;
		/// <summary>
		/// The same curve for the coarse button, reaching 100 times its base rate of 1000 at 250
		/// design units.
		/// </summary>
		private static readonly double _coarseSpeedSlope = (float)Math.Log(100.0) / 250.0;
		/// <summary>
		/// The signed design-unit offset of the dragged button's centre from x 3. It is positive to
		/// the right.
		/// </summary>
		private double _dx;
		/// <summary>
		/// The ratio of the current inner size to the 130 by 120 design size. It is recomputed on
		/// every resize.
		/// </summary>
		private double _scalex;
		private double _scaley;
		private StatePictureBox _previousPictureBox;
		private StatePictureBox _nextPictureBox;
		private StatePictureBox _previousSequencePictureBox;
		private StatePictureBox _nextSequencePictureBox;
		private StatePictureBox _firstImagePictureBox;
		private StatePictureBox _lastImagePictureBox;
		private StatePictureBox _stopPictureBox;
		private StatePictureBox _playForwardPictureBox;
		private StatePictureBox _playReversePictureBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;        

		private PlayState _play;
		private ToolTip ttControls;
		private System.Resources.ResourceManager _resources;
		private DateTime _time = DateTime.Now;
		/// <summary>
		/// The playback multiplier: 1 is real time and 0 is shown as Bullet.
		/// </summary>
		private double _speed = 1;
		
		#endregion

		private void PlaybackTimeControl_Resize(Object sender, EventArgs e)
		{
			// Recomputes the scale and moves each child from its stored design rectangle. At a
			// scale of 2, a child at design (12, 11) goes to (24, 22) with its size doubled.
			_scalex = InternalWidth / 130;
			_scaley = InternalHeight / 120;
			_backgroundPanel.Invalidate();
			foreach (Control child in _backgroundPanel.Controls)
			{
				Rectangle designBounds = (Rectangle)(child.Tag);
				child.Location = new Point((int)(designBounds.Left * _scalex), (int)(designBounds.Top * _scaley));
				child.Size = new Size((int)(designBounds.Width * _scalex), (int)(designBounds.Height * _scaley));
			}
		}

		private void _backgroundPanel_Paint(Object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// Scales the drawing so the background image is drawn at design size, stretched to the
			// current scale.
			g.ScaleTransform((float)_scalex, (float)_scaley);
			g.DrawImage(_backgroundPictureBox.Image, 0, 0);
		}

		private void _dragButton_MouseDown(Object sender, MouseEventArgs e)
		{
			StatePictureBox pb = sender as StatePictureBox;
			if ( pb != null )
			{
				switch ( pb.Name )
				{
					// Grabbing the fine or coarse scrubber stops any playback. The playback drag
					// button leaves the play state alone.
					case "_dragButtonCoarsePictureBox":
					case "_dragButtonFinePictureBox":
						Play = PlayState.Stop;
						OnStopPlayback(this, e);
						break;
				}
			}
			// Stops any spring-back still running from an earlier release before this button
			// becomes the current one.
			_dragTimer.Enabled = false;
			_currentDragPictureBox = pb;
		}

		private void _dragButton_MouseUp(Object sender, MouseEventArgs e)
		{
			StatePictureBox pb = sender as StatePictureBox;
			if ( pb != null )
			{
				switch (pb.Name)
				{
					case "_dragButtonCoarsePictureBox":
					case "_dragButtonFinePictureBox":
						// Releasing a scrubber stops scrubbing, starts the spring back to the
						// centre, and reports the time reached through GoTo.
						_updateTimer.Enabled = false;
						_dragTimer.Enabled = true;
						OnGoTo(this, new ChangeTimeEventArgs(Time));
						break;

					case "_dragButtonPlaybackPictureBox":
						// A playback button let go within one design unit of the centre snaps back
						// and resets the speed to 1. Released anywhere else, it stays put and
						// keeps its speed.
						if (Math.Abs(_dx) < 1)
						{
							_dx = 0;
							_speed = 1;
							_dragButtonPlaybackPictureBox.Left = (int)(3 * _scalex - _dragButtonPlaybackPictureBox.Width / 2.0);
							OnSpeedChange(this, new SpeedChangeEventArgs(_speed, Play));
							this.Refresh();
						}
						break;
				}
			}
		}

		private void _dragButton_MouseMove(Object sender, MouseEventArgs e)
		{
			PictureBox pb = sender as PictureBox;
			if (pb != null && e.Button == MouseButtons.Left)
			{
				// e.X is relative to the button, so this centres the button under the cursor.
				int newLeft = pb.Left + e.X - pb.Width / 2;
				// Clamps the left edge between pixel limits scaled from design x 8 and 9.
				newLeft = Math.Max((int)(8 * _scalex), newLeft);
				newLeft = Math.Min((int)(9 * _scalex) - pb.Width, newLeft);
				pb.Left = newLeft;

				// Writes the new design x back into the Tag so that a later resize keeps the
				// dragged position.
				Rectangle designBounds = (Rectangle)pb.Tag;
				designBounds.Location = new Point((int)(newLeft / _scalex), designBounds.Top);
				pb.Tag = designBounds;

				// Converts the pixel position back to design units. For example, at a scale of 1,
				// a left of 10 and a width of 20, this gives 10 - 3 + 10 = 17.
				_dx = (pb.Left / _scalex) - 3 + (pb.Width / 2) / _scalex;
				// Starting the update timer here makes scrubbing begin as soon as the button
				// moves.
				_updateTimer.Enabled = true;

				if (pb.Name == "_dragButtonPlaybackPictureBox")
				{
					double position = (_dragButtonPlaybackPictureBox.Left + _dragButtonPlaybackPictureBox.Width / 2.0) / _scalex - 3;
					// Maps the centre offset to a speed across half the usable width. At a scale
					// of 1 with a width of 20, the half span is 50, so an offset of 5 gives
					// (int)(1 + 100) = 101.
					double forwardSpeed = (int)(1 + 1000 * position / ((120 - _dragButtonPlaybackPictureBox.Width / _scalex) / 2));
					// At an offset of -5, forwardSpeed is -99, so this becomes -49 / 50 = -0.98.
					// That value is used whenever _dx is not positive.
					double reverseSpeed = (50 + forwardSpeed) / 50;
					if (_dx > 0)
					{
						_speed = forwardSpeed;
					}
					else
					{
						_speed = reverseSpeed;
					}
					OnSpeedChange(this, new SpeedChangeEventArgs(_speed, Play));
				}
			}
		}

		private void _dragTimer_Tick(Object sender, EventArgs e)
		{
			double designLeft = (_currentDragPictureBox.Left / _scalex);
			_dx = designLeft - 3 + ((_currentDragPictureBox.Width / 2) / _scalex);

			// A damped spring toward the centre. Each tick the velocity is pushed against _dx,
			// decayed by 0.975, and added to the position. From _dx of 100 at rest, the first step
			// is -2.4375 design units.
			if (System.Math.Abs(_dx) >= 25 || (int)_fineVx != 0)
			{
				_fineVx = _fineVx - (_dx * 0.025);
				_fineVx = _fineVx * 0.975;
				_currentDragPictureBox.Left = (int)((designLeft + _fineVx) * _scalex);
			}
			else
			{
				// Once the button is within 25 units and the velocity truncates to 0, it snaps to
				// the centre and the timer stops.
				_currentDragPictureBox.Left = (int)(3 * _scalex) - _currentDragPictureBox.Width / 2;
				_dragTimer.Enabled = false;
			}

			// Keeps the Tag in step so the position survives a resize.
			Rectangle designBounds = (Rectangle)_currentDragPictureBox.Tag;
			designBounds.Location = new Point((int)(_currentDragPictureBox.Left / _scalex), designBounds.Top);
			_currentDragPictureBox.Tag = designBounds;
		}

		/// <summary>
		/// While stopped, scrubs Time from the dragged button's offset. While playing, steps Time
		/// by the speed. The two branches are exclusive because IsPlaying is checked in both.
		/// </summary>
		private void _updateTimer_Tick(Object sender, EventArgs e)
		{
			// Coarse and fine playback
			if (IsPlaying == false && _dx != 0)
			{
				if (_currentDragPictureBox != null)
				{
					double dt = 0;
					// Offsets of 2 design units or less leave dt at 0, a dead zone around the
					// centre. The playback button always falls to the default case and never
					// scrubs.
					if (System.Math.Abs(_dx) > 2)
					{
						switch (_currentDragPictureBox.Name)
						{
							case "_dragButtonFinePictureBox":
								dt = 50 * System.Math.Exp(_fineSpeedSlope * System.Math.Abs(_dx));
								break;
							case "_dragButtonCoarsePictureBox":
								dt = 1000 * System.Math.Exp(_coarseSpeedSlope * System.Math.Abs(_dx));
								break;
							default:
								break;
						}
					}

					// Interval milliseconds times 10000 gives the interval in 100 ns TimeSpan
					// ticks, so dt becomes the rate times the interval. With the fine button at
					// 125 units the rate is about 353.6, or about 177 seconds per 500 ms tick.
					dt *= _updateTimer.Interval * 10000;

					if (_dx > 0)
					{
						Time = Time + new TimeSpan((long)dt);
					}
					else
					{
						Time = Time - new TimeSpan((long)dt);
					}

					this.Refresh();
				}
			}


			// Forwards and reverse play
			if (IsPlaying)
			{
				// At a speed of 1, this is 5,000,000 ticks, or 0.5 seconds per 500 ms tick. The
				// sign of the speed is applied as it is in both directions.
				double dt = _speed * _updateTimer.Interval * 10000.0;

				if (Play == PlayState.Forward)
				{
					Time = Time + new TimeSpan((long)dt);
				}
				else
				{
					Time = Time - new TimeSpan((long)dt);
				}
				this.Refresh();
			}
		}

		/// <summary>
		/// Draws in design coordinates, so the pixel-unit fonts and all positions scale with the
		/// control.
		/// </summary>
		private void _backgroundPictureBox_Paint(Object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.ScaleTransform((float)_scalex, (float)_scaley);

			Font labelFont = new Font("Arial", 6.5f, GraphicsUnit.Pixel);
			Font dateFont = new Font("Arial", 8f, GraphicsUnit.Pixel);
			Font timeOfDayFont = new Font("Arial", 6f, GraphicsUnit.Pixel);

			string speed = @"Error in Speed Calc";

			if (_speed == 0)
			{
				speed = @"Bullet";
			}
			else
			{
				// Builds the text from the integer part plus truncated tenths and hundredths
				// digits. For example, 2.5 gives 2, 5 and 0, shown as "2.5x", and 101 is shown as
				// "101x".
				int speedInt = (int)_speed;
				speed = speedInt.ToString(CultureInfo.InvariantCulture);
				int tenths = (int)(_speed * 10) % 10;
				int hundredths = (int)(_speed * 100) % 10;
				if (tenths == 0 && hundredths == 0)
				{
					speed += @"x";
				}
				else if (tenths != 0 && hundredths == 0)
				{
					speed = speed + "." + tenths + @"x";
				}
				else
				{
					speed = speed + "." + tenths + hundredths + @"x";
				}
			}

			// The date is drawn left-aligned and the speed right-aligned in this same design-unit
			// box. The box is then moved down 50 units for the centred 24-hour time of day.
			Rectangle textBounds = new Rectangle(10, 10, 124, 16);

			var stringFormat = new StringFormat();

			g.DrawString(Time.ToLongDateString(), dateFont, Brushes.Black, textBounds, stringFormat);

			stringFormat.Alignment = StringAlignment.Far;
			g.DrawString(speed, dateFont, Brushes.Black, textBounds, stringFormat);

			textBounds.Offset(0, 50);
			stringFormat.Alignment = StringAlignment.Center;
			g.DrawString(Time.ToString(@"HH:mm:ss", CultureInfo.InvariantCulture), timeOfDayFont, Brushes.Black, textBounds, stringFormat);

			// The alignment is still Center here, so each label is centred on the point given.
			g.DrawString((string)_resources.GetObject("Pause"), labelFont, Brushes.Black, 29f, 15f, stringFormat);
			g.DrawString((string)_resources.GetObject("Backwards"), labelFont, Brushes.Black, 34f, 15f, stringFormat);
			g.DrawString((string)_resources.GetObject("Forwards"), labelFont, Brushes.Black, 85f, 15f, stringFormat);
			g.DrawString((string)_resources.GetObject("10"), labelFont, Brushes.Black, 29f, 18f, stringFormat);
			g.DrawString((string)_resources.GetObject("100"), labelFont, Brushes.Black, 85f, 18f, stringFormat);
			g.DrawString((string)_resources.GetObject("Bullet"), labelFont, Brushes.Black, 34f, 9f, stringFormat);
		}

		private void _stopPictureBox_Click(Object sender, EventArgs e)
		{
			// Stop
			OnStopPlayback(sender, e);
		}

		#region Buttons

		private void UpdateButtons()
		{
			// Each state sets all three images, so only the button for the running direction shows
			// its active image.
			if (Play == PlayState.Stop)
			{
				_playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
				_playReversePictureBox.Image = _playReversePictureBox.PlainImage;
				_stopPictureBox.Image = _stopPictureBox.PlainImage;
			}

			if (Play == PlayState.Forward)
			{
				_playForwardPictureBox.Image = _playForwardPictureBox.ActiveImage;
				_playReversePictureBox.Image = _playReversePictureBox.PlainImage;
				_stopPictureBox.Image = _stopPictureBox.PlainImage;
			}

			if (Play == PlayState.Reverse)
			{
				_playForwardPictureBox.Image = _playForwardPictureBox.PlainImage;
				_playReversePictureBox.Image = _playReversePictureBox.ActiveImage;
				_stopPictureBox.Image = _stopPictureBox.PlainImage;
			}
		}

		private void _playForwardPictureBox_Click(Object sender, EventArgs e)
		{
			// Sets the state before enabling the timer so that the next tick takes the playing
			// branch rather than scrubbing.
			Play = PlayState.Forward;
			_updateTimer.Enabled = true;
			OnPlayForward(sender, e);
		}

		private void _playReversePictureBox_Click(Object sender, EventArgs e)
		{
			Play = PlayState.Reverse;
			_updateTimer.Enabled = true;
			onPlayReverse(sender, e);
		}

		/// <summary>
		/// Re-applies the state images after the pointer is released over the button.
		/// </summary>
		private void _playForwardPictureBox_MouseUp(Object sender, MouseEventArgs e)
		{
			UpdateButtons();
		}
		
		private void _playForwardPictureBox_MouseLeave(Object sender, EventArgs e)
		{
			// Restores the active image to the running direction's button when the pointer leaves
			// it.
			if (Play == PlayState.Forward)
			{
				UpdateButtons();
			}
		}

		private void _playReversePictureBox_MouseLeave(Object sender, EventArgs e)
		{
			if (Play == PlayState.Reverse)
			{
				UpdateButtons();
			}
		}

		private void _playReversePictureBox_MouseUp(Object sender, MouseEventArgs e)
		{
			UpdateButtons();
		}
		#endregion

        public double InternalWidth
        {
            get
            {
                // Returned as a double so that the scale divisions by 130 and 120 keep their
                // fraction.
                return (double)Width - DockPadding.Left - DockPadding.Right;
            }
        }

        public double InternalHeight
        {
            get
            {
                return (double)Height - DockPadding.Top - DockPadding.Bottom;
            }
        }

		internal delegate void ChangeTimeEventHandler(Object sender, ChangeTimeEventArgs e);

		internal delegate void GoToEventHandler(Object sender, ChangeTimeEventArgs e);

		internal delegate void SpeedChangeEventHandler(Object sender, SpeedChangeEventArgs e);
	}
}
