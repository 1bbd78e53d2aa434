/*
 * Wraps a typed dataset of timesheet categories and exposes it two ways: as the typed set, and as
 * a plain DataSet through the internal-set interface. On request it turns the category table into
 * an ID-to-name dictionary, rebuilt from the current rows on each call.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Provides access to the timesheet category data.
    /// </summary>
    internal class TimesheetCategories : ITimesheetCategories, IInternalSet
    {
        private TimesheetCategoriesSet _timesheetCategoriesSet;

        public TimesheetCategories(TimesheetCategoriesSet newSet)
        {
            _timesheetCategoriesSet = newSet;
        }

        public TimesheetCategoriesSet TimesheetCategoriesDataSource
        {
            get
            {
                return _timesheetCategoriesSet;
            }
        }

        /// <summary>
        /// gets a dictionary of timesheet categories.
        /// </summary>
        public Dictionary<int, string> TimesheetCategoriesDictionary()
        {
            Dictionary<int, string> returnDictionary = new Dictionary<int, string>();

            foreach (TimesheetCategoriesSet.TimesheetCategoryRow timesheetCategoriesRow in _timesheetCategoriesSet.TimesheetCategory.Rows)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so every CategoryID
                // in the table must be unique.
                returnDictionary.Add(timesheetCategoriesRow.CategoryID, timesheetCategoriesRow.Name);
            }

            return returnDictionary;
        }

        #region IInternalSet Members
        /// <summary>
        /// Returns the same instance as TimesheetCategoriesDataSource, typed only as the base
        /// DataSet.
        /// </summary>
        public System.Data.DataSet InternalDataSource
        {
        get
            {
                return _timesheetCategoriesSet;
            }
        }
        #endregion
    }
}
