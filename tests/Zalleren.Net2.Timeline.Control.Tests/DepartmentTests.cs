using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Zalleren.Net2.Timeline.Control.Tests
{
    /// <summary>
    /// The department selector as the program starts it: the control is built on the database
    /// stand-in, given its date range, and its selector then loads the users of the entry chosen.
    /// </summary>
    [Collection("timeline")]
    public class DepartmentTests : IClassFixture<UserDatabase>
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly UserDatabase _database;

        public DepartmentTests(UserDatabase database)
        {
            _database = database;
            _database.Users.Clear();
            _database.Users.Add(Tuple.Create(7, "Smith", "Ann", 3, 1));
            _database.Users.Add(Tuple.Create(8, "Jones", "Bob", 5, 1));
        }

        [Fact]
        public void AllDepartmentsShowsTheUsersOfEveryDepartmentAndADepartmentOnlyItsOwn()
        {
            DataAccess.Initialise(_database.ConnectionString);
            using (var control = new EventTimelineControl())
            {
                var document = (DataDocument)typeof(EventTimelineControl).GetField("_dataDocument", Private).GetValue(control);
                var categories = (Dictionary<int, StaffCategoryInfo>)typeof(DataDocument).GetField("_staffCategories", Private).GetValue(document);
                categories[1] = new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = DateTime.Today.AddHours(9) };

                control.InitialiseDateRange(DateTime.Today, 10, 10);
                // No departments are listed by the stand-in: the selector holds and selects "All
                // departments" only.
                control.SetupDepartmentSelector();
                Assert.Equal(new[] { "Smith, Ann", "Jones, Bob" }, document.GetUserRows().ConvertAll(u => u.Name));

                control.SetUsersToDisplay(5, string.Empty);
                Assert.Equal("Jones, Bob", Assert.Single(document.GetUserRows()).Name);
            }
        }

        [Fact]
        public void TheRowsLoadedFirstAreThoseTheViewHoldsOnItsHeight()
        {
            _database.Users.Clear();
            _database.Users.AddRange(Enumerable.Range(1, 100).Select(id => Tuple.Create(id, "User", id.ToString(), 3, 1)));
            DataAccess.Initialise(_database.ConnectionString);
            var document = new DataDocument();
            // Its data thread is stopped, so the queries planned stay in its scheduler.
            document.Dispose();
            Thread.Sleep(200);
            var categories = (Dictionary<int, StaffCategoryInfo>)typeof(DataDocument).GetField("_staffCategories", Private).GetValue(document);
            categories[1] = new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = DateTime.Today.AddHours(9) };
            document.InitialiseDateRange(DateTime.Today.AddDays(-30), DateTime.Today.AddDays(30), DateTime.Today);
            document.SetupUsersToDisplay(EventTimelineControl.ALL_DEPARTMENTS_ID, string.Empty);

            // A view 1500 pixels wide and 140 high at the first row holds users 1 to 10.
            var view = new ViewController(document);
            view.InitialiseToDefaultState(1500);
            view.SetDisplaySize(1500, 140);
            view.SetAbsoluteUserScrollerValue(0);

            var scheduler = (QueryScheduler)typeof(DataDocument).GetField("_queryScheduler", Private).GetValue(document);
            Assert.Equal("1,2,3,4,5,6,7,8,9,10", scheduler.GetNextQuery().UserIdList);
            Assert.Equal(QueryType.TimesheetData, scheduler.GetNextQuery().QueryType);
        }
    }
}
