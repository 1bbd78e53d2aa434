/*
 * Draws a column of user labels, one row per user row of a DataDocument, and maps mouse positions
 * onto those rows. Clicks in the left half raise SelectedUserEvent with the row index. Hovering
 * over the right half starts a 400 ms timer whose tick shows that row's tooltip; when hover
 * tooltips are off in LoginConfig, a click there shows it instead. SetupUsersFromDataDocument
 * fills the row list that painting, hit-testing and SelectUser index into, and the shared
 * ViewController supplies the scroll position they all use.
 */
using DevComponents.DotNetBar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Zalleren.Net2.Timeline.Control
{
	public class LabelControl : UserControl
	{
		public event EventHandler SelectedUserEvent;
		public event EventHandler MouseMoveEvent;

		#region -- Declarations --
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly ViewController _viewControl;
		private readonly DataDocument _dataDocument;
		/// <summary>
		/// List index equals the row index used by painting, clicks and SelectUser.
		/// </summary>
		private List<UserLabel> _labelList;
		/// <summary>
		/// Lets MouseMove ignore events at an unchanged position, so these do not restart the hover
		/// timer.
		/// </summary>
		private Point _lastMousePosition;
		private readonly System.Windows.Forms.Timer _hoverTimer;
		#endregion

		#region -- Constructor, Destructor, Setup --
		public LabelControl(DataDocument dataDocument, ViewController displayInfo)
		{
			// Any exception during setup is logged and swallowed, so the control can be left
			// partly initialised.
			try
			{
				InitializeComponent();

				this.superTooltip.HideTooltip();

				// set view object
				_viewControl = displayInfo;

				// set document
				_dataDocument = dataDocument;

				// create user label array
				_labelList = new List<UserLabel>();

				// set tooltip font
				superTooltip.DefaultFont = new System.Drawing.Font("Tahoma", 8.25F);

				_hoverTimer = new System.Windows.Forms.Timer()
				{
					Interval = 400
				};

				// on timer tick
				_hoverTimer.Tick += new System.EventHandler(_hoverTimer_Tick);
				// Keeps the timer idle until the first mouse move starts it.
				_hoverTimer.Stop();

				DoubleBuffered = true;
				superTooltip.CheckTooltipPosition = false;
				superTooltip.PositionBelowControl = false;

				// bind mouse events
				MouseClick += new MouseEventHandler(LabelControl_MouseClick);
				MouseMove += new MouseEventHandler(LabelControl_MouseMove);
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}
		#endregion

		#region -- Events --
		private void LabelControl_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				// The move is forwarded to subscribers before any hover handling.
				MouseMoveEvent(sender, e);

				// A real move hides any visible tooltip and restarts the countdown, so a tooltip
				// appears only after the pointer rests for 400 ms.
				if (e.Location != _lastMousePosition)
				{
					if (superTooltip.IsTooltipVisible)
					{
						superTooltip.SetSuperTooltip(this, null);
						superTooltip.HideTooltip();
						_hoverTimer.Stop();
					}

					if (EventTimelineControl.LoginConfig.TooltipsVisible)
					{
						_hoverTimer.Stop();
						_hoverTimer.Start();
					}
				}

				_lastMousePosition = e.Location;
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		private void CreateTooltipAtMousePosition()
		{
			try
			{
				// The hit area starts 6 pixels down, matching the white band OnPaint draws across
				// the top.
				Rectangle thisRect = RectangleToScreen(new Rectangle(0, 6, Width, Height - 6));
				if (!thisRect.Contains(MousePosition)) return;

				Point mouseLocation = PointToClient(MousePosition);

				// within the X range
				int userIndex = -1;
				if (mouseLocation.X > Width * 0.5)
				{
					// get row index
					userIndex = (mouseLocation.Y - _viewControl.OffsetY - 6) / 7;
					userIndex += _viewControl.StartRowIndex;

					if (userIndex < 0) return;
					if (userIndex >= _labelList.Count) return;

					SuperTooltipInfo info = _labelList[userIndex].GetTooltipInfo();

					// No Tooltip? Then skip
					if (info == null) return;

					superTooltip.SetSuperTooltip(this, info);
				}
				else
				{
					return;
				}

				superTooltip.ShowTooltip(this);
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		private void _hoverTimer_Tick(object sender, EventArgs e)
		{
			_hoverTimer.Stop();
			CreateTooltipAtMousePosition();
		}
		#endregion

		#region -- Public and protected methods --
		/// <summary>Scroll Bar needed?</summary>
		/// <returns>Scroll Bar needed?</returns>
		public bool IsScrollerRequired()
		{
			// Rows need Count * 7 - 6 pixels; 10 labels need 64, so a 60-pixel control needs a
			// scroller.
			return Height < _labelList.Count * 7 - 6;
		}

		public void SetupUsersFromDataDocument()
		{
			// Replacing the list drops the previous labels and their selection.
			_labelList = new List<UserLabel>();

			foreach (UserRow userRow in _dataDocument.GetUserRows())
			{
				UserLabel userLabel = new UserLabel(userRow.Name, userRow, _dataDocument.BradfordAverage, _dataDocument.BradfordThreshold);
				_labelList.Add(userLabel);
			}
		}

		public void SelectUser(int rowIndex)
		{
			for (int index = 0; index < _labelList.Count; index++)
			{
				// Only the label at rowIndex ends up selected; an out-of-range index clears every
				// selection.
				_labelList[index].SetSelect(index == rowIndex);
			}

			Invalidate();
		}

		#endregion

		private void LabelControl_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				Point mouseLocation = e.Location;
				int userIndex = -1;

				// Clicks inside the top 6-pixel band are ignored.
				if (mouseLocation.Y > 6)
				{
					mouseLocation = e.Location;

					if (mouseLocation.X < Width * 0.5)
					{
						// The row index is only computed when a subscriber exists.
						if (this.SelectedUserEvent != null)
						{
							// get row index
							userIndex = (mouseLocation.Y - _viewControl.OffsetY - 6) / 7;
							userIndex += _viewControl.StartRowIndex;

							if (userIndex < 0) return;
							if (userIndex >= _labelList.Count) return;

							SelectedUserEvent(this, new ValueEventArgs(userIndex));
						}
					}
					else if (!EventTimelineControl.LoginConfig.TooltipsVisible)
					{
						CreateTooltipAtMousePosition();
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		// updates painting of the control
		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// Rows are drawn only when EndRowIndex lies inside the label list; otherwise only
				// the top band is painted.
				if (_viewControl.EndRowIndex < _labelList.Count)
				{
					for (int y = _viewControl.StartRowIndex, indexOffset = 0; y <= _viewControl.EndRowIndex; y++, indexOffset++)
					{
						// With OffsetY 0, the first visible row draws at Y 6 and the second at Y
						// 13.
						float positionY = indexOffset * 7 + _viewControl.OffsetY + 6;

						_labelList[y].Draw(e.Graphics, new PointF(1, positionY), Width);
					}
				}

				// The band is filled last so it covers any row partly scrolled above it.
				e.Graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, Width, 6));
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region -- Component Designer generated code --
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.superTooltip = new DevComponents.DotNetBar.SuperTooltip();
			this.SuspendLayout();
			// 
			// superTooltip
			// 
			this.superTooltip.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAE74FA7E9AC";
			// 
			// LabelControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "LabelControl";
			this.Size = new System.Drawing.Size(80, 10);
			this.ResumeLayout(false);

		}
		private System.ComponentModel.IContainer components = null;
		private DevComponents.DotNetBar.SuperTooltip superTooltip;
		#endregion
	}
}
