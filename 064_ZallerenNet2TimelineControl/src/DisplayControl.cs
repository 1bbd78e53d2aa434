/*
 * Paints and drives a grid of per-user days, with one row per user and one column per day. Each
 * cell is a UserDay fetched from the DataDocument and placed using offsets and indices from the
 * ViewController. MouseDown stores the point and button, MouseUp starts a short timer, and the
 * timer's tick acts as a single click only if no double click arrived in between. Dragging the
 * left button more than three pixels starts a drag whose DragOver deltas pan the view, and a hover
 * timer shows a cell tooltip once the pointer rests. Menu items, navigator buttons and keys
 * recentre, step or zoom the view, and several of them toggle the shared
 * EventTimelineControl.LoginConfig flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Data;
using System.Windows.Forms;

using Zalleren.Net2.Language;

namespace Zalleren.Net2.Timeline.Control
{
	/// <summary>
	/// Summary description for DisplayControl.
	/// </summary>
	public class DisplayControl : UserControl
	{
		/// <summary>
		/// Day last picked by a left click. It is painted with SelectType.ActiveColumn, receives
		/// mouse moves while the cursor is on, and is cleared by SelectUser.
		/// </summary>
		private UserDay                 _activeUserDay = null;
		/// <summary>
		/// Each user row is two half rows (14 pixels) tall. The grid starts one half row (7 pixels)
		/// down, and the hover and hit tests ignore that top band.
		/// </summary>
		private const int               _halfRowHeight = 7;
		private readonly DataDocument _dataDocument = null;
		/// <summary>
		/// Row painted with SelectType.Row; -1 means no row, which also disables the three "next"
		/// search items.
		/// </summary>
		private int                     _selectedRowIndex = -1;

		private DevComponents.DotNetBar.SuperTooltip superTooltip;
		private Cursor                  _moveHandCursor = null;
		private Cursor                  _stillHandCursor = null;
		private DevComponents.DotNetBar.ContextMenuBar contextMenuBar;
		private DevComponents.DotNetBar.ButtonItem buttonMenu;
		private DevComponents.DotNetBar.ButtonItem cmdGoto;
		private DevComponents.DotNetBar.ButtonItem cmdGotoToday;
		private DevComponents.DotNetBar.ButtonItem cmdGotoStart;
		private DevComponents.DotNetBar.ButtonItem cmdGotoNextHoliday;
		private DevComponents.DotNetBar.ButtonItem cmdGotoNextSickness;
		private DevComponents.DotNetBar.ButtonItem cmdGotoNextIncompleteEntry;
		private DevComponents.DotNetBar.ButtonItem cmdCalender;
		private DevComponents.DotNetBar.ControlContainerItem cmdCalenderContainer;
		private DevComponents.DotNetBar.ButtonItem cmdCursorVisible;
		private DevComponents.DotNetBar.ButtonItem cmdTooltipsVisible;
		private DevComponents.DotNetBar.ButtonX cmdTopMove;
		private DevComponents.DotNetBar.ButtonX cmdLeftMove;
		private DevComponents.DotNetBar.ButtonX cmdRightMove;
		private DevComponents.DotNetBar.ButtonX cmdBottomMove;
		private DevComponents.DotNetBar.ButtonX cmdCentreMove;
		private DevComponents.DotNetBar.ButtonItem cmdNavigator;
		private System.Windows.Forms.TrackBar zoomTracker;
		/// <summary>
		/// Search type of the last search that found a day, which the key handler repeats; until
		/// then it holds the enum's default value.
		/// </summary>
		private SearchType              _lastSearchType;

		private readonly ViewController _viewControl = null;
		private readonly TimeRow        _timeRow = null;

		/// <summary>
		/// Client point of the last mouse down, moved on each drag step. The click timer and double
		/// click handler hit-test this point rather than the pointer's current position.
		/// </summary>
		private System.Drawing.Point    _lastMouseDown = new Point(0, 0);
		/// <summary>
		/// Last pointer position seen by MouseMove; the cursor line is drawn at its X and the
		/// right-click menu pops up at it.
		/// </summary>
		private System.Drawing.Point    _lastMousePosition = new Point(0, 0);
		/// <summary>
		/// Button pressed at the last mouse down, read later by the click timer and the double
		/// click handler.
		/// </summary>
		private MouseButtons            _lastMouseButtons = MouseButtons.None;
		/// <summary>
		/// Set by the double click handler so the pending click timer tick ignores the clicks; the
		/// tick resets it.
		/// </summary>
		private bool                    _dblClickHandled = false;
		/// <summary>
		/// Started on every mouse up so single-click work waits long enough for a double click to
		/// claim it.
		/// </summary>
		private readonly System.Windows.Forms.Timer     _clickTimer = null;
		/// <summary>
		/// Restarted on each pointer move while tooltips are on; it fires only after the pointer
		/// rests.
		/// </summary>
		private readonly System.Windows.Forms.Timer     _hoverTimer = null;

		public event EventHandler       KeyPressEvent;
		public event EventHandler       ActiveDayRefreshEvent;
		public event EventHandler       UserSelectedEvent;
		public event EventHandler       DisplayMessageEvent;
		public event EventHandler       MouseMoveEvent;

		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Any exception during setup is logged and swallowed, so the constructor returns even if a
		/// step fails and fields assigned after that step keep their initial values.
		/// </summary>
		public DisplayControl( DataDocument dataDocument, ViewController displayInfo)
		{
			try
			{
				InitializeComponent();

				// The control-wide tooltip holds help text but is disabled; cell tooltips are
				// shown explicitly by _hoverTimer_Tick.
				DevComponents.DotNetBar.SuperTooltipInfo info = new DevComponents.DotNetBar.SuperTooltipInfo(Language.GetText(21), Language.GetText("title_24hr_row_help"), "", null, null, DevComponents.DotNetBar.eTooltipColor.Gray);
				superTooltip.SetSuperTooltip(this, info);
				superTooltip.Enabled = false;

				superTooltip.DefaultFont = new System.Drawing.Font("Segoe UI", 9F);
				superTooltip.PositionBelowControl = false;

				superTooltip.CheckTooltipPosition = false;
				superTooltip.HideTooltip();

				SetupHandCursors(); 

				// 750 ms of rest before a cell tooltip appears.
				_hoverTimer       = new System.Windows.Forms.Timer();
				_hoverTimer.Stop();
				_hoverTimer.Interval = 750;

				_clickTimer       = new System.Windows.Forms.Timer();
				_clickTimer.Stop();
				// Three quarters of the system double-click time, e.g. a 500 ms setting gives 3 *
				// 500 / 4 = 375 ms.
				_clickTimer.Interval = 3 * SystemInformation.DoubleClickTime / 4;

				// Menu check marks start from the stored settings rather than the designer's
				// defaults.
				cmdCursorVisible.Checked = EventTimelineControl.LoginConfig.CursorVisible;
				cmdTooltipsVisible.Checked = EventTimelineControl.LoginConfig.TooltipsVisible;
				cmdNavigator.Checked = EventTimelineControl.LoginConfig.NavigatorVisible;

				UpdateNavigatorVisibility();

				_dataDocument = dataDocument;

				_viewControl = displayInfo;

				// Double buffering keeps the frequent invalidations from mouse moves from
				// repainting visibly in stages.
				this.DoubleBuffered = true;

				_timeRow  = new TimeRow();

				// The picker is hosted inside the calendar menu item; InitialiseDateRange sets its
				// range and cmdCalenderContainer_Click reads its text.
				System.Windows.Forms.DateTimePicker datePicker = new System.Windows.Forms.DateTimePicker();
				cmdCalenderContainer.Control = datePicker;

				// Centres the zoom track bar under the bottom move button. With the designer
				// sizes, 87 + (55 - 69) / 2 = 80.
				zoomTracker.Location = new System.Drawing.Point(cmdBottomMove.Location.X + (cmdBottomMove.Width - zoomTracker.Width) / 2, zoomTracker.Location.Y);

				// This must come after _viewControl and the timers are assigned, because it
				// subscribes to their events.
				InitialiseEventHandlers();

				SetMenuLabels();
			}
			catch (System.Exception error)
			{
				_logger.Error(error);
			}
		}

		/// <summary>
		/// Replaces the designer's fixed menu texts with texts from the language tables.
		/// </summary>
		private void SetMenuLabels()
		{
			cmdGotoToday.Text = Language.GetText("title_goto_today");
			cmdGotoNextSickness.Text = Language.GetText("title_goto_next_sickness");
			cmdGotoStart.Text = Language.GetText("title_goto_start");
			cmdTooltipsVisible.Text = Language.GetText("title_show_cell_tooltips");
			cmdGotoNextHoliday.Text = Language.GetText("title_goto_next_holiday");
			cmdGoto.Text = Language.GetText("title_goto");
			cmdGotoNextIncompleteEntry.Text = Language.GetText("title_goto_next_incompleteentry");
			cmdNavigator.Text = Language.GetText("title_show_navigator");
			cmdCursorVisible.Text = Language.GetText("title_show_cursor");
			cmdCalender.Text = Language.GetText("title_goto_dates");
		}

		/// <summary>
		/// KeyPress is not hooked here; InitializeComponent attaches it.
		/// </summary>
		private void InitialiseEventHandlers()
		{
			this.DoubleClick  += new EventHandler(DisplayControl_DoubleClick);
			this.GiveFeedback += new GiveFeedbackEventHandler(DisplayControl_GiveFeedback);
			cmdBottomMove.Click += new EventHandler(cmdBottomMove_Click);
			cmdGotoNextHoliday.Click += new EventHandler(cmdGotoNextHoliday_Click);
			cmdGotoNextIncompleteEntry.Click += new EventHandler(cmdGotoNextIncompleteEntry_Click);
			this.MouseMove    += new MouseEventHandler(DisplayControl_MouseMove);
			this.Paint        += new PaintEventHandler(DisplayControl_Paint);
			this.MouseUp      += new MouseEventHandler(DisplayControl_MouseUp);
			this.MouseDown    += new MouseEventHandler(DisplayControl_MouseDown);
			zoomTracker.ValueChanged += new EventHandler(zoomTracker_ValueChanged);
			zoomTracker.MouseMove += zoomTracker_MouseMove;
			cmdGotoNextSickness.Click += new EventHandler(cmdGotoNextSickness_Click);
			cmdGotoStart.Click += new EventHandler(cmdGotoStart_Click);
			_viewControl.ZoomSliderValueEvent += new EventHandler(_viewControl_ZoomSliderValueEvent);
			_clickTimer.Tick += new EventHandler(_clickTimer_Tick);
			cmdTopMove.Click += new EventHandler(cmdTopMove_Click);
			cmdLeftMove.Click += new EventHandler(cmdLeftMove_Click);
			cmdRightMove.Click += new EventHandler(cmdRightMove_Click);
			cmdCentreMove.Click += new EventHandler(cmdCentreMove_Click);
			cmdNavigator.Click += new EventHandler(cmdNavigator_Click);
			this.DragOver     += new DragEventHandler(DisplayControl_DragOver);
			cmdGotoToday.Click += new EventHandler(cmdGotoToday_Click);
			cmdCalenderContainer.Click += new EventHandler(cmdCalenderContainer_Click);
			cmdCursorVisible.Click += new EventHandler(cmdCursorVisible_Click);
			cmdTooltipsVisible.Click += new EventHandler(cmdTooltipsVisible_Click);
			_hoverTimer.Tick += new EventHandler(_hoverTimer_Tick);
		}

		/// <summary>
		/// A single config flag shows or hides all five move buttons and the zoom track bar
		/// together.
		/// </summary>
		private void UpdateNavigatorVisibility()
		{
			cmdLeftMove.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
			cmdRightMove.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
			cmdTopMove.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
			cmdBottomMove.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
			cmdCentreMove.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
			zoomTracker.Visible = EventTimelineControl.LoginConfig.NavigatorVisible;
		}

		/// <summary>
		/// Hovering the track bar moves the zoom origin to the control's horizontal middle, so
		/// slider zooming is about the centre rather than the last pointer X, then gives focus to
		/// the context menu bar.
		/// </summary>
		private void zoomTracker_MouseMove(object sender, MouseEventArgs e)
		{
			_viewControl.ZoomOriginX = this.Width / 2;

			contextMenuBar.Select();
		}

		/// <summary>
		/// Keeps the track bar in step when the view's zoom changes. Assigning a different Value
		/// raises zoomTracker_ValueChanged, which sends Value * 20 back to the view.
		/// </summary>
		private void _viewControl_ZoomSliderValueEvent(object sender, EventArgs e)
		{
			ValueEventArgs e1 = e as ValueEventArgs;

            // The view's slider range is 20 times the track bar scale and is clamped to the track
            // bar's top step. For example, a view value of 410 gives 10, and 150 gives 7.
            int zoomTrackerValue = e1.Value / 20;

            if (zoomTrackerValue > zoomTracker.Maximum)
                zoomTrackerValue = zoomTracker.Maximum;

            zoomTracker.Value = zoomTrackerValue;

			this.Invalidate();
		}

		/// <summary>
		/// Maps track bar steps to the view's range, e.g. step 7 sends 140. Step 0 is raised to 1
		/// so the view never receives 0.
		/// </summary>
		private void zoomTracker_ValueChanged(object sender, EventArgs e)
		{
			int selectedValue = zoomTracker.Value * 20;

			if( selectedValue < 1)
				selectedValue = 1;

			_viewControl.SetAbsoluteZoomSliderValue( selectedValue);

			this.Invalidate();
		}

		#region Move Buttons

		/// <summary>
		/// The arrow buttons pass one flag to the view: false for left or up, true for right or
		/// down.
		/// </summary>
		private void cmdLeftMove_Click(object sender, EventArgs e)
		{
			_viewControl.SetSingleDayAdjustment( false);
		}
		private void cmdRightMove_Click(object sender, EventArgs e)
		{
			_viewControl.SetSingleDayAdjustment( true);
		}
		private void cmdTopMove_Click(object sender, EventArgs e)
		{
			_viewControl.SetSingleUserAdjustment( false);
		}

		private void cmdBottomMove_Click(object sender, EventArgs e)
		{
			_viewControl.SetSingleUserAdjustment( true);
		}

		/// <summary>
		/// Centres on today only when today falls before the end of the document's days. The user
		/// scroller is reset to 0 in every case. TimeSpan.Days truncates, so 2 days 10 hours after
		/// StartDate gives 2, and DateOffset is added before centring.
		/// </summary>
		private void cmdCentreMove_Click(object sender, EventArgs e)
		{
			DateTime current = DateTime.Now;
			int daysToCurrent;

			daysToCurrent = current.Subtract( _dataDocument.StartDate).Days;

			if (daysToCurrent < _dataDocument.DayCount)
			{
				_viewControl.SetCentreDay( daysToCurrent + Configuration.DateOffset);
			}

			_viewControl.SetAbsoluteUserScrollerValue( 0);
		}

		#endregion Move Buttons

		/// <summary>
		/// Prepares the time row for the given start date and limits the hosted picker to dates
		/// from startDate up to two days after endDate. Failures are logged rather than thrown.
		/// </summary>
		public void InitialiseDateRange( DateTime startDate, DateTime endDate)
		{
			try
			{
				_timeRow.Initialise( _viewControl, startDate);
				((System.Windows.Forms.DateTimePicker)this.cmdCalenderContainer.Control).MaxDate = endDate.AddDays(2);
				((System.Windows.Forms.DateTimePicker)this.cmdCalenderContainer.Control).MinDate = startDate;
			}
			catch (System.Exception error)
			{
				_logger.Error(error);
			}
		}

		/// <summary>
		/// Flips the stored flag, reapplies the button visibility, then mirrors the flag in the
		/// check mark.
		/// </summary>
		private void cmdNavigator_Click(object sender, EventArgs e)
		{
			EventTimelineControl.LoginConfig.NavigatorVisible = !EventTimelineControl.LoginConfig.NavigatorVisible;

			UpdateNavigatorVisibility();

			cmdNavigator.Checked = EventTimelineControl.LoginConfig.NavigatorVisible;
		}

		/// <summary>
		/// Only the flag and check mark change; a tooltip already showing stays until the next
		/// pointer move hides it.
		/// </summary>
		private void cmdTooltipsVisible_Click(object sender, EventArgs e)
		{
			EventTimelineControl.LoginConfig.TooltipsVisible = !EventTimelineControl.LoginConfig.TooltipsVisible;

			cmdTooltipsVisible.Checked = EventTimelineControl.LoginConfig.TooltipsVisible;
		}

		/// <summary>
		/// Stopping first makes each rest show at most one tooltip; the next move restarts the
		/// timer.
		/// </summary>
		private void _hoverTimer_Tick(object sender, EventArgs e)
		{
			HitInfo hitInfo = null;
			UserDay day = null;

			_hoverTimer.Stop();

			try
			{
				// MousePosition is in screen coordinates, so the client area below the first half
				// row is converted to screen space before testing.
				if (this.RectangleToScreen(new System.Drawing.Rectangle(0, _halfRowHeight, this.Width, this.Height - _halfRowHeight)).Contains( MousePosition))
				{
					System.Drawing.Point location = this.PointToClient( MousePosition);
				
					hitInfo = DetermineUserDayByPoint( location.X, location.Y);

					day = _dataDocument.GetDay( hitInfo);

					if (day != null)
					{
						// GetTooltipInfo may return null for a point, in which case nothing is
						// shown.
						DevComponents.DotNetBar.SuperTooltipInfo info = day.GetTooltipInfo( superTooltip.DefaultFont, hitInfo.PointWithinDay, _viewControl.DayWidth, _viewControl.CurrentDrawMode);

						if (info != null)
						{
							superTooltip.SetSuperTooltip(this, info);
							superTooltip.ShowTooltip( this);
						}
					}
				}
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		#region Mouse Events

		/// <summary>
		/// Mouse up does no click work itself; _clickTimer_Tick decides later whether it was a
		/// single click.
		/// </summary>
		private void DisplayControl_MouseUp(object sender, MouseEventArgs e)
		{
			_clickTimer.Start();
		}

		/// <summary>
		/// During a drag the closed-hand cursor is shown, or Cursors.Hand if the resource did not
		/// load. UseDefaultCursors is cleared so the drag system does not replace it.
		/// </summary>
		private void DisplayControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			System.Windows.Forms.Cursor.Current = _moveHandCursor ?? Cursors.Hand;

			e.UseDefaultCursors = false;
		}

		/// <summary>
		/// Pans the view by the pointer's movement since the previous step. For example, a last
		/// point of (100, 50) and a new point of (90, 50) give dx 10 and dy 0. The stored point
		/// then moves so each delta is incremental.
		/// </summary>
		private void DisplayControl_DragOver(object sender, DragEventArgs e)
		{
			System.Drawing.Point p;
			int    dx, dy;

			try
			{
				RefreshCursor( e.X);

				// DragEventArgs gives screen coordinates, so they are converted to client space
				// before comparing with _lastMouseDown.
				p = this.PointToClient(new System.Drawing.Point(e.X,e.Y));

				e.Effect = DragDropEffects.Move;

				dx = _lastMouseDown.X - p.X;
				dy = _lastMouseDown.Y - p.Y;

				_viewControl.SetPixelAdjustment( dx, dy);

				_lastMouseDown = new System.Drawing.Point(p.X, p.Y);
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// Loads the two hand cursors from embedded .cur resources. On any failure the error is
		/// logged, and the fields keep whatever was assigned before the failure.
		/// </summary>
		private void SetupHandCursors()
		{
			try
			{
				Assembly   objAssembly;
				Stream stream;
				byte[] buff;

				objAssembly  = Assembly.GetExecutingAssembly();
				
				stream = objAssembly.GetManifestResourceStream("Zalleren.Net2.Timeline.Control.Resources.still_hand_hotspot.cur");

				buff = new byte[stream.Length];
				stream.Read( buff, 0, (int)stream.Length);
				// Read leaves the stream at its end, and the Cursor constructor reads from the
				// current position, so the position is rewound first.
				stream.Position = 0;

				_stillHandCursor = new System.Windows.Forms.Cursor(stream);

				// Create Hands Cursor
				stream = objAssembly.GetManifestResourceStream("Zalleren.Net2.Timeline.Control.Resources.closded_hand_hotspot.cur");

				buff = new byte[stream.Length];
				stream.Read( buff, 0, (int)stream.Length);
				stream.Position = 0;

				_moveHandCursor = new System.Windows.Forms.Cursor(stream);

			}
			catch (System.Exception error)
			{
				_logger.Error("Unable to load custom cursor", error);
			}
		}

		/// <summary>
		/// Invalidates 4-pixel strips at the old and new X so the cursor line is erased and redrawn
		/// without a full repaint. It must run before _lastMousePosition is updated.
		/// </summary>
		private void RefreshCursor(int x)
		{
			// Update cursor
			if (EventTimelineControl.LoginConfig.CursorVisible == true)
			{
				this.Invalidate(new System.Drawing.Rectangle(_lastMousePosition.X, 0, 4, this.Height));
				this.Invalidate(new System.Drawing.Rectangle(x, 0, 4, this.Height));
			}
		}

		/// <summary>
		/// Handles moves in two ways. With the left button held and the pointer at least 3 pixels
		/// from the mouse-down point on either axis, it starts a drag. Otherwise it refreshes the
		/// tooltip timer, cursor line and zoom origin, and passes the move to the active day.
		/// </summary>
		private void DisplayControl_MouseMove(object sender, MouseEventArgs e)
		{
			HitInfo       hitInfo = null;

			try
			{
				// Raise global mouse move event
				MouseMoveEvent.Invoke(sender, e);

				// Are we some form of drag-drop?
				if ((e.Button == MouseButtons.Left) && ((Math.Abs( _lastMouseDown.X - e.X) >= 3) || (Math.Abs( _lastMouseDown.Y - e.Y) >= 3)))
				{
					// DoDragDrop returns only when the drag ends; meanwhile DragOver and
					// GiveFeedback do the panning and cursor work.
					this.DoDragDrop(new object(), DragDropEffects.Move);
				}
				else
				{
					// Only handle mouse move events if the mouse has moved to a new position
					if (e.Location != _lastMousePosition)
					{
						// Update the title tip to stop data being displayed when user just needs to check cursor position
						if (EventTimelineControl.LoginConfig.TooltipsVisible == true)
						{
							superTooltip.HideTooltip();
							superTooltip.SetSuperTooltip(this, null);
							_hoverTimer.Stop();
							_hoverTimer.Start();
						}
					}

					// Update cursor
					RefreshCursor( e.X);

					// Store mouse position
					_lastMousePosition = e.Location;

					// Update zoom origin
					_viewControl.ZoomOriginX = e.X;

					// Outside the grid the still hand cursor is shown; over a cell the default
					// arrow is shown.
					if ((hitInfo = DetermineUserDayByPoint(e.X, e.Y)) == null)
					{
						Cursor = _stillHandCursor;
					}
					else
					{
						Cursor = Cursors.Default;
				
						if (_activeUserDay != null)
						{
							// Been on another day?
							if ((EventTimelineControl.LoginConfig.CursorVisible == true) && (_activeUserDay.ProcessMouseMove(hitInfo.PointWithinDay, _viewControl.DayWidth, _viewControl.CurrentDrawMode) == true))
							{
								if (ActiveDayRefreshEvent != null)
									ActiveDayRefreshEvent.Invoke( _activeUserDay, new System.EventArgs());
							}
						}
					}
				}
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// Runs once after a mouse up. A left click on a cell selects that user, makes the cell the
		/// active day, passes it the click and repaints. A right click pops up the menu. Nothing
		/// happens if a double click claimed the clicks or no button was recorded. The timer is
		/// stopped and the double click flag cleared each time, so the next click starts fresh.
		/// </summary>
		private void _clickTimer_Tick(object sender, EventArgs e)
		{
			HitInfo   hitInfo = null;
			UserDay   userDay = null;

			try
			{
				bool handled = _dblClickHandled;

				// We have to do this so that we only get double-click events - not double-click and the two clicks that make up the double-click.
				if (handled || (_lastMouseButtons == MouseButtons.None))
				{
					// Do nothing
				}
				else if (_lastMouseButtons == MouseButtons.Left)
				{
					hitInfo = DetermineUserDayByPoint(_lastMouseDown.X, _lastMouseDown.Y);

					if (hitInfo != null)
					{
						userDay = _dataDocument.GetDay(hitInfo);

						if (userDay != null)
						{
							if (UserSelectedEvent != null)
								UserSelectedEvent(this, new ValueEventArgs( hitInfo.UserIndex));

							_activeUserDay = userDay;

							_activeUserDay.ProcessMouseClick(hitInfo.PointWithinDay, _viewControl.DayWidth, _viewControl.CurrentDrawMode);

							if (ActiveDayRefreshEvent != null)
								ActiveDayRefreshEvent.Invoke(_activeUserDay, new System.EventArgs());

							this.Invalidate();
						}
					}
				}
				else if (_lastMouseButtons == MouseButtons.Right)
				{
					buttonMenu.Popup( PointToScreen( _lastMousePosition));
				}

				_clickTimer.Stop();

				_dblClickHandled = false;
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// A left double click on a cell centres on the clicked point within that day. For example,
		/// 30 pixels into a 120-pixel day is 0.25, so day 42 centres at 42.25. The zoom origin then
		/// moves to the middle and KeyPressEvent is raised. A right double click only resets the
		/// origin and raises the event with (char)45. The flag is set first so the pending click
		/// tick ignores the clicks.
		/// </summary>
		private void DisplayControl_DoubleClick(object sender, EventArgs e)
		{
			HitInfo hitInfo = null;
			float dayIndex = 0;

			try
			{
				_dblClickHandled = true;

				if( _lastMouseButtons == MouseButtons.Left)
				{
					hitInfo = DetermineUserDayByPoint( _lastMouseDown.X, _lastMouseDown.Y);

					if (hitInfo != null)
					{
						// Column in date(s) view
						dayIndex = hitInfo.PointWithinDay.X / _viewControl.DayWidth;

						// Move timeline
						_viewControl.SetCentreDay( hitInfo.DayIndex + dayIndex);

						_viewControl.ZoomOriginX = this.Width / 2;

						// Called from local context of date column rather than from Group Toolbar
						// for reference it is shortcut '+'.
						if (KeyPressEvent != null)
							KeyPressEvent( (char)43, null);
					}
				}
				else if( _lastMouseButtons == MouseButtons.Right)
				{
					_viewControl.ZoomOriginX = this.Width / 2;

					if (KeyPressEvent != null)
						KeyPressEvent( (char)45, null);
				}
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// Both values are read later by the click timer and double click handler, not at mouse
		/// down.
		/// </summary>
		private void DisplayControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Store mouse down position
			_lastMouseDown = new System.Drawing.Point(e.X, e.Y);

			// Store mouse buttons
			_lastMouseButtons = e.Button;
		}
		#endregion Mouse Events 

		/// <summary>
		/// Rows run from StartRowIndex to EndRowIndex inclusive, each 14 pixels below the last and
		/// starting at 7. The variable x holds the vertical position that becomes the PointF's Y.
		/// Days run from StartDayIndex to EndDayIndex. For example, DayWidth 40 and OffsetX -10
		/// place columns at -10, 30 and 70. The active day's own style overrides the row style. The
		/// time row, today lines and cursor line are drawn over the grid afterwards.
		/// </summary>
		private void DisplayControl_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				SelectType      selectType;
				System.DateTime Now;
				int             row, day;
				float           x, y;
				int             offset;

				// Default start row to always be the first row
				row = _viewControl.StartRowIndex;
				y   = _halfRowHeight;

				// Paint each visible row
				while (row <= _viewControl.EndRowIndex)
				{
					// Show rows with a last row highlight?
					if (row == _selectedRowIndex)
					{
						// Just selected row
						selectType = SelectType.Row;
					}
					else
					{

						// Just normal meat and veg
						selectType = SelectType.None;
					}

					x = _viewControl.OffsetY + y;

					day    = _viewControl.StartDayIndex;
					offset = 0;

					// Each visible column for a row
					while (day <= _viewControl.EndDayIndex)
					{
						float finalX = _viewControl.OffsetX + offset;

						UserDay userDay = _dataDocument.GetDay( row, day) as UserDay;

						userDay.PaintDay( e.Graphics, new System.Drawing.PointF( finalX, x), _viewControl.DayWidth, _viewControl.CurrentDrawMode, ReferenceEquals( userDay, _activeUserDay) ? SelectType.ActiveColumn : selectType);

						// Next day
						day++;
						offset += _viewControl.DayWidth;
					}

					// Next row
					row += 1;
					y += _halfRowHeight * 2;
				}

				if( _timeRow != null)
				{
					_timeRow.PaintRange( e.Graphics);
				}

				// Calculate day
				Now = System.DateTime.Now;

				// TimeSpan.Days truncates, so any time on a given date maps to that date's day
				// index.
				System.TimeSpan ts = Now.Subtract( _dataDocument.StartDate);

				// Should we display a demarcation line here?
				if( (ts.Days >= _viewControl.StartDayIndex) && (ts.Days <= _viewControl.EndDayIndex))
				{
					DrawTodayBoundary( e.Graphics, ts.Days);
				}

				if (EventTimelineControl.LoginConfig.CursorVisible == true)
				{
					DrawCursor(e.Graphics, _lastMousePosition.X);
				}
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// The line runs from y 10 to the bottom of the last user row, UserCount * 14 + 7. For 5
		/// users that is 77.
		/// </summary>
		private void DrawCursor(Graphics dc, int x)
		{
			System.Drawing.PointF   top, bottom;

			// Draw 'mouse' location line
			float bottomSpace = _dataDocument.UserCount * _halfRowHeight * 2 + _halfRowHeight;

			top    = new PointF( x, 10);
			bottom = new PointF( x, bottomSpace);

			Pen pen = new Pen( Brushes.LightGray, 1);

			dc.DrawLine( pen, top, bottom);
		}

		/// <summary>
		/// Draws red 2-pixel lines at the start and end of today's column and a dashed grey line at
		/// the current time of day. For example, today 12, StartDayIndex 10, DayWidth 40 and
		/// OffsetX 5 give x = 2 * 40 + 5 = 85.
		/// </summary>
		private void DrawTodayBoundary(System.Drawing.Graphics dc, int today)
		{
			float           x;
			float           width;
			float           height;
			System.TimeSpan ts;
			System.DateTime time;
			System.Drawing.PointF   top, bottom;

			x = ((today - _viewControl.StartDayIndex) * _viewControl.DayWidth) + _viewControl.OffsetX;

			height = _dataDocument.UserCount * _halfRowHeight * 2 + _halfRowHeight;

			// Start of today
			top    = new PointF( x, 10);
			bottom = new PointF( x, height);

			dc.DrawLine( new Pen( Color.Red, 2), top, bottom);

			// End of today
			top    = new PointF( x + _viewControl.DayWidth, 10);
			bottom = new PointF( x + _viewControl.DayWidth, height);

			dc.DrawLine( new Pen( Color.Red, 2), top, bottom);

			// Current time
			time = System.DateTime.Now;
			// Parsing today's short date string gives today's midnight, so ts is the time elapsed
			// since midnight.
			ts   = time.Subtract( System.DateTime.Parse( DateTime.Now.ToShortDateString()));

			// Minutes are divided by 1440, so a DayWidth spans a whole day. For example, 13:30
			// gives 810 / 1440 = 0.5625 day widths past the start of today.
			width = (float)ts.TotalMinutes / UserDay.MINUTES_IN_DAY * _viewControl.DayWidth;

			top    = new PointF( x + width, 10);
			bottom = new PointF( x + width, height);

			Pen pen = new Pen( Color.LightGray, 1);
			pen.DashStyle = DashStyle.Dash;

			dc.DrawLine( pen, top, bottom);
		}

		/// <summary>
		/// Reverses the paint layout to find the cell under a client point. For example, X 95 with
		/// OffsetX 5 and DayWidth 40 gives dX 2.25, so visible day 2 at 10 pixels in. Y 40 with
		/// OffsetY 0 gives (40 - 7) / 14 ≈ 2.36, so visible row 2 at about 5 pixels down. Start
		/// indices are then added. The result is null above the grid, before DateOffset, or past
		/// the document's day or user counts.
		/// </summary>
		private HitInfo DetermineUserDayByPoint(int X, int Y)
		{
			int             rowIndex, dayIndex;
			System.Drawing.PointF   pointWithinDay;

			float dX = (float)(X - _viewControl.OffsetX) / (float)_viewControl.DayWidth;
			float dY = (float)(Y - _halfRowHeight - _viewControl.OffsetY) / (_halfRowHeight * 2);

			dayIndex = (int)dX;
			rowIndex = (int)dY;

			pointWithinDay = new PointF((dX - dayIndex) * _viewControl.DayWidth, (dY - rowIndex) * (_halfRowHeight * 2));

			dayIndex += _viewControl.StartDayIndex;
			rowIndex += _viewControl.StartRowIndex;

			// Discard row and column if outside date range
			if ((Y < _halfRowHeight) || (dX + _viewControl.StartDayIndex < Configuration.DateOffset) || (dayIndex >= _dataDocument.DayCount))
			{
				return null;
			}

			// Discard row if outside range of data
			if( rowIndex >= _dataDocument.UserCount)
			{
				return null;
			}

			return new HitInfo( dayIndex, rowIndex, pointWithinDay);
		}

		/// <summary>
		/// Highlights a row, or none with -1, and repaints. It enables the next-holiday,
		/// next-sickness and next-incomplete searches only for a real row. The active day is
		/// cleared so the old cell loses its active style.
		/// </summary>
		public void SelectUser( int rowIndex)
		{
			_selectedRowIndex = rowIndex;

			this.Invalidate();

			cmdGotoNextIncompleteEntry.Enabled = rowIndex != -1;
			cmdGotoNextSickness.Enabled = rowIndex != -1;
			cmdGotoNextHoliday.Enabled = rowIndex != -1;

			_activeUserDay = null;
		}

		/// <summary>
		/// Characters 43 and 45 are forwarded through KeyPressEvent with the character as sender.
		/// Codes 35 and 36 repeat the last successful search, and code 24 flips the cursor flag and
		/// repaints. Code 17 flips the tooltip flag.
		/// </summary>
		private void DisplayControl_KeyPress(object sender, KeyPressEventArgs e)
		{
			char key = e.KeyChar;

			switch( key)
			{
				case (char)43:
				case (char)45:
				{
					if( KeyPressEvent != null)
						KeyPressEvent( e.KeyChar, null);
				}
				break;

				case (char)35:
				case (char)36:
					DoSearch( _lastSearchType);
					break;

				// Cursor
				case (char)24:
				{
					EventTimelineControl.LoginConfig.CursorVisible = !EventTimelineControl.LoginConfig.CursorVisible;

					this.Invalidate();
				}
				break;

				// Tooltips
				case (char)17:
					EventTimelineControl.LoginConfig.TooltipsVisible = !EventTimelineControl.LoginConfig.TooltipsVisible;
					break;
			}
		}

		/// <summary>
		/// Flips the cursor flag, mirrors it in the check mark, and repaints so the line appears or
		/// disappears at once.
		/// </summary>
		private void cmdCursorVisible_Click(object sender, EventArgs e)
		{
			EventTimelineControl.LoginConfig.CursorVisible = !EventTimelineControl.LoginConfig.CursorVisible;

			cmdCursorVisible.Checked = EventTimelineControl.LoginConfig.CursorVisible;

			this.Invalidate();
		}

		#region Go To Day Functions

		/// <summary>
		/// Same centring as the centre navigator button, but without resetting the user scroller.
		/// </summary>
		private void cmdGotoToday_Click(object sender, EventArgs e)
		{
			try
			{
				DateTime        today = System.DateTime.Now;
				TimeSpan        ts;
				int             daysToCurrent;

				ts = today.Subtract( _dataDocument.StartDate);
				daysToCurrent = ts.Days;

				// Move historically so 'today' is now?
				if (daysToCurrent < _dataDocument.DayCount)
				{
					_viewControl.SetCentreDay( daysToCurrent + Configuration.DateOffset);
				}
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		/// <summary>
		/// When the document reports missing low-priority data, only a message is raised and no
		/// search runs. Otherwise FirstEntry searches the selected row from its start. Other types
		/// search from the day after the truncated centre, e.g. centre 41.6 starts at 42. A
		/// negative result means none was found and raises a message. The type is stored only on
		/// success, so key repeats reuse the last search that found something.
		/// </summary>
		private void DoSearch( SearchType type)
		{
			try
			{
				if (_dataDocument.HasMissingLowPriorityData(false) == true)
				{
					DisplayMessageEvent( Language.GetText("msg_moving_window"), null);
                }
                else
                {
                    int centreDay = 0;

                    if (type == SearchType.FirstEntry)
                    {
                        centreDay = _dataDocument.GetFirstEntryDay(_selectedRowIndex);
                    }
                    else
                    {
                        centreDay = _dataDocument.GetNextSearchDay(type, (int)_viewControl.GetCentreDay() + 1, _selectedRowIndex);
                    }

                    if (centreDay >= 0)
                    {
                        _viewControl.SetCentreDay(centreDay + Configuration.DateOffset);

                        _lastSearchType = type;
                    }
                    else
                    {
                        if (DisplayMessageEvent != null)
                            DisplayMessageEvent(Language.GetText("msg_no_next_occurance"), new EventArgs());
                    }
                }

				contextMenuBar.Select();
			}
			catch (Exception error)
			{
				_logger.Error( error);
			}
		}

		private void cmdGotoNextHoliday_Click(object sender, EventArgs e)
		{
			DoSearch( SearchType.Holiday);
		}

		private void cmdGotoNextSickness_Click(object sender, EventArgs e)
		{
			DoSearch( SearchType.Sickness);
		}

		private void cmdGotoNextIncompleteEntry_Click(object sender, EventArgs e)
		{
			DoSearch( SearchType.IncompleteEntry);
		}

		private void cmdGotoStart_Click(object sender, EventArgs e)
		{
			DoSearch( SearchType.FirstEntry);
		}

		/// <summary>
		/// Parses the hosted picker's text as a date and centres on it; a parse failure is logged
		/// and the view stays put.
		/// </summary>
		private void cmdCalenderContainer_Click(object sender, EventArgs e)
		{
			TimeSpan        ts;
			int             daysToCurrent;

			try
			{
				DateTime time = DateTime.Parse(cmdCalenderContainer.Control.Text);

				ts = time.Subtract( _dataDocument.StartDate);
				daysToCurrent = ts.Days;

				_viewControl.SetCentreDay( daysToCurrent + Configuration.DateOffset);
			}
			catch (System.Exception error)
			{
				_logger.Error( error);
			}
		}

		#endregion Go To Day Functions

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayControl));
			this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
			this.contextMenuBar = new DevComponents.DotNetBar.ContextMenuBar();
			this.buttonMenu = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGoto = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGotoToday = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGotoStart = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGotoNextHoliday = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGotoNextSickness = new DevComponents.DotNetBar.ButtonItem();
			this.cmdGotoNextIncompleteEntry = new DevComponents.DotNetBar.ButtonItem();
			this.cmdCalender = new DevComponents.DotNetBar.ButtonItem();
			this.cmdCalenderContainer = new DevComponents.DotNetBar.ControlContainerItem();
			this.cmdCursorVisible = new DevComponents.DotNetBar.ButtonItem();
			this.cmdTooltipsVisible = new DevComponents.DotNetBar.ButtonItem();
			this.cmdNavigator = new DevComponents.DotNetBar.ButtonItem();
			this.cmdCentreMove = new DevComponents.DotNetBar.ButtonX();
			this.cmdBottomMove = new DevComponents.DotNetBar.ButtonX();
			this.cmdRightMove = new DevComponents.DotNetBar.ButtonX();
			this.cmdLeftMove = new DevComponents.DotNetBar.ButtonX();
			this.cmdTopMove = new DevComponents.DotNetBar.ButtonX();
			this.zoomTracker = new System.Windows.Forms.TrackBar();
			((System.ComponentModel.ISupportInitialize)(this.contextMenuBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.zoomTracker)).BeginInit();
			this.SuspendLayout();
			// 
			// superTooltip
			// 
			this.superTooltip.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
			// 
			// contextMenuBar
			// 
			this.contextMenuBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonMenu});
			this.contextMenuBar.Location = new System.Drawing.Point(0, 0);
			this.contextMenuBar.Name = "contextMenuBar";
			this.contextMenuBar.Size = new System.Drawing.Size(35, 29);
			this.contextMenuBar.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2003;
			this.contextMenuBar.TabIndex = 1;
			this.contextMenuBar.TabStop = false;
			this.contextMenuBar.Text = "contextMenuBar1";
			// 
			// buttonMenu
			// 
			this.buttonMenu.AutoExpandOnClick = true;
			this.buttonMenu.ImagePaddingHorizontal = 3;
			this.buttonMenu.Name = "buttonMenu";
			this.buttonMenu.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.cmdGoto,
            this.cmdCursorVisible,
            this.cmdTooltipsVisible,
            this.cmdNavigator});
			// 
			// cmdGoto
			// 
			this.cmdGoto.ImagePaddingHorizontal = 3;
			this.cmdGoto.Name = "cmdGoto";
			this.cmdGoto.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.cmdGotoToday,
            this.cmdGotoStart,
            this.cmdGotoNextHoliday,
            this.cmdGotoNextSickness,
            this.cmdGotoNextIncompleteEntry,
            this.cmdCalender});
			this.cmdGoto.Text = "&Go To";
			// 
			// cmdGotoToday
			// 
			this.cmdGotoToday.ImagePaddingHorizontal = 3;
			this.cmdGotoToday.Name = "cmdGotoToday";
			this.cmdGotoToday.Text = "Go To Today";
			// 
			// cmdGotoStart
			// 
			this.cmdGotoStart.ImagePaddingHorizontal = 3;
			this.cmdGotoStart.Name = "cmdGotoStart";
			this.cmdGotoStart.Text = "Go To Start";
			// 
			// cmdGotoNextHoliday
			// 
			this.cmdGotoNextHoliday.ImagePaddingHorizontal = 3;
			this.cmdGotoNextHoliday.Name = "cmdGotoNextHoliday";
			this.cmdGotoNextHoliday.Text = "Go To Next Holiday";
			// 
			// cmdGotoNextSickness
			// 
			this.cmdGotoNextSickness.ImagePaddingHorizontal = 3;
			this.cmdGotoNextSickness.Name = "cmdGotoNextSickness";
			this.cmdGotoNextSickness.Text = "Go To Next Sickness";
			// 
			// cmdGotoNextIncompleteEntry
			// 
			this.cmdGotoNextIncompleteEntry.ImagePaddingHorizontal = 3;
			this.cmdGotoNextIncompleteEntry.Name = "cmdGotoNextIncompleteEntry";
			this.cmdGotoNextIncompleteEntry.Text = "Go To Next Incomplete Entry";
			// 
			// cmdCalender
			// 
			this.cmdCalender.ImagePaddingHorizontal = 3;
			this.cmdCalender.Name = "cmdCalender";
			this.cmdCalender.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.cmdCalenderContainer});
			this.cmdCalender.Text = "G&et Date ";
			// 
			// cmdCalenderContainer
			// 
			this.cmdCalenderContainer.Control = null;
			this.cmdCalenderContainer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
			this.cmdCalenderContainer.Name = "cmdCalenderContainer";
			this.cmdCalenderContainer.AllowItemResize = true;
			// 
			// cmdCursorVisible
			// 
			this.cmdCursorVisible.BeginGroup = true;
			this.cmdCursorVisible.Checked = true;
			this.cmdCursorVisible.ImagePaddingHorizontal = 3;
			this.cmdCursorVisible.Name = "cmdCursorVisible";
			this.cmdCursorVisible.Text = "Show Mouse Hover &Cursor";
			// 
			// cmdTooltipsVisible
			// 
			this.cmdTooltipsVisible.Checked = true;
			this.cmdTooltipsVisible.ImagePaddingHorizontal = 3;
			this.cmdTooltipsVisible.Name = "cmdTooltipsVisible";
			this.cmdTooltipsVisible.Text = "Show Cell &Tooltips";
			// 
			// cmdNavigator
			// 
			this.cmdNavigator.ImagePaddingHorizontal = 3;
			this.cmdNavigator.Name = "cmdNavigator";
			this.cmdNavigator.Text = "Show &Navigator";
			// 
			// cmdCentreMove
			// 
			this.cmdCentreMove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cmdCentreMove.Image = ((System.Drawing.Image)(resources.GetObject("cmdCentreMove.Image")));
			this.cmdCentreMove.Location = new System.Drawing.Point(87, 84);
			this.cmdCentreMove.Name = "cmdCentreMove";
			this.cmdCentreMove.Size = new System.Drawing.Size(55, 55);
			this.cmdCentreMove.TabIndex = 6;
			// 
			// cmdBottomMove
			// 
			this.cmdBottomMove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cmdBottomMove.Image = ((System.Drawing.Image)(resources.GetObject("cmdBottomMove.Image")));
			this.cmdBottomMove.Location = new System.Drawing.Point(87, 142);
			this.cmdBottomMove.Name = "cmdBottomMove";
			this.cmdBottomMove.Size = new System.Drawing.Size(55, 55);
			this.cmdBottomMove.TabIndex = 5;
			// 
			// cmdRightMove
			// 
			this.cmdRightMove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cmdRightMove.Image = ((System.Drawing.Image)(resources.GetObject("cmdRightMove.Image")));
			this.cmdRightMove.Location = new System.Drawing.Point(145, 84);
			this.cmdRightMove.Name = "cmdRightMove";
			this.cmdRightMove.Size = new System.Drawing.Size(55, 55);
			this.cmdRightMove.TabIndex = 4;
			// 
			// cmdLeftMove
			// 
			this.cmdLeftMove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cmdLeftMove.Image = ((System.Drawing.Image)(resources.GetObject("cmdLeftMove.Image")));
			this.cmdLeftMove.Location = new System.Drawing.Point(31, 84);
			this.cmdLeftMove.Name = "cmdLeftMove";
			this.cmdLeftMove.Size = new System.Drawing.Size(55, 55);
			this.cmdLeftMove.TabIndex = 3;
			// 
			// cmdTopMove
			// 
			this.cmdTopMove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			this.cmdTopMove.Image = ((System.Drawing.Image)(resources.GetObject("cmdTopMove.Image")));
			this.cmdTopMove.Location = new System.Drawing.Point(87, 26);
			this.cmdTopMove.Name = "cmdTopMove";
			this.cmdTopMove.Size = new System.Drawing.Size(55, 55);
			this.cmdTopMove.TabIndex = 2;
			// 
			// zoomTracker
			// 
			this.zoomTracker.Location = new System.Drawing.Point(116, 201);
			this.zoomTracker.Name = "zoomTracker";
			this.zoomTracker.Orientation = System.Windows.Forms.Orientation.Vertical;
			this.zoomTracker.Size = new System.Drawing.Size(69, 64);
			this.zoomTracker.TabIndex = 7;
			this.zoomTracker.TabStop = false;
			this.zoomTracker.TickStyle = System.Windows.Forms.TickStyle.Both;
			// 
			// DisplayControl
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.zoomTracker);
			this.Controls.Add(this.cmdCentreMove);
			this.Controls.Add(this.cmdBottomMove);
			this.Controls.Add(this.cmdRightMove);
			this.Controls.Add(this.cmdLeftMove);
			this.Controls.Add(this.cmdTopMove);
			this.Controls.Add(this.contextMenuBar);
			this.Name = "DisplayControl";
			this.Size = new System.Drawing.Size(200, 263);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DisplayControl_KeyPress);
			((System.ComponentModel.ISupportInitialize)(this.contextMenuBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.zoomTracker)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	
	}
}
