/*
 * A white panel that draws one UserDay: a calibration strip across the top 16 pixels and the day
 * itself from y = 16 down. Mouse moves and left clicks are shifted up by that same 16 pixels into
 * day-row coordinates and handed to the active UserDay, which gets the control width and a draw
 * mode derived from it. The day's answer is passed on to listeners through ActiveDayRefreshEvent.
 * Until SetActiveDay supplies a day, painting and mouse handling do nothing beyond the base
 * control. Exceptions in the constructor and handlers are logged and swallowed.
 */
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;

namespace Zalleren.Net2.Timeline.Control
{
	/// <summary>
	/// The control used to display timelines for a user.
	/// </summary>
	public class DayDetailDisplayControl : System.Windows.Forms.UserControl
	{
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private System.ComponentModel.IContainer components = null;
		private UserDay _activeUserDay = null;
		/// <summary>
		/// Cached draw mode used by clicks and painting; it stays Normal until the first
		/// SizeChanged recomputes it from the width.
		/// </summary>
		private DrawMode _drawMode = DrawMode.Normal;
		public event EventHandler ActiveDayRefreshEvent;
		public event EventHandler MouseMoveEvent;

		public DayDetailDisplayControl()
		{
			try
			{
				//This call is required by the Windows.Forms Designer.
				InitializeComponent();
				this.SizeChanged += new EventHandler(DayDetail_displayControl_SizeChanged);
				this.MouseClick += new System.Windows.Forms.MouseEventHandler(DayDetailDisplayControl_MouseClick);
                this.MouseMove += new System.Windows.Forms.MouseEventHandler(DayDetailDisplayControl_MouseMove);
                // Double buffering keeps the frequent repaints from flickering.
                this.DoubleBuffered = true;
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		public void SetActiveDay(UserDay day)
		{
			// Null is accepted; it blanks the day area on the next paint.
			_activeUserDay = day;
			this.Invalidate();
		}

		private void DayDetailDisplayControl_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
                // Listeners are told about every move before the hover test runs, even when no day
                // is set.
                if (null != MouseMoveEvent)
                    MouseMoveEvent(sender, e);

                // The day row is painted at y = 16, so a mouse at y = 20 is y = 4 within that row.
                Point point = new Point(e.X, e.Y - 16);
   
                // Hover takes the draw mode fresh from the current width, whereas clicks use the
                // cached _drawMode.
                DrawMode drawMode = ViewController.DetermineDrawMode(this.Width);
                if (_activeUserDay != null)
                {
                    // The refresh event is raised only when the day reports a change; the control
                    // does not invalidate itself here.
                    if (_activeUserDay.ProcessMouseMove(point, this.Width, drawMode))
                    {
                        //invalidate if mouse hovers over a clickable-ltem, 'underlines' item to show it is now clickable
                        if (null != ActiveDayRefreshEvent)
                            ActiveDayRefreshEvent(_activeUserDay, new System.EventArgs());
                    }
                }
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

		private void DayDetailDisplayControl_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				Point point = new Point(e.X, e.Y - 16);
                // Only left clicks are processed.
                if (e.Button != System.Windows.Forms.MouseButtons.Left)
                    return;

                if (_activeUserDay != null)
				{
					// Unlike hovering, a click raises the refresh event whatever the day does with
					// it.
					_activeUserDay.ProcessMouseClick(point, this.Width, _drawMode);
                    if (null != ActiveDayRefreshEvent)
                        ActiveDayRefreshEvent(_activeUserDay, new System.EventArgs());
                }
            }
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}


		private void DayDetail_displayControl_SizeChanged(object sender, EventArgs e)
		{
			try
			{
				// Draw mode depends on width alone, so it is recomputed and the control repainted
				// on every resize.
				_drawMode = ViewController.DetermineDrawMode(this.Width);
				this.Invalidate();
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// DayDetailDisplayControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Name = "DayDetailDisplayControl";
			this.Size = new System.Drawing.Size(1104, 90);

		}
		#endregion
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				base.OnPaint (e);
				if (_activeUserDay != null)
				{

					//Top Row
					TimeRow.DrawBackground(e.Graphics, new PointF(0, 0), _activeUserDay.MonthType, this.Width, this.Height);
					// The calibration marks follow the same draw mode as the day below, so both
					// rows line up.
					TimeRow.DrawCalibration(e.Graphics, 2f, 8f, this.Width, _drawMode);

					//Second Row
					_activeUserDay.PaintDay(e.Graphics, new PointF(0, 16), this.Width, _drawMode, SelectType.ProcessSelected);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}
		}

    }
}
