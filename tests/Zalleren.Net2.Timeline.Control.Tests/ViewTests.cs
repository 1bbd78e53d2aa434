using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Zalleren.Net2.Timeline.Control.Tests
{
    /// <summary>
    /// The view controller on a document of 100 users over 61 days, shown 1500 by 140 pixels, as
    /// the control scrolls, centres, zooms and resizes it.
    /// </summary>
    [Collection("timeline")]
    public class ViewTests : IClassFixture<UserDatabase>, IDisposable
    {
        private readonly DataDocument _document;
        private readonly ViewController _view;

        public ViewTests(UserDatabase database)
        {
            database.Users.Clear();
            database.Users.AddRange(Enumerable.Range(1, 100).Select(id => Tuple.Create(id, "User", id.ToString(), 3, 1)));
            DataAccess.Initialise(database.ConnectionString);
            _document = new DataDocument();
            var categories = (Dictionary<int, StaffCategoryInfo>)typeof(DataDocument)
                .GetField("_staffCategories", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_document);
            categories[1] = new StaffCategoryInfo { WorkingDay = 480, ExpectedStart = DateTime.Today.AddHours(9) };
            _document.InitialiseDateRange(DateTime.Today.AddDays(-30), DateTime.Today.AddDays(31), DateTime.Today);
            _document.SetupUsersToDisplay(EventTimelineControl.ALL_DEPARTMENTS_ID, string.Empty);

            _view = new ViewController(_document);
            _view.InitialiseToDefaultState(1500);
            _view.SetDisplaySize(1500, 140);
            _view.SetAbsoluteUserScrollerValue(0);
        }

        public void Dispose()
        {
            _document.Dispose();
        }

        [Fact]
        public void SteppingDownStopsWithTheLastRowAtTheBottom()
        {
            for (int step = 0; step < 200; step++)
            {
                _view.SetSingleUserAdjustment(true);
            }

            Assert.Equal(99, _view.EndRowIndex);
            Assert.Equal(90, _view.StartRowIndex);
        }

        [Fact]
        public void AResizeKeepsTheDayCentredOrZoomedOn()
        {
            _view.SetCentreDay(20);
            _view.SetDisplaySize(1500, 140);
            Assert.Equal(20, _view.GetCentreDay(), 2);

            _view.SetAbsoluteZoomSliderValue(3);
            float centre = _view.GetCentreDay();
            _view.SetDisplaySize(1500, 140);
            Assert.Equal(centre, _view.GetCentreDay(), 2);
        }
    }
}
