/*
 * Models one person's day on a timeline control. It turns data rows of door access events and
 * timesheet sessions into minute-of-day positions and keeps a summary category for each half of
 * the day. It paints all of this at one of several detail levels into a 16 pixel band. Initialise
 * sets the date, user and default times, and must run before the timesheet update, which rebuilds
 * the session list and then recomputes the summary. Mouse handlers write a shared SelectData
 * holding a display type and a backslash-delimited key string, and the draw methods read those
 * keys to pick which events or sessions to mark in gold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Text;

using DevComponents.DotNetBar;

using log4net;

using Zalleren.Net2.Timeline.Control.Properties;

namespace Zalleren.Net2.Timeline.Control
{
    /// <summary>
    /// One person's day on the timeline: holds that day's door events and timesheet sessions and
    /// draws them in one of several detail levels. Positions are in minutes from midnight, scaled
    /// against MINUTES_IN_DAY per day width.
    /// </summary>
    public class UserDay
    {
        /// <summary>
        /// Used in the shown code only by SearchForType, to log an exception before that method
        /// returns false.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const int DEFAULT_DAY_WIDTH = 18;
        public const int DEFAULT_DAY_HEIGHT = 25;

        /// <summary>
        /// 12 * 120 is 1440, the minutes in a full day; the drawing code scales positions by it.
        /// </summary>
        public const int MINUTES_IN_DAY = 12 * 120;

        public const int EVENT_SIZE = 6;

        public const int SESSION_BOTTOM = 17;
        public const int SESSION_TOP = 8;

        /// <summary>
        /// Category ids for the first and second halves of the day, with -1 meaning none.
        /// ProcessTimesheetSummary sets them, and DrawSummary and GetSummaryDescription read them.
        /// </summary>
        private int _summaryFirst;
        private int _summarySecond;

        /// <summary>
        /// Set by Initialise. A Saturday or Sunday makes an empty summary use the configured
        /// weekend colour instead of white.
        /// </summary>
        private bool _weekendType;
        /// <summary>
        /// True for odd-numbered months, so DrawBackground alternates MonthAColour and MonthBColour
        /// between neighbouring months.
        /// </summary>
        private bool _monthType;

        /// <summary>
        /// Read for the tooltip footer and by DrawIncomplete, which shows no warning icon on
        /// today's date.
        /// </summary>
        private DateTime _date;

        /// <summary>
        /// The update methods replace both lists as a whole rather than editing them. Readers go
        /// through EventList and TimesheetList, which copy them into arrays.
        /// </summary>
        private List<AccessEventData> _eventData;
        private List<TimesheetData> _timesheetData;

        /// <summary>
        /// Assigned only in Initialise. Initialise must run before UpdateDayTimesheetData, because
        /// session durations and the FirstEnd and SecondStart bounds are read from this field.
        /// </summary>
        private DefaultTimes _defaultTimes;

        /// <summary>
        /// Created once and handed out by the SelectData property, so the owner sees the keys and
        /// display type that the mouse handlers set here.
        /// </summary>
        private readonly SelectData _selectData;

        private string _userName;

        public bool MonthType
        {
            get { return _monthType; }
        }

        public SelectData SelectData
        {
            get { return _selectData; }
        }

        /// <summary>
        /// Each read copies the current list into a new array while holding that list's lock.
        /// Writes to the returned array never reach the stored list.
        /// </summary>
        public AccessEventData[] EventList
        {
            get
            {
                AccessEventData[] dataArray;

                lock (_eventData)
                {
                    dataArray = new AccessEventData[_eventData.Count];

                    _eventData.CopyTo(dataArray);
                }

                return dataArray;
            }
        }

        public TimesheetData[] TimesheetList
        {
            get
            {
                TimesheetData[] dataArray;

                lock (_timesheetData)
                {
                    dataArray = new TimesheetData[_timesheetData.Count];

                    _timesheetData.CopyTo(dataArray);
                }

                return dataArray;
            }
        }

        /// <summary>
        /// Both lists start empty, so drawing, tooltips and searches work before any update. The
        /// date and default times stay unset until Initialise runs.
        /// </summary>
        public UserDay()
        {
            _eventData = new List<AccessEventData>();
            _timesheetData = new List<TimesheetData>();

            _userName = string.Empty;
            _selectData = new SelectData();
        }

        public string GetDescription()
        {
            // The resource pattern gets the user name and the short date. GetTooltipInfo uses the
            // result as the tooltip footer.
            return string.Format(Resources.UserDayUser, _userName, _date.ToShortDateString());
        }

        /// <summary>
        /// Shows sessions when the last click selected one, and door events otherwise. The cast
        /// gives the conditional a common array type, and TimesheetData[] converts to it by array
        /// covariance.
        /// </summary>
        public DisplayObjectData[] GetListData()
        {
            return _selectData.DisplayDataType.Equals(DisplayDataType.Timesheet) ? TimesheetList : (DisplayObjectData[])EventList;
        }

        /// <summary>
        /// Returns true when any session of the day matches. Sickness and holiday read boolean
        /// columns from each row, and an incomplete entry means a session at Start or Incomplete
        /// level. A search type not listed returns false. An exception, such as a DBNull in a flag
        /// column failing the unboxing cast, is logged and also gives false.
        /// </summary>
        public bool SearchForType(SearchType type)
        {
            bool retVal = false;

            try
            {
                switch (type)
                {
                    case SearchType.NextSickness:
                        if (TimesheetList.Any(data => (bool)data.DataRow[Fields.Sickness]))
                            retVal = true;
                        break;

                    case SearchType.NextHoliday:
                        if (TimesheetList.Any(data => (bool)data.DataRow[Fields.Holiday]))
                            retVal = true;
                        break;

                    case SearchType.NextIncompleteEntry:
                        if (TimesheetList.Any(data => data.Level == PeriodDataLevel.Start || data.Level == PeriodDataLevel.Incomplete))
                            retVal = true;
                        break;
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e);
            }

            return retVal;
        }

        /// <summary>
        /// Builds the hover text in priority order. First come sessions under the point (any mode
        /// but Light). If none match, events under the point (Detail or Full only). If still empty,
        /// the half-day summary. The return is an empty info for a null font, and null when there
        /// is nothing to show.
        /// </summary>
        public SuperTooltipInfo GetTooltipInfo(Font font, PointF hitPointWithinDay, int width, DrawMode drawMode)
        {
            StringBuilder SB = new StringBuilder();

            SuperTooltipInfo tooltipInfo = new SuperTooltipInfo();

            int rowCount = 0;

            if (font == null)
            {
                // A null font has no height for sizing, so a blank info object comes back here.
                // This differs from the null returned when nothing matched.
                return tooltipInfo;
            }

            if (drawMode != DrawMode.Light)
            {
                foreach (TimesheetData data in TimesheetList)
                {
                    if (data.CompareRect(width).Contains(hitPointWithinDay))
                    {
                        string description = data.GetDescription();

                        tooltipInfo.HeaderText = Language.GetText("PCC026");

                        SB.Append(description);

                        rowCount++;
                    }
                }
            }

            if (SB.Length == 0)
            {
                if (drawMode == DrawMode.Detail || drawMode == DrawMode.Full)
                {
                    foreach (AccessEventData data in EventList)
                    {
                        if (data.CompareRect(width).Contains(hitPointWithinDay))
                        {
                            string description = data.GetDescription();

                            tooltipInfo.HeaderText = Language.GetText("PCC011");

                            SB.Append(description);

                            rowCount++;
                        }
                    }
                }
            }

            // The summary is the fallback text. It is empty when both halves are -1, and then the
            // method returns null.
            if (SB.Length == 0)
                SB.Append(GetSummaryDescription());

            if (SB.Length != 0)
            {
                tooltipInfo.Color = eTooltipColor.Fairfield;
                tooltipInfo.BodyText = SB.ToString();
                tooltipInfo.FooterText = GetDescription();
                // The height allows the matched rows plus four font lines. Two matched sessions
                // with a 13 pixel font give (2 + 4) * 13 = 78 pixels; the summary fallback leaves
                // rowCount at 0, giving four lines.
                tooltipInfo.CustomSize = new Size(230, (rowCount + 4) * font.Height);

                return tooltipInfo;
            }

            return null;
        }

        /// <summary>
        /// Returns true only when the pointer now covers a non-empty set of events that differs
        /// from the stored keys, which tells the caller to repaint. Moving onto empty space leaves
        /// the previous selection in place and returns false.
        /// </summary>
        public bool ProcessMouseMove(PointF hitPointWithinDay, int width, DrawMode drawMode)
        {
            StringBuilder keys = new StringBuilder();
            bool retVal = false;

            // The display type is set to Access only when a new set of event keys is taken.
            if (drawMode == DrawMode.Detail || drawMode == DrawMode.Full)
            {
                PointF point = hitPointWithinDay;

                // An event is hit when the pointer is within 1.75 pixels of its tip; with width
                // 18, an event at 720 minutes has its tip at x = 9, so x between 7.25 and 10.75
                // matches.
                foreach (AccessEventData data in EventList.Select(accessData => new { accessData, tipX = (accessData.TimeMins / (float)MINUTES_IN_DAY) * width }).Where(e => point.X < e.tipX + 1.75f && point.X > e.tipX - 1.75f).Select(e => e.accessData))
                {
                    // Each id is wrapped in backslashes so the Contains checks in the draw code
                    // match whole ids. A key "\12\" is not found inside "\112\", and two events
                    // give keys such as "\5\\7\".
                    keys.Append("\\");
                    keys.Append(data.DataRow[Fields.EventId]);
                    keys.Append("\\");
                }
            }

            // Comparing against the stored keys stops repeated moves over the same events from
            // reporting a change.
            if (keys.ToString().Equals(_selectData.SelectKeys) == false)
            {
                if (keys.Length > 0)
                {
                    retVal = true;

                    _selectData.DisplayDataType = DisplayDataType.Access;
                    _selectData.SelectKeys = keys.ToString();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Clears the selection, then takes the first session whose rectangle holds the point and
        /// stops. Only when no session matched does it collect every event under the point. Light
        /// mode tests neither, so a click there just clears; Medium tests sessions only.
        /// </summary>
        public void ProcessMouseClick(PointF hitPointWithinDay, int width, DrawMode drawMode)
        {
            _selectData.DisplayDataType = DisplayDataType.Access;
            _selectData.SelectKeys = string.Empty;

            if (drawMode != DrawMode.Light)
            {
                foreach (TimesheetData data in TimesheetList)
                {
                    if (data.CompareRect(width).Contains(hitPointWithinDay))
                    {
                        _selectData.DisplayDataType = DisplayDataType.Timesheet;
                        // The key is the session's Start column as text. DrawSessions builds the
                        // same string to find the session it outlines.
                        _selectData.SelectKeys = "\\" + data.DataRow[Fields.Start] + "\\";

                        break;
                    }
                }
            }

            if (_selectData.SelectKeys.Length == 0)
            {
                if (drawMode == DrawMode.Detail || drawMode == DrawMode.Full)
                {
                    foreach (AccessEventData data in EventList)
                    {
                        if (data.CompareRect(width).Contains(hitPointWithinDay))
                        {
                            _selectData.DisplayDataType = DisplayDataType.Access;
                            _selectData.SelectKeys += "\\" + data.DataRow[Fields.EventId] + "\\";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run before UpdateDayTimesheetData. It resets the summary so stale halves from an
        /// earlier date are not drawn.
        /// </summary>
        public void Initialise(DateTime dt, string userName, DefaultTimes defaultTimes)
        {
            _defaultTimes = defaultTimes;

            _date = dt;
            // Tests the low bit of the month number: March (3) gives true and April (4) gives
            // false.
            _monthType = (dt.Month & 1) == 1;
            _userName = userName;

            _weekendType = (dt.DayOfWeek == DayOfWeek.Sunday ? true : dt.DayOfWeek == DayOfWeek.Saturday ? true : false);

            _summaryFirst = -1;
            _summarySecond = -1;
        }

        public void UpdateDayAccessData(List<DataRow> rowList)
        {
            lock (this)
            {
                // Each row becomes an event at its minute of day, with the row kept for ids and
                // descriptions. The unboxing casts need the columns to hold a short and a
                // DateTime; any other type or a null throws and leaves the old list in place.
                List<AccessEventData> eventDataList = rowList.Select(row => new AccessEventData
                {
                    EventTypeId = (short)row[Fields.EventTypeId],
                    TimeMins = GetMinutes((DateTime)row[Fields.EventTime]),
                    DataRow = row
                }).ToList();

                _eventData = eventDataList;
            }
        }

        /// <summary>
        /// Each row becomes a session whose level depends on which of Start and End are present. A
        /// missing end is filled in from the other end using SessionDuration and clamped to the
        /// day. Every branch reads CategoryId, so rows without times still carry a category for the
        /// summary.
        /// </summary>
        public void UpdateDayTimesheetData(List<DataRow> rowList)
        {
            lock (this)
            {
                List<TimesheetData> dataList = new List<TimesheetData>();

                foreach (DataRow row in rowList)
                {
                    TimesheetData data;
                    {
                        bool start = (row.IsNull(Fields.Start) == false);
                        bool end = (row.IsNull(Fields.End) == false);

                        data = new TimesheetData();

                        if (start && end)
                        {
                            data.StartMins = GetMinutes((DateTime)row[Fields.Start]);
                            data.EndMins = GetMinutes((DateTime)row[Fields.End]);

                            data.CategoryId = (int)row[Fields.CategoryId];

                            data.Level = PeriodDataLevel.Complete;
                        }
                        else if (end && (start == false))
                        {
                            data.EndMins = GetMinutes((DateTime)row[Fields.End]);
                            // For example, an end at 00:20 (20 minutes) with a 60 minute duration
                            // gives -40, which is clamped to 0 below.
                            data.StartMins = data.EndMins - _defaultTimes.SessionDuration; 

                            if (data.StartMins < 0)
                            {
                                data.StartMins = 0;
                            }

                            data.Level = PeriodDataLevel.Incomplete;
                            data.CategoryId = (int)row[Fields.CategoryId];
                        }
                        else if (start && (end == false))
                        {
                            data.StartMins = GetMinutes((DateTime)row[Fields.Start]);
                            data.EndMins = data.StartMins + _defaultTimes.SessionDuration;

                            // 1439 is the last minute GetMinutes can return (23:59). A start at
                            // 23:30 (1410) plus 60 gives 1470, which becomes 1439.
                            if (data.EndMins > 1439)
                            {
                                data.EndMins = 1439;
                            }

                            data.Level = PeriodDataLevel.Start;
                            data.CategoryId = (int)row[Fields.CategoryId];
                        }
                        else
                        {
                            // A row with neither time gets a zero-length span. DrawSessions skips
                            // it, but ProcessTimesheetSummary still uses its category.
                            data.Level = PeriodDataLevel.None;

                            data.StartMins = 0;
                            data.EndMins = 0;

                            data.CategoryId = (int)row[Fields.CategoryId];
                        }
                    }

                    data.DataRow = row;

                    dataList.Add(data);
                }

                _timesheetData = dataList;

                // Runs inside the same lock, right after the swap, so the summary always reflects
                // the list just stored.
                ProcessTimesheetSummary();
            }
        }

        /// <summary>
        /// Detail and Full share one drawing path. A mode not listed draws nothing.
        /// </summary>
        public void PaintDay(Graphics dc, PointF origin, int dayWidth, DrawMode drawMode, SelectType selectType)
        {
            switch (drawMode)
            {
                case DrawMode.Detail:
                case DrawMode.Full:
                    DetailDraw(dc, origin, dayWidth, selectType);
                    break;

                case DrawMode.Medium:
                    MediumDraw(dc, origin, dayWidth, selectType);
                    break;

                case DrawMode.Light:
                    LightDraw(dc, origin, dayWidth, selectType);
                    break;
            }
        }

        private static int GetMinutes(DateTime dt)
        {
            // Ignores the date and the seconds, giving 0 to 1439: 13:45:50 gives 825.
            return (dt.Hour * 60) + dt.Minute;
        }

        /// <summary>
        /// Draws in two passes so selected events are painted last, in gold, on top of the others.
        /// Events are skipped in the first pass only when the day is selected and the selection
        /// holds access keys.
        /// </summary>
        private void DrawDoorEvents(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            dc.SmoothingMode = SmoothingMode.AntiAlias;

            bool selected = selectType == SelectType.Selected && _selectData.DisplayDataType == DisplayDataType.Access;

            var dataArray = EventList;

            foreach (AccessEventData data in dataArray)
            {
                if (selected)
                {
                    if (_selectData.SelectKeys.Contains("\\" + data.DataRow[Fields.EventId] + "\\"))
                    {
                        continue;
                    }
                }

                DrawDoorEvent(data, dc, origin, width, false);
            }

            dataArray = EventList;

            foreach (AccessEventData data in dataArray)
            {
                if (selected)
                {
                    if (_selectData.SelectKeys.Contains("\\" + data.DataRow[Fields.EventId] + "\\"))
                    {
                        DrawDoorEvent(data, dc, origin, width, true);
                    }
                }
            }
        }

        private void DrawDoorEvent(AccessEventData data, Graphics dc, PointF origin, int width, bool highlighted)
        {
            dc.SmoothingMode = SmoothingMode.AntiAlias;

            // Minutes are scaled against MINUTES_IN_DAY, so with width 18 an event at 720 minutes
            // lands at x = 9.
            float xPos = (float)(((double)data.TimeMins / MINUTES_IN_DAY) * (double)width);

            // The triangle's tip sits on the band's lower edge (y + 16), and its 16 pixel wide
            // base lies 3 pixels below (48 / 16). It points up at the event's time.
            PointF[] points = new PointF[3];
            {
                points[0] = new PointF(xPos + origin.X, origin.Y + 8f + 8f);
                points[1] = new PointF(xPos + origin.X + 8f, (origin.Y + 8f + 8f) + (48f / 16f));
                points[2] = new PointF(xPos + origin.X - 8f, (origin.Y + 8f + 8f) + (48f / 16f));
            }

            if (highlighted)
            {
                dc.FillPolygon(Brushes.Gold, points);
            }
            else
            {
                // The listed event type ids are filled red; every other id is filled black.
                switch (data.EventTypeId)
                {
                    case 101:
                    case 196:
                    case 98:
                    case 99:
                    case 100:
                        dc.FillPolygon(Brushes.Red, points);
                        break;

                    default:
                        dc.FillPolygon(Brushes.Black, points);
                        break;
                }
            }
        }

        private void DrawBorder(Graphics dc, PointF origin, int width)
        {
            using (Pen myPen = new Pen(Color.LightGray, 1.75f))
            {
                // Traces the 16 pixel band as a closed outline by ending at the starting corner.
                dc.DrawLines(myPen, new[] { new PointF(origin.X, origin.Y), new PointF(origin.X + width, origin.Y), new PointF(origin.X + width, origin.Y + 8f + 8f), new PointF(origin.X, origin.Y + 8f + 8f), new PointF(origin.X, origin.Y) });
            }
        }

        /// <summary>
        /// Fills one rectangle per timed session, in the category's configured colour, and skips
        /// None-level rows. A session from 480 to 1020 minutes at width 18 starts at x = 6 and
        /// spans 6.75 pixels. The outline is gold for the selected session when the day is selected
        /// with timesheet keys, and light gray otherwise.
        /// </summary>
        private void DrawSessions(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            bool selected = selectType == SelectType.Selected && _selectData.DisplayDataType == DisplayDataType.Timesheet;

            TimesheetData[] dataArray = TimesheetList;

            foreach (TimesheetData timesheetData in dataArray)
            {
                if (timesheetData.Level != PeriodDataLevel.None)
                {
                    RectangleF targetRect = new RectangleF();
                    {
                        Color color = Color.FromArgb(EventTimelineControl.SystemConfig.GetTimeCategoryById(timesheetData.CategoryId).ColorARGB);

                        targetRect = new RectangleF(origin.X + ((timesheetData.StartMins / (float)MINUTES_IN_DAY) * width), origin.Y + 0, ((timesheetData.EndMins - timesheetData.StartMins) / (float)MINUTES_IN_DAY) * width, 8 + 8);

                        Brush brush;
                        {
                            // Gradients show which end was filled in. A Start-level session fades
                            // from its colour to white toward the made-up end, and an Incomplete
                            // one fades from white into its colour. Complete sessions are solid.
                            if (timesheetData.Level == PeriodDataLevel.Start)
                            {
                                brush = new LinearGradientBrush(new PointF(targetRect.X, origin.Y), new PointF(targetRect.X + targetRect.Width, origin.Y), color, Color.White);
                            }
                            else if (timesheetData.Level == PeriodDataLevel.Incomplete)
                            {
                                brush = new LinearGradientBrush(new PointF(targetRect.X, origin.Y), new PointF(targetRect.X + targetRect.Width, origin.Y), Color.White, color);
                            }
                            else
                            {
                                brush = new SolidBrush(color);
                            }
                        }

                        dc.FillRectangle(brush, targetRect);

                        if (selected)
                        {
                            if (_selectData.SelectKeys.Contains("\\" + timesheetData.DataRow[Fields.Start] + "\\"))
                            {
                                dc.DrawLines(new Pen(Brushes.Gold, 1.75f), new[] { new PointF(targetRect.X, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y) });
                            }
                            else
                            {
                                dc.DrawLines(new Pen(Brushes.LightGray, 1.75f), new[] { new PointF(targetRect.X, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y) });
                            }
                        }
                        else
                        {
                            dc.DrawLines(new Pen(Brushes.LightGray, 1.75f), new[] { new PointF(targetRect.X, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y), new PointF(targetRect.X + targetRect.Width, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y + targetRect.Height), new PointF(targetRect.X, targetRect.Y) });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// -1 means no category. That day is shown in the weekend colour on Saturday and Sunday,
        /// and in white otherwise. Any other id is looked up in the system configuration.
        /// </summary>
        private Color GetSummaryColour(int categoryId)
        {
            if (categoryId == -1)
            {
                return (_weekendType ? true : false)
                    ? Color.FromArgb(EventTimelineControl.SystemConfig.WeekendColour)
                    : Color.White;
            }

            return Color.FromArgb(EventTimelineControl.SystemConfig.GetTimeCategoryById(categoryId).ColorARGB);
        }

        /// <summary>
        /// Draws the exclamation icon at the top of the band, centred on it, when any session is at
        /// Start or Incomplete level, except on today's date. Integer division sets the offset:
        /// width 18 and a 16 pixel icon put it at origin.X + 9 - 8.
        /// </summary>
        private void DrawIncomplete(Graphics dc, PointF origin, int width)
        {
            bool summaryExists = false;

            TimesheetData[] dataArray = TimesheetList;

            for (int i = 0; i < dataArray.Length; i++)
            {
                TimesheetData timesheetData = dataArray[i];

                if (timesheetData.Level == PeriodDataLevel.Incomplete || timesheetData.Level == PeriodDataLevel.Start)
                {
                    summaryExists = true;
                }
            }

            if (summaryExists && _date.Date.Equals(DateTime.Today) == false)
            {
                var image = Resources.Exclamation;

                dc.DrawIcon(image, (int)(origin.X + width / 2 - image.Width / 2), (int)origin.Y);
            }
        }

        /// <summary>
        /// Fills the band with a vertical gradient from white at the bottom to the first half's
        /// colour at the top. When the two halves differ, it overlays two slanted pieces split on a
        /// diagonal through the centre. That line runs from centre + 14 at the top to centre - 14
        /// at the bottom, so width 100 splits at x + 64 above and x + 36 below.
        /// </summary>
        private void DrawSummary(Graphics dc, PointF origin, int width)
        {
            LinearGradientBrush brushFirst;
            Point firstEndPoint = new Point(0, (int)(origin.Y + 8 + 8));

            {
                Point firstStartPoint = new Point(0, (int)origin.Y);
                brushFirst = new LinearGradientBrush(firstEndPoint, firstStartPoint, Color.White, GetSummaryColour(_summaryFirst));
            }

            dc.FillRectangle(brushFirst, new RectangleF(origin.X, origin.Y, width, 8 + 8));

            if (_summaryFirst != _summarySecond)
            {
                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    PointF[] points =
                    {
                        new PointF(origin.X, origin.Y),
                        new PointF((origin.X + (width / 2)) + 8 + 6, origin.Y),
                        new PointF((origin.X + (width / 2)) - 8 - 6, origin.Y + 8 + 8),
                        new PointF(origin.X, origin.Y + 8 + 8),
                    };

                    graphicsPath.AddPolygon(points);

                    dc.FillPath(brushFirst, graphicsPath);
                }

                LinearGradientBrush brushSecond;

                {
                    Point secondStartPoint = new Point(0, (int)origin.Y);
                    // This brush reuses the first gradient's end points, so both halves shade the
                    // same way, only in the second colour.
                    brushSecond = new LinearGradientBrush(firstEndPoint, secondStartPoint, Color.White, GetSummaryColour(_summarySecond));
                }

                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    PointF[] points =
                    {
                        new PointF((origin.X + (width / 2)) + 8 + 6, origin.Y),
                        new PointF(origin.X + width, origin.Y),
                        new PointF(origin.X + width, (origin.Y + 8) + 8),
                        new PointF((origin.X + (width / 2)) - 8 - 6, (origin.Y + 8) + 8),
                    };

                    graphicsPath.AddPolygon(points);

                    dc.FillPath(brushSecond, graphicsPath);
                }
            }
        }

        /// <summary>
        /// Highlighted days get a vertical gradient from cornflower blue to white, and selected
        /// days solid cornflower blue. Other days alternate between the two month colours by month
        /// parity.
        /// </summary>
        private void DrawBackground(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            Brush brush;

            switch (selectType)
            {
                case SelectType.Highlighted:
                    brush = new LinearGradientBrush(new Point(0, (int)origin.Y), new Point(0, (int)(origin.Y + 8f + 8f)), Color.CornflowerBlue, Color.White);
                    break;

                case SelectType.Selected:
                    brush = Brushes.CornflowerBlue;
                    break;

                default:
                    brush = _monthType ? 
                        new SolidBrush(Color.FromArgb(EventTimelineControl.SystemConfig.MonthAColour)) : 
                        new SolidBrush(Color.FromArgb(EventTimelineControl.SystemConfig.MonthBColour));
                    break;
            }

            // The fill rectangle covers the 16 pixel band of the day.
            RectangleF toFill = new RectangleF(origin.X, origin.Y, width, 8f + 8f);
            dc.FillRectangle(brush, toFill);
        }

        /// <summary>
        /// The lightest level shows only the background, border, half-day summary and warning icon,
        /// with no sessions or events.
        /// </summary>
        private void LightDraw(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            DrawBackground(dc, origin, width, selectType);

            DrawBorder(dc, origin, width);
            DrawSummary(dc, origin, width);
            DrawIncomplete(dc, origin, width);
        }

        /// <summary>
        /// Paints sessions over the summary, and leaves out door events and the warning icon.
        /// </summary>
        private void MediumDraw(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            DrawBackground(dc, origin, width, selectType);

            DrawBorder(dc, origin, width);
            DrawSummary(dc, origin, width);
            DrawSessions(dc, origin, width, selectType);
        }

        /// <summary>
        /// Draws the border after the summary, unlike the other two levels, then events, then
        /// sessions last.
        /// </summary>
        private void DetailDraw(Graphics dc, PointF origin, int width, SelectType selectType)
        {
            DrawBackground(dc, origin, width, selectType);

            DrawSummary(dc, origin, width);
            DrawBorder(dc, origin, width);

            DrawDoorEvents(dc, origin, width, selectType);
            DrawSessions(dc, origin, width, selectType);
        }

        /// <summary>
        /// Walks the sessions in list order. A None-level row fills a half only while it is still
        /// -1. A timed session starting before FirstEnd sets the first half, and one ending after
        /// SecondStart sets the second, so later sessions override earlier ones. With FirstEnd 720
        /// and SecondStart 780, a session from 480 to 1020 in category 3 sets both halves to 3. A
        /// later one from 1050 to 1200 in category 5 changes only the second half to 5.
        /// </summary>
        public void ProcessTimesheetSummary()
        {
            _summaryFirst = -1;
            _summarySecond = -1;

            TimesheetData[] dataArray = TimesheetList;

            for (int i = 0; i < dataArray.Length; i++)
            {
                TimesheetData timesheetData = dataArray[i];

                if (timesheetData.Level == PeriodDataLevel.None)
                {
                    if (_summaryFirst == -1)
                    {
                        _summaryFirst = timesheetData.CategoryId;
                    }

                    if (_summarySecond == -1)
                    {
                        _summarySecond = timesheetData.CategoryId;
                    }
                }

                if (timesheetData.Level != PeriodDataLevel.None && timesheetData.StartMins < _defaultTimes.FirstEnd)
                {
                    _summaryFirst = timesheetData.CategoryId;
                }

                if (timesheetData.Level != PeriodDataLevel.None && timesheetData.EndMins > _defaultTimes.SecondStart)
                {
                    _summarySecond = timesheetData.CategoryId;
                }
            }

            // A category missing from the login's visible list is reset to -1, so it shows as
            // empty and has no summary text.
            if (_summaryFirst != -1)
            {
                if (EventTimelineControl.LoginConfig.VisibleCategories.Contains(_summaryFirst) == false)
                {
                    _summaryFirst = -1;
                }
            }

            if (_summarySecond != -1)
            {
                if (EventTimelineControl.LoginConfig.VisibleCategories.Contains(_summarySecond) == false)
                {
                    _summarySecond = -1;
                }
            }
        }

        /// <summary>
        /// When both halves hold the same category, one resource pattern names it. When they
        /// differ, the pattern for each half that is set is used. Both at -1 gives an empty string,
        /// and GetTooltipInfo then returns null.
        /// </summary>
        public string GetSummaryDescription()
        {
            TimeCategory firstCategory;
            TimeCategory secondCategory;
            string DescriptionSummary = string.Empty;

            if (_summaryFirst == _summarySecond)
            {
                if (_summaryFirst != -1)
                {
                    firstCategory = EventTimelineControl.SystemConfig.GetTimeCategoryById(_summaryFirst);

                    DescriptionSummary = string.Format(Resources.UserDay120, firstCategory.Name);
                }
            }
            else
            {
                if (_summaryFirst != -1)
                {
                    firstCategory = EventTimelineControl.SystemConfig.GetTimeCategoryById(_summaryFirst);

                    DescriptionSummary = string.Format(Resources.UserDay122, firstCategory.Name);
                }

                if (_summarySecond != -1)
                {
                    secondCategory = EventTimelineControl.SystemConfig.GetTimeCategoryById(_summarySecond);

                    DescriptionSummary = string.Format(Resources.UserDay123, secondCategory.Name);
                }
            }

            return DescriptionSummary;
        }
    }
}
