/*
 * Holds the shapes of custom-day data: CustomDay is an existing day with a nullable int Id,
 * NewCustomDay is the input for creating one, and CustomDayRename carries only a new name.
 */
using System;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class CustomDay : DataItem<int?>
    {

        public override int? Id { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public bool SendToACU { get; set; }
        public int CustomDayTypeID { get; set; }
        public bool Repeated { get; set; }
    }

    public class NewCustomDay
    {
        /// <summary>
        /// Unlike CustomDay's single Date, a new custom day is given as a Start and End range.
        /// </summary>
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public bool Repeating { get; set; }
    }

    public class CustomDayRename
    {
        public string Name { get; set; }
    }
}
