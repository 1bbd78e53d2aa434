using System.Collections.Generic;
using System.Linq;

namespace Zalleren.Net2.OemClientLibrary
{
    /// <summary>
    /// Wraps a report groups data set and exposes it both as a lookup and as a raw read-only data
    /// set.
    /// </summary>
    internal class ReportGroups : IReportGroups, IInternalSet
    {
        public ReportGroups(ReportGroupsSet newSet)
        {
            ReportGroupsDataSource = newSet;
        }

        public ReportGroupsSet ReportGroupsDataSource { get; private set; }

        /// <summary>
        /// Builds a new dictionary on every call, keyed by report group number; ToDictionary throws
        /// if two rows share the same ID, and an empty table gives an empty dictionary.
        /// </summary>
        public Dictionary<int, string> ReportGroupsDictionary()
        {
            return ReportGroupsDataSource.ReportGroup.Rows.Cast<ReportGroupsSet.ReportGroupRow>().ToDictionary(reportGroupsItem => reportGroupsItem.ReportGroupID, reportGroupsItem => reportGroupsItem.Name);
        }

        #region Implementation of IInternalSet

        /// <summary>
        /// Gets the <see cref="T:System.Data.DataSet"/> that is internally used by a <see cref="T:Zalleren.Net2.OemClientLibrary.ISet`1"/> for storing and handling objects of type T.<br/>
        /// <para>This method should be avoided if at all possible e.g. use of support IApplicationSyncronise.GetAdhocChanges() method or client must implement its own synchronisation handling.</para>
        /// <para>This method only gets the underlying DataSet for use if you are mixing in typed and untyped features e.g. using tableAdapters directly (for when individual objects are not fast enough).</para>
        /// <para>WARNING: YOU MUST ONLY USE THIS METHOD THE SETS INTERNAL DATASET FOR READING ONLY e.g. filling a adapter.<br/>
        /// Under no circumstances should you make any changes to the set data or use set modify any of the properties or configuration of the inner dataset. If you do you will cause unpredictable behaviour!</para>
        /// </summary>
        /// <value>The internal data source.</value>
        public System.Data.DataSet InternalDataSource
        {
            // Returns the same data set instance held by this view, not a copy, so any change made
            // through it alters the groups this view reports.
            get { return ReportGroupsDataSource; }
        }

        #endregion
    }
}
