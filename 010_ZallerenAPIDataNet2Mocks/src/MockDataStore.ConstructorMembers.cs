using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Members the constructor in MockDataStore.TestData.cs sets or calls that no other piece declares.
    /// </summary>
    public partial class MockDataStore
    {
        internal List<AreaGroup> AreaGroups { get; set; }

        /// <summary>
        /// One image shared by every user that has one.
        /// </summary>
        private ETagResult<ImageData> _mockUserImage;

        /// <summary>
        /// The first day of next month at 08:09:09, taken from the clock when called.
        /// </summary>
        private DateTime getEndOfMonth()
        {
            var nextMonth = DateTime.Now.AddMonths(1);
            return new DateTime(nextMonth.Year, nextMonth.Month, 1, 8, 9, 9);
        }
    }
}
