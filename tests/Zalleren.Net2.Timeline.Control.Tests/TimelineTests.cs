using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Xunit;
using Zalleren.Net2.Timeline.Control;

namespace Zalleren.Net2.Timeline.Control.Tests
{
    /// <summary>
    /// The control loads its system and login settings as the program does (no database here, so
    /// the defaults), then is disposed, which stops its data thread.
    /// </summary>
    public sealed class TimelineSettings
    {
        public TimelineSettings()
        {
            new EventTimelineControl().Dispose();
        }
    }

    [CollectionDefinition("timeline")]
    public sealed class TimelineCollection : ICollectionFixture<TimelineSettings>
    {
    }

    [Collection("timeline")]
    public class PeriodTests
    {
        private const int Holiday = 3, Sick = 4;
        private static readonly DateTime Day = new DateTime(2021, 3, 1);

        // A staff category of 8 hours from 08:30 with a 30 minute break: 120 minute sessions,
        // first half ends 10:30 (630), second half starts 11:00 (660).
        private static UserDay NewDay()
        {
            var row = new UserRow();
            row.Initialise(7, "Smith, Ann", Day, Day.AddDays(2),
                new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = Day.AddHours(8.5), ExpectedBreak = 1800 });
            return row.GetDayByKey(Day.ToShortDateString());
        }

        private static List<DataRow> Entries(params (string start, string end, int category, bool sick, bool holiday)[] entries)
        {
            var table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("DATE", typeof(DateTime));
            table.Columns.Add("StartTime", typeof(DateTime));
            table.Columns.Add("EndTime", typeof(DateTime));
            table.Columns.Add("CategoryId", typeof(int));
            table.Columns.Add("Sickness", typeof(bool));
            table.Columns.Add("Holiday", typeof(bool));
            foreach (var e in entries)
            {
                table.Rows.Add(7, Day,
                    e.start == null ? (object)DBNull.Value : Day.Add(TimeSpan.Parse(e.start)),
                    e.end == null ? (object)DBNull.Value : Day.Add(TimeSpan.Parse(e.end)),
                    e.category, e.sick, e.holiday);
            }
            return table.Rows.Cast<DataRow>().ToList();
        }

        [Fact]
        public void TimesheetEntriesBecomeTheDaysPeriods()
        {
            var day = NewDay();
            day.UpdateDayTimesheetData(Entries(("09:00", "12:00", 1, false, false)));

            var period = Assert.Single(day.TimesheetList);
            Assert.Equal(PeriodDataLevel.Complete, period.Level);
            Assert.Equal(540, period.StartMins);
            Assert.Equal(720, period.EndMins);
            Assert.Equal(1, period.CategoryId);
        }

        [Theory]
        [InlineData("09:00", null, PeriodDataLevel.Start, 540, 660)]
        [InlineData("23:00", null, PeriodDataLevel.Start, 1380, 1439)]
        [InlineData(null, "17:00", PeriodDataLevel.Incomplete, 900, 1020)]
        [InlineData(null, "01:00", PeriodDataLevel.Incomplete, 0, 60)]
        [InlineData(null, null, PeriodDataLevel.None, 0, 0)]
        public void AMissingTimeIsFilledWithOneSessionClampedToTheDay(string start, string end, PeriodDataLevel level, int startMins, int endMins)
        {
            var day = NewDay();
            day.UpdateDayTimesheetData(Entries((start, end, 1, false, false)));

            var period = Assert.Single(day.TimesheetList);
            Assert.Equal(level, period.Level);
            Assert.Equal(startMins, period.StartMins);
            Assert.Equal(endMins, period.EndMins);
        }

        [Fact]
        public void TheHalfDaySummaryFollowsTheSessionsAndTheVisibleCategories()
        {
            var visible = EventTimelineControl.LoginConfig.VisibleCategories;
            visible.Clear();
            visible.AddRange(new[] { Holiday, Sick });

            // A whole-day holiday fills both halves: one text for the day.
            var day = NewDay();
            day.UpdateDayTimesheetData(Entries((null, null, Holiday, false, true)));
            Assert.Equal("UserDay120", day.GetSummaryDescription());

            // A sickness session running past 11:00 takes the second half only.
            day.UpdateDayTimesheetData(Entries((null, null, Holiday, false, true), ("12:00", "15:00", Sick, true, false)));
            Assert.Equal("UserDay123", day.GetSummaryDescription());

            // A session ending before 11:00 takes the first half only.
            day.UpdateDayTimesheetData(Entries(("08:30", "10:00", Sick, true, false)));
            Assert.Equal("UserDay122", day.GetSummaryDescription());

            // A category filtered out of view leaves no summary.
            visible.Remove(Sick);
            day.ProcessTimesheetSummary();
            Assert.Equal(string.Empty, day.GetSummaryDescription());
        }

        [Fact]
        public void GotoSearchesMatchTheDaysEntries()
        {
            var day = NewDay();
            day.UpdateDayTimesheetData(Entries(("09:00", "12:00", Sick, true, false)));
            Assert.True(day.SearchForType(SearchType.Sickness));
            Assert.False(day.SearchForType(SearchType.Holiday));
            Assert.False(day.SearchForType(SearchType.IncompleteEntry));

            day.UpdateDayTimesheetData(Entries(("09:00", null, 1, false, false)));
            Assert.True(day.SearchForType(SearchType.IncompleteEntry));
        }

        [Fact]
        public void AClickedSessionStaysSelectedWhenThePointerMovesOffIt()
        {
            var day = NewDay();
            day.UpdateDayTimesheetData(Entries(("09:00", "12:00", 1, false, false)));

            // At 240 pixels a day, 10:00 is at x 100 and nothing lies at x 200.
            day.ProcessMouseClick(new PointF(100, 8), 240, DrawMode.Detail);
            Assert.False(day.ProcessMouseMove(new PointF(200, 8), 240, DrawMode.Detail));

            Assert.Equal(DisplayDataType.Timesheet, day.SelectData.DisplayDataType);
        }
    }

    public class QuerySchedulerTests
    {
        private static List<UserRow> Users(int count, DateTime start, DateTime end)
        {
            return Enumerable.Range(1, count).Select(id =>
            {
                var row = new UserRow();
                row.Initialise(id, "User " + id, start, end, new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = start.AddHours(9) });
                return row;
            }).ToList();
        }

        [Fact]
        public void TheViewIsLoadedFirstSummariesThenTimesheetsThenAccessIn20DayBlocks()
        {
            var start = DateTime.Today.AddDays(-30);
            var end = DateTime.Today.AddDays(30);
            var scheduler = new QueryScheduler();
            scheduler.Initialise(Users(12, start, end), start, end);
            // In view: the first 20-day block of the first 10 users.
            scheduler.UpdateCurrentLocation(0, 0, 30, 15);

            var summary = scheduler.GetNextQuery();
            Assert.Equal(QueryType.SummaryData, summary.QueryType);
            Assert.Equal("1,2,3,4,5,6,7,8,9,10", summary.UserIdList);

            var timesheet = scheduler.GetNextQuery();
            Assert.Equal(QueryType.TimesheetData, timesheet.QueryType);
            Assert.Equal(start, timesheet.StartTime);
            Assert.Equal(start.AddDays(20), timesheet.EndTime);
            Assert.True(timesheet.IsVisible && timesheet.ShowMessage);

            var access = scheduler.GetNextQuery();
            Assert.Equal(QueryType.AccessData, access.QueryType);
            Assert.Equal(start, access.StartTime);

            // Nothing visible is left: the rest of the range is background work, shown silently.
            Assert.Equal(100, scheduler.GetDisplayDataPercentComplete(true));
            var background = scheduler.GetNextQuery();
            Assert.False(background.ShowMessage);
        }

        [Fact]
        public void BlocksMoreThanAYearOldGetNoAccessQuery()
        {
            var start = DateTime.Today.AddYears(-2);
            var end = start.AddDays(20);
            var scheduler = new QueryScheduler();
            scheduler.Initialise(Users(1, start, end), start, end);
            scheduler.UpdateCurrentLocation(0, 0, 30, 30);

            Assert.Equal(QueryType.SummaryData, scheduler.GetNextQuery().QueryType);
            Assert.Equal(QueryType.TimesheetData, scheduler.GetNextQuery().QueryType);
            Assert.False(scheduler.HasMissingHighPriorityData(true));
            Assert.Null(scheduler.GetNextQuery());
        }

        [Fact]
        public void BackgroundLoadingGoesOnPastABlockTooOldForAccess()
        {
            var start = DateTime.Today.AddYears(-2);
            var end = start.AddDays(20);
            var scheduler = new QueryScheduler();
            scheduler.Initialise(Users(20, start, end), start, end);
            // In view: the first 10 users only; users 11 to 20 are background work.
            scheduler.UpdateCurrentLocation(0, 0, 30, 3);

            Assert.Equal(QueryType.SummaryData, scheduler.GetNextQuery().QueryType);
            Assert.Equal(QueryType.TimesheetData, scheduler.GetNextQuery().QueryType);

            var background = scheduler.GetNextQuery();
            Assert.NotNull(background);
            Assert.Equal(QueryType.TimesheetData, background.QueryType);
            Assert.Equal("11,12,13,14,15,16,17,18,19,20", background.UserIdList);
        }
    }

    public class UserLabelTests
    {
        [Fact]
        public void TheTooltipPutsEachFigureOnItsOwnLine()
        {
            var row = new UserRow { BradfordFactor = 3, HolidayAllowance = 20, HolidayTaken = 5 };

            string body = new UserLabel("Smith, Ann", row, 1.5f, 50).GetTooltipInfo().BodyText;

            // No text table is shipped, so each label is its id.
            Assert.Equal(new[] { "751: 20", "752: 1.50", "753: 50.00", "754: 5", "755: 15\t\t756: 3.00", "757" }, body.Split('\n'));
        }
    }
}
