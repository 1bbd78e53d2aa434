/*
 * Serves roll call reports from a shared in-memory MockDataStore, delaying most async results by
 * Datastore.Latency and throwing the data-service not-found, conflict or validation exceptions.
 * Reports are held in a list and their items in a collection keyed by report id, so every item and
 * safe-user operation first locates that report's item list. Adding a report validates its area
 * group, gives it the next id, and then files a fixed pair of sample items under that id.
 */
using Zalleren.APIData;
using Zalleren.APIData.Net2.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Mocks
{
    public class MockRollCallReportsService : MockService, IRollCallReportsService
    {
        public MockRollCallReportsService(MockDataStore datastore) : base(datastore)
        {
        }

        public async Task<RollCallReport> GetByIdAsync(int? id)
        {
            // The existence check runs before the delay, so an unknown id fails at once without
            // waiting for the latency.
            if (Datastore.RollCallReports.All(i => i.Id != id))
                throw new DataServiceDataNotFoundException();
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.RollCallReports.SingleOrDefault(u => u.Id.Equals(id)));
        }

        public async Task<IEnumerable<RollCallReport>> GetAllAsync()
        {
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.RollCallReports);
        }

        public async Task<IEnumerable<RollCallReportItem>> GetRollCallReportItems(int rollCallReportId)
        {
            // Only the report list is checked here; the item lookup below still uses the keyed
            // indexer directly.
            if (Datastore.RollCallReports.All(i => i.Id != rollCallReportId))
                throw new DataServiceDataNotFoundException();
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(Datastore.RollCallReportItems[rollCallReportId]);
        }

        public async Task<RollCallReportSafeUser> AddSafeUserRecordAsync(int rollCallReportId, int userId, RollCallReportSafeUser safeUser)
        {
            await Task.Delay(Datastore.Latency);
            // The delay comes first here, so even failing calls wait the full latency.
            if (!Datastore.RollCallReports.Any(i => i.Id == rollCallReportId))
                throw new DataServiceDataNotFoundException();
            // safeUser.Id is the marker's id. A conflict means this user's item in this report
            // already lists a marker with that id.
            if (RollCallReportSafeUserAlreadyExists(rollCallReportId, userId, safeUser.Id))
                throw new DataServiceDataConflictException();

            (await GetRollCallReportItem(rollCallReportId, userId)).MarkedSafeBy.Add(safeUser);
            return safeUser;
        }

        private bool RollCallReportSafeUserAlreadyExists(int rollCallReportId, int userId, int markedSafeByUserId)
        {
            // SingleOrDefault matches only the item for userId that already holds the given marker
            // id.
            var duplicateReportItem = Datastore.RollCallReportItems[rollCallReportId]
                .SingleOrDefault(i => i.UserId == userId && i.MarkedSafeBy.Any(sb => sb.Id == markedSafeByUserId));
            return duplicateReportItem != null;
        }

        public async Task DeleteSafeUserRecordAsync(int rollCallReportId, int userId, int markedSafeByUserId)
        {
            await Task.Delay(Datastore.Latency);
            // This check guarantees that FirstOrDefault below finds a match, so Remove always gets
            // a real entry.
            if (!RollCallReportSafeUserAlreadyExists(rollCallReportId, userId, markedSafeByUserId))
                throw new DataServiceDataNotFoundException();

            var item = await GetRollCallReportItem(rollCallReportId, userId);
            var safeUser = item.MarkedSafeBy.FirstOrDefault(x => x.Id == markedSafeByUserId);
            // Only the first entry with this marker id is removed.
            item.MarkedSafeBy.Remove(safeUser);
        }

        public Task<IEnumerable<MusterPoint>> GetRollCallReportMusterPoints(int rollCallReportId)
        {
            throw new NotImplementedException();
        }

        public async Task<RollCallReportItem> GetRollCallReportItem(int rollcallReportId, int userId)
        {
            try
            {
                // A report id with no stored item list makes the indexer throw
                // KeyNotFoundException. The catch below turns that into the same not-found
                // exception that a missing user raises.
                var result = Datastore.RollCallReportItems[rollcallReportId]
                    .SingleOrDefault(ri => ri.UserId.Equals(userId));
                if (result == null)
                    throw new DataServiceDataNotFoundException();
                return await Task.FromResult(result);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<RollCallReport> AddAsync(RollCallReport item)
        {
            // The error dictionary is keyed by the property name "AreaGroup" and holds one message
            // formatted with the rejected id.
            if (!Datastore.AreaGroups.Any(ag => ag.Id.Equals(item.AreaGroup.Id)))
                throw new DataServiceDataValidationException(new Dictionary<string, string[]>()
                {
                    { nameof(item.AreaGroup), new[] { string.Format(Constants.InvalidIdErrorMessage, item.AreaGroup.Id) } }
                });
            // The order matters: the report must get its id before its items can be stored under
            // that id.
            AddReportToDataStore(item);
            CreateRollCallReportItemsForReport(item);
            await Task.Delay(Datastore.Latency);
            return await Task.FromResult(item);
        }

        private void CreateRollCallReportItemsForReport(RollCallReport item)
        {
            var rollCallReportItems = new List<RollCallReportItem>()
            {
                new RollCallReportItem()
                {
                    // User 1 starts already marked safe by safe user 1. User 4 starts with no
                    // markers. Access times are set 1 and 38 minutes before now.
                    UserId = 1,
                    LastKnownPosition = Constants.Stringall5UU6,
                    FirstName = Constants.StringallD6SK,
                    LastName = Constants.StringallR2IJ,
                    PhoneNumber = Constants.Stringall86UP,
                    LastAccessTime = new DateTimeOffset(DateTime.Now.Subtract(new TimeSpan(0, 1, 0))),
                    MarkedSafeBy = new List<RollCallReportSafeUser>()
                    {
                        new RollCallReportSafeUser()
                        {
                            Id = 1,
                            Name = Constants.StringallIQ81
                        },
                    }
                },
                new RollCallReportItem()
                {
                    UserId = 4,
                    LastKnownPosition = Constants.Stringall5UU6,
                    FirstName = Constants.StringallZ5EJ,
                    LastName = Constants.StringallPUXS,
                    PhoneNumber = Constants.Stringall86UP,
                    LastAccessTime = new DateTimeOffset(DateTime.Now.Subtract(new TimeSpan(0, 38, 0)))
                }
            };
            // Dictionary.Add throws if an item list already exists for this id.
            Datastore.RollCallReportItems.Add(item.Id.Value, rollCallReportItems);
        }

        private void AddReportToDataStore(RollCallReport item)
        {
            // The id is the highest existing id plus one. With reports 1, 2 and 5, the new report
            // gets id 6.
            item.Id = Datastore.RollCallReports.Max(d => d.Id) + 1;
            Datastore.RollCallReports.Add(item);
            item.DateTimeCreated = DateTimeOffset.Now;
            // Replaces the caller's AreaGroup with the stored instance that has the same id, which
            // AddAsync has already confirmed exists.
            item.AreaGroup = Datastore.AreaGroups.Single(ag => ag.Id == item.AreaGroup.Id);
        }
    }
}
