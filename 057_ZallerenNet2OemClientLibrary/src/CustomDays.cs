/*
 * Wraps a typed CustomDaysSet, exposing rows of its CustomDays table as read-only views and the
 * same set as a plain DataSet.
 */
using System.Data;
using System.Linq;
namespace Zalleren.Net2.OemClientLibrary
{
    internal class CustomDays : ICustomDays, IInternalSet
    {
        public CustomDays(CustomDaysSet newSet)
        {
            CustomDaysDataSource = newSet;
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<ICustomDaysView> CustomDaysList()
        {
            // Builds a new array on each call, with one CustomDaysView per row in table order; an
            // empty table yields an empty collection.
            var returnValue = new ICustomDaysView[CustomDaysDataSource.CustomDays.Rows.Count];
            for (var i = 0; i < CustomDaysDataSource.CustomDays.Rows.Count; i++)
            {
                returnValue[i] = new CustomDaysView((CustomDaysSet.CustomDaysRow)CustomDaysDataSource.CustomDays.Rows[i]);
            }
            return new System.Collections.ObjectModel.ReadOnlyCollection<ICustomDaysView>(returnValue.ToList());
        }
        public CustomDaysSet CustomDaysDataSource { get; private set; }
        /// <summary>
        /// Same object as CustomDaysDataSource, seen as a DataSet.
        /// </summary>
        public DataSet InternalDataSource => CustomDaysDataSource;
    }
}
