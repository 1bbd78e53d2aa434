/*
 * Wraps a typed staff-category data set and exposes it as that typed set, as a plain DataSet, and
 * as an ID-to-name dictionary built from its rows.
 */
using System.Collections.Generic;
using System.Data;

namespace Zalleren.Net2.OemClientLibrary
{
    internal class StaffCategories : IStaffCategories, IInternalSet
    {

        private StaffCategoriesSet _staffCategoriesSet;

        public StaffCategories(StaffCategoriesSet newSet)
        {
            _staffCategoriesSet = newSet;
        }

        public StaffCategoriesSet StaffCategoriesDataSource
        {
            get { return _staffCategoriesSet; }
        }

        /// <summary>
        /// Builds a new dictionary on each call, so an empty table yields an empty dictionary.
        /// </summary>
        public Dictionary<int, string> StaffCategoriesDictionary()
        {
            Dictionary<int, string> rDictionary = new Dictionary<int, string>();

            foreach (StaffCategoriesSet.StaffCategoryRow Row in _staffCategoriesSet.StaffCategory.Rows)
            {
                // Add throws ArgumentException if two rows share a StaffCategoryID.
                rDictionary.Add(Row.StaffCategoryID, Row.StaffCategoryName);
            }

            return rDictionary;
        }

        /// <summary>
        /// Returns the same object as StaffCategoriesDataSource, typed as its DataSet base.
        /// </summary>
        public DataSet InternalDataSource
        {
            get { return _staffCategoriesSet; }
        }
    }

}
