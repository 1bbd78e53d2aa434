/*
 * Paints the timeline's header strip. For each visible day, from the view controller's
 * StartDayIndex to its EndDayIndex, it fills a thin band whose colour alternates between odd and
 * even months and writes a date label. In medium and detail modes it also draws a half-hour tick
 * ruler across the day. Initialise must run first to supply the start date and controller, and
 * PaintRange then dispatches on the controller's current draw mode. Each routine places day i at
 * OffsetX plus (i - StartDayIndex) * DayWidth by adding DayWidth to a running offset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// Draw class that is used to draw the calibration time row, it will also
    /// draw the date when the timeline changes to day view mode.
    /// </summary>
    public class TimeRow
    {
        public const int DEFAULT_TIME_HEIGHT = 50;
        public const int Y_POS_DAY_TOP = 32;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Day index 0; day i is _startDate.AddDays(i).
        /// </summary>
        private System.DateTime _startDate;

        private ViewController _viewControl;

        /// <summary>
        /// Must be called before PaintRange; until then _viewControl is null and PaintRange draws
        /// nothing.
        /// </summary>
        public void Initialise(ViewController viewInfo, System.DateTime startDate)
        {
            _startDate = startDate;
            _viewControl = viewInfo;
        }

        public void PaintRange(Graphics dc)
        {
            if (dc == null) return;

            try
            {
                if (_viewControl != null)
                {
                    var drawMode = _viewControl.CurrentDrawMode;

                    // Any mode not listed here leaves the row unpainted.
                    switch (drawMode)
                    {
                        case DrawMode.Light:
                            LightDraw(dc);
                            break;

                        case DrawMode.Medium:
                            MediumDraw(dc);
                            break;

                        case DrawMode.Detail:
                        case DrawMode.Full:
                            DetailDraw(dc);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any drawing failure reaches the caller wrapped, with the original exception as
                // the inner one.
                throw new Exception(@"TimeRow.PaintRange", e);
            }
        }

        /// <summary>
        /// A true monthType fills with MonthAColour and false fills with MonthBColour. Callers pass
        /// true for odd months, so neighbouring months alternate colours. The brush is disposed
        /// right after the fill.
        /// </summary>
        public static void DrawBackground(Graphics dc, PointF p, Boolean monthType, Int32 width, Int32 height)
        {
            if (dc == null) return;

            // Get the background colour depending on the type of 
            // month that it is.
            var rectBackground = monthType ?
                new SolidBrush(Color.FromArgb(EventTimelineControl.SystemConfig.MonthAColour)) :
                new SolidBrush(Color.FromArgb(EventTimelineControl.SystemConfig.MonthBColour));
            
            dc.FillRectangle(rectBackground, new RectangleF(p, new SizeF(width, height)));
            rectBackground.Dispose();
        }

        public static void DrawCalibration(Graphics dc,
                                           float xOffset,
                                           float yOffset,
                                           Int32 width,
                                           DrawMode drawMode)
        {
            string strTime;
            // Splits the day into 48 half-hour steps; for a width of 96 each step is 2 pixels.
            var heightDivWith = width / 48.0f;

            if (dc == null) return;

            try
            {
                // Runs to 48 inclusive so that both edges of the day get a tick; i / 2 is the
                // hour.
                for (var i = 0; i <= 48; i++)
                {
                    // y is the tick's top offset and every tick ends at yOffset + 48, so a smaller
                    // y draws a longer tick; y left at 0 draws none.
                    int y = 0;

                    strTime = String.Empty;

                    if (i == 0)
                    {
                        // Day-edge ticks run from 48 down to 60, below the base of the other
                        // ticks. Only the start edge is labelled "0", and only in the Minutes,
                        // Hours and HalfHours modes.
                        y = 60;

                        switch (drawMode)
                        {
                            case DrawMode.Minutes:
                            case DrawMode.Hours:
                            case DrawMode.HalfHours:
                                strTime = string.Format("{0}", 0);
                                break;
                        }
                    }
                    else if (i == 48)
                    {
                        y = 60;
                    }
                    else if (i % 6 == 0)
                    {
                        switch (drawMode)
                        {
                            case DrawMode.Minutes:
                            case DrawMode.Hours:
                            case DrawMode.HalfHours:
                                y = 35;
                                strTime = string.Format("{0}", i / 2);
                                break;
                        }
                    }
                    else if (i % 2 == 0)
                    {
                        switch (drawMode)
                        {
                            case DrawMode.Hours:
                                y = 48;
                                break;

                            case DrawMode.HalfHours:
                                y = 48;
                                strTime = string.Format("{0}", i / 2);
                                break;
                        }
                    }
                    else
                    {
                        // Odd steps are half hours. Only HalfHours marks them, with the longest
                        // tick, from 13 to 48.
                        y = (drawMode == DrawMode.HalfHours) ? 13 : 0;
                    }

                    float x = xOffset + i * heightDivWith;

                    if (y != 0)
                    {
                        PointF pStart = new PointF(x, yOffset + y),
                            pEnd = new PointF(x, yOffset + 48);
                        dc.DrawLine(Pens.Black, pStart, pEnd);
                    }

                    if (!String.IsNullOrEmpty(strTime))
                    {
                        // The label sits 11 pixels right of its tick, at yOffset + 13.
                        dc.DrawString(strTime, new Font("Arial", 15), Brushes.Black, x + 11, yOffset + 20 - 7);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, unlike PaintRange, which rethrows, so the
                // caller carries on painting the following days.
                _logger.Error(e);
            }
        }

        /// <summary>
        /// For each visible day this fills the month band at y 2 with height 6 and writes the full
        /// date at y 21. It then overlays the ruler, which gets its labels only when the current
        /// mode is one of those DrawCalibration names.
        /// </summary>
        private void MediumDraw(Graphics dc)
        {
            PointF position = default(PointF);
            string dayText = default(string);
            Int32 width = 0;

            for (Int32 i = _viewControl.StartDayIndex; i <= _viewControl.EndDayIndex; i++)
            {
                DateTime day = _startDate.AddDays(i);

                position = new PointF(_viewControl.OffsetX + width, 2);

                // The low bit tests for an odd month: January (1) gives true and February (2)
                // gives false.
                DrawBackground(dc, position, ((day.Month & 1) == 1), _viewControl.DayWidth, 6);

                position = new PointF(_viewControl.OffsetX + width, 21);

                // The "{0}" format uses DateTime's default current-culture text, which includes
                // the time.
                dayText = String.Format("{0}", day);

                dc.DrawString(dayText, new Font("Arial", 8), Brushes.Black, position);

                DrawCalibration(dc, _viewControl.OffsetX + width, 2, _viewControl.DayWidth, _viewControl.CurrentDrawMode);

                width = width + _viewControl.DayWidth;
            }
        }

        /// <summary>
        /// Labels each day with only its day-of-month number, then adds a full date label at each
        /// month start found in the range.
        /// </summary>
        private void LightDraw(Graphics dc)
        {
            PointF position = default(PointF);
            Int32 width = 0;

            var monthChange = new List<int>();

            // Draw each visible day and determine if any months 
            // change within the range, if so then store them.
            for (var i = _viewControl.StartDayIndex; i <= _viewControl.EndDayIndex; i++, width += _viewControl.DayWidth)
            {
                var day = _startDate.AddDays(i);

                position = new PointF(_viewControl.OffsetX + width, 2);

                DrawBackground(dc, position, ((day.Month & 1) == 1), _viewControl.DayWidth, 6);

                position = new PointF(_viewControl.OffsetX + width, 21);

                dc.DrawString(day.Day.ToString(), new Font("Arial", 8), Brushes.Black, position);

                // Records the index of each first-of-month so that it can be labelled after all
                // the days are drawn.
                if (day.Day == 1)
                    monthChange.Add(i);
            }

            // Now draw the date at each month change.
            foreach (var monthIndex in monthChange)
            {
                var day = _startDate.AddDays(monthIndex);
                // Puts the month label two day-columns left of the first of the month. For
                // StartDayIndex 10, monthIndex 15 and DayWidth 20 this gives (15 - 10 - 2) * 20 =
                // 60. A month starting within the first two visible days yields a negative offset,
                // left of OffsetX.
                var dayWidth = (Int32)((monthIndex - _viewControl.StartDayIndex - 2) * _viewControl.DayWidth);
                position = new PointF(_viewControl.OffsetX + dayWidth, 7);
                dc.DrawString(String.Format("{0}", day), new Font("Arial", 8), Brushes.Black, position);
            }
        }

        /// <summary>
        /// Same layout as MediumDraw but with Verdana labels; PaintRange uses it for both Detail
        /// and Full.
        /// </summary>
        private void DetailDraw(Graphics dc)
        {
            PointF position = default(PointF);
            string dayText = default(string);
            Int32 width = 0;

            for (Int32 i = _viewControl.StartDayIndex; i <= _viewControl.EndDayIndex; i++)
            {
                DateTime day = _startDate.AddDays(i);

                position = new PointF(_viewControl.OffsetX + width, 2);

                DrawBackground(dc, position, ((day.Month & 1) == 1), _viewControl.DayWidth, 6);

                position = new PointF(_viewControl.OffsetX + width, 21);

                dayText = String.Format("{0}", day);

                dc.DrawString(dayText, new Font("Verdana", 8), Brushes.Black, position);

                DrawCalibration(dc, _viewControl.OffsetX + width, 2, _viewControl.DayWidth, _viewControl.CurrentDrawMode);

                width = width + _viewControl.DayWidth;
            }
        }
    }
}
