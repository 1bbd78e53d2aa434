using System;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Zalleren.Net2.Timeline.Control.Tests
{
    /// <summary>
    /// A day's door event and session as the timeline control paints and hovers a day cell
    /// (UserDay.PaintDay and ProcessMouseMove with the control's day width and the draw mode it
    /// gives): a time of day lies at its share of the whole day's width.
    /// </summary>
    [Collection("timeline")]
    public class DayScaleTests
    {
        private static readonly DateTime Day = new DateTime(2021, 3, 1);
        private const int Category = 91;

        [Fact]
        public void EventsSessionsAndTheHoverPlaceATimeAtItsShareOfTheDay()
        {
            var row = new UserRow();
            row.Initialise(7, "Smith, Ann", Day, Day.AddDays(2), new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = Day.AddHours(8.5) });
            var day = row.GetDayByKey(Day.ToShortDateString());

            var events = new DataTable();
            events.Columns.Add(Fields.EventId, typeof(int));
            events.Columns.Add(Fields.EventTypeId, typeof(short));
            events.Columns.Add(Fields.EventTime, typeof(DateTime));
            events.Rows.Add(1, (short)20, Day.AddHours(9));
            day.UpdateDayAccessData(events.Rows.Cast<DataRow>().ToList());

            var sessions = new DataTable();
            sessions.Columns.Add(Fields.Start, typeof(DateTime));
            sessions.Columns.Add(Fields.End, typeof(DateTime));
            sessions.Columns.Add(Fields.CategoryId, typeof(int));
            sessions.Rows.Add(Day.AddHours(13), Day.AddHours(17), Category);
            day.UpdateDayTimesheetData(sessions.Rows.Cast<DataRow>().ToList());
            EventTimelineControl.SystemConfig.GetTimeCategoryById(Category).ColorARGB = Color.Red.ToArgb();

            // At 240 pixels a day, 09:00 is at x 90 and 13:00 to 17:00 spans 130 to 170.
            const int width = 240;
            var mode = ViewController.DetermineDrawMode(width);
            using (var cells = new Bitmap(2 * width, 25))
            using (var dc = Graphics.FromImage(cells))
            {
                dc.Clear(Color.White);
                day.PaintDay(dc, PointF.Empty, width, mode, SelectType.None);

                Assert.Equal(Color.Black.ToArgb(), cells.GetPixel(90, 18).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), cells.GetPixel(150, 8).ToArgb());
            }
            Assert.True(day.ProcessMouseMove(new PointF(90, 8), width, mode));
        }
    }
}
