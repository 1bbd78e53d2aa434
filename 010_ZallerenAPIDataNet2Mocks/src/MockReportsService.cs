using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Mock 'Reports' data service
    /// </summary>
    public class MockReportsService : MockService, IReportsService
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="MockReportsService"/> class.
        /// </summary>
        /// <param name="datastore">The datastore containing data related to this service</param>
        public MockReportsService(MockDataStore datastore) : base(datastore) { }

        /// <summary>
        /// Asynchronously gets a collection containing all reports or report groups
        /// </summary>
        /// <returns>A <see cref="Task"/> containing all reports or report groups</returns>
        public async Task<IEnumerable<Report>> GetAllAsync()
        {
            // A group Id of 0 selects the entries at the top level.
            return await GetAllAsync(0);
        }

        /// <summary>
        /// Asynchronously gets a collection containing all reports or report groups within a specific group
        /// </summary>
        /// <param name="groupId">Specifies the Id of the report group whose reports will be retrieved</param>
        /// <returns>A <see cref="Task"/> containing all reports or report groups within a specific group</returns>
        public async Task<IEnumerable<Report>> GetAllAsync(int? groupId)
        {
            await Task.Delay(Datastore.Latency);

            // A null group Id is treated as 0, the top level, so both overloads list the same
            // top-level entries.
            groupId = groupId ?? 0;

            // Groups come before reports, then each set is sorted by name. New Report objects are
            // built, so changes a caller makes to the results do not reach the store.
            return await Task.FromResult((from r in Datastore.Reports
                                          where r.ParentId == groupId
                                          orderby r.IsGroup descending, r.Name ascending
                                          select new Report
                                          {
                                              Id = r.Id,
                                              IsGroup = r.IsGroup,
                                              Name = r.Name,
                                              ParentId = r.ParentId,
                                              ReadOnly = r.ReadOnly,
                                              Type = r.Type
                                          }).AsEnumerable());
        }

        /// <summary>
        /// Asynchronously gets a specific report or report group
        /// </summary>
        /// <param name="id">Specifies the Id of the report or report group to get</param>
        /// <returns>A <see cref="Task"/> containing the specified report or report group</returns>
        public async Task<Report> GetByIdAsync(int? id)
        {
            // Existence is checked before the simulated delay, so an unknown Id fails at once
            // without waiting out the latency.
            if (Datastore.Reports.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // SingleOrDefault throws if more than one entry has this Id.
            return await Task.FromResult(Datastore.Reports.SingleOrDefault(d => d.Id.Equals(id)));
        }

        /// <summary>
        /// Asynchronously gets a specific report with items
        /// </summary>
        /// <param name="id">Specifies the Id of the report to get</param>
        /// <param name="offset">The offset of the report items to get</param>
        /// <param name="limit">The number of report items to get</param>
        /// <returns>A <see cref="Task"/> containing the specified report items</returns>
        public async Task<IEnumerable<IEnumerable<string>>> GetReportItemsByIdAsync(int id, int offset, int limit)
        {
            if (Datastore.Reports.All(d => d.Id != id))
            {
                throw new DataServiceDataNotFoundException();
            }

            await Task.Delay(Datastore.Latency);

            // Rows are looked up by report Id in a separate table, not stored on the report
            // itself.
            var reportItems = Datastore.DefaultReportItems.SingleOrDefault(i => i.Key.Equals(id));

            return await Task.FromResult(reportItems.Value);
        }

        /// <summary>
        /// Asynchronously creates a new report or report group
        /// </summary>
        /// <param name="item">A <see cref="Report"/> object containing information about the new report or report group</param>
        /// <returns>A <see cref="Task"/> containing information about the new report or report group</returns>
        public async Task<Report> AddAsync(Report item)
        {
            await Task.Delay(Datastore.Latency);

            // A caller-supplied non-zero Id is kept as is, which is how UpdateAsync keeps an
            // entry's Id after it re-adds it.
            if (item.Id.GetValueOrDefault() == 0)
            {
                // A new Id is one more than the highest Id among all entries, groups and reports
                // alike. With Ids 1, 2 and 5 in use a new entry gets 6; an empty store gives 1.
                item.Id = ((from r in Datastore.Reports
                            select r.Id).Max() ?? 0) + 1;
            }

            Datastore.Reports.Add(item);

            // The result is read back from the store, so the caller gets the stored entry and not
            // only its own argument.
            return await GetByIdAsync(item.Id.Value);
        }

        /// <summary>
        /// Asynchronously removes a specific report or report group
        /// </summary>
        /// <param name="id">Specifies the Id of the report or report group to remove</param>
        /// <returns>A <see cref="Task"/></returns>
        public async Task RemoveAsync(int? id)
        {
            await Task.Delay(Datastore.Latency);

            // id.Value throws when id is null. SingleOrDefault throws when two entries share the
            // Id.
            var existing = Datastore.Reports.SingleOrDefault(d => d.Id == id.Value);
            if (existing == null)
                throw new DataServiceDataNotFoundException();

            // A read-only entry raises a validation error and stays in the store.
            CanPerformAction(existing, Action.DELETE);
            Datastore.Reports.Remove(existing);
        }

        /// <summary>
        /// Asynchronously updates a specific report or report group
        /// </summary>
        /// <param name="id">Specifies the Id of the report or report group to update</param>
        /// <param name="item">A <see cref="Report"/> object containing the updated values for the report or report group</param>
        /// <returns>A <see cref="Task"/></returns>
        public async Task UpdateAsync(int? id, Report item)
        {
            // The entry is found by the Id inside item, and it must exist before anything is
            // removed.
            var existing = Datastore.Reports.SingleOrDefault(d => d.Id == item.Id);
            if (existing == null)
                throw new DataServiceDataNotFoundException();

            // Checking ReadOnly here, before RemoveAsync, means a read-only entry is never taken
            // out of the store.
            CanPerformAction(existing, Action.UPDATE);

            // An update is a remove followed by an add. Each step waits out the latency, so an
            // update costs at least two delays.
            await RemoveAsync(existing.Id.Value);
            await AddAsync(item);
        }

        /// <summary>
        /// Validates if an existing report or report group can be acted upon in a given way (GET, READ, UPDATE or DELETE),
        /// throwing a validation exception if an insufficient permission exists
        /// </summary>
        /// <param name="existing">Specifies the existing report or report group to validate</param>
        /// <param name="action">Specifies the command (i.e. get, read, update or delete) to validate request permissions against</param>
        private void CanPerformAction(Report existing, Action action)
        {
            // Only ReadOnly decides the outcome. The action appears only in the error text.
            if (existing.ReadOnly)
            {
                var errors = new Dictionary<string, string[]>();
                errors.Add("API",
                    new[] { "Lacking permissions to " + action.ToString() + ". Active user session type is null." });

                throw new DataServiceDataValidationException(errors);
            }
        }

        /// <summary>
        /// Macro action type to restrict requests using
        /// </summary>
        private enum Action
        {
            GET,
            READ,
            UPDATE,
            DELETE
        }

    }
}
