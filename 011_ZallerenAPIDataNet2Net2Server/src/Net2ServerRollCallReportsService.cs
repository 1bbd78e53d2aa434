/*
 * Serves roll call reports, their per-user items and their safe marks from a SQL store through the
 * injected ISqlClient, passing one stored cancellation token to every query. Lookups that hit a
 * KeyNotFoundException are rethrown as DataServiceDataNotFoundException, so callers see one
 * not-found type. The item reads first call GetByIdAsync to confirm the report exists, then load
 * items and safe-user records separately and attach the records to items in memory. Adding and
 * deleting safe records uses the affected row count to choose between success, conflict and
 * not-found.
 */
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerRollCallReportsService : IRollCallReportsService
    {
        /// <summary>
        /// The token is fixed at construction, so every query made by this instance is cancelled
        /// through the same source; no method takes its own token.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly int _rollCallPeriod;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerRollCallReportsService(ISqlClient sqlClient, CancellationToken abortToken, int rollCallPeriod, ICurrentPrincipalService currentPrincipal)
        {
            _sqlClient = sqlClient;
            _abortToken = abortToken;
            _rollCallPeriod = rollCallPeriod;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<RollCallReport> GetByIdAsync(int? id)
        {
            try
            {
                // A KeyNotFoundException from the client is caught below and rethrown as the
                // service's not-found exception.
                return await _sqlClient.GetSingleAsync<RollCallReport>(Sql.RollCallReports.GetById,
                    new Dictionary<string, object>
                    {
                        { "RollCallReportId", id }
                    }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<RollCallReport>> GetAllAsync()
        {
            return await _sqlClient.GetCollectionAsync<RollCallReport>(Sql.RollCallReports.GetAll, _abortToken);
        }

        public async Task<IEnumerable<MusterPoint>> GetRollCallReportMusterPoints(int rollCallReportId)
        {
            // The result is materialized with ToList before it is returned.
            return (await _sqlClient.GetCollectionAsync<MusterPoint>(Sql.RollCallReports.GetReportMusterReaders,
                new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId }
                }, _abortToken)).ToList();
        }

        public async Task<IEnumerable<RollCallReportItem>> GetRollCallReportItems(int rollCallReportId)
        {
            //just check exists
            await GetByIdAsync(rollCallReportId);

            var rcri = (await _sqlClient.GetCollectionAsync<RollCallReportItem>(Sql.RollCallReportItems.GetRollCallReportItems,
                new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId },
                    { "@RollCallPeriod", _rollCallPeriod }
                }, _abortToken)).ToList();

            // All safe records for the report are fetched in one query rather than one per item,
            // then matched to items in memory.
            var safeUsers = (await _sqlClient.GetCollectionAsync<RollCallReportSafeUserEx>(Sql.RollCallReportSafeUsers.GetRollCallReportSafeUserRecords,
                new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId },
                }, _abortToken)).ToList();

            JoinSafeUserRecordsToRollCallReportItems(rcri, safeUsers);
            return rcri;
        }

        /// <summary>
        /// Each item's MarkedSafeBy becomes an array of the safe records whose UserId equals the
        /// item's UserId, and items with no match get an empty array. For example, records for
        /// users 5, 5 and 7 give user 5 two entries, user 7 one and user 9 none. Each item scans
        /// the whole record list.
        /// </summary>
        private void JoinSafeUserRecordsToRollCallReportItems(List<RollCallReportItem> rollCallReportItems, List<RollCallReportSafeUserEx> rollCallReportSafeUsers)
        {
            foreach (RollCallReportItem rollCallReportItem in rollCallReportItems)
            {
                rollCallReportItem.MarkedSafeBy = rollCallReportSafeUsers.Where(su => su.UserId == rollCallReportItem.UserId)
                    .ToArray();
            }
        }

        public async Task<RollCallReportItem> GetRollCallReportItem(int rollCallReportId, int userId)
        {
            //just check exists
            await GetByIdAsync(rollCallReportId);

            var rcri = (await _sqlClient.GetCollectionAsync<RollCallReportItem>(Sql.RollCallReportItems.GetRollCallReportItem,
                new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId },
                    { "@RollCallPeriod", _rollCallPeriod },
                    { "@UserId", userId }
                }, _abortToken)).ToList();

            // Zero rows means the report exists but has no item for this user; if several rows
            // come back, only the first is used.
            if (rcri.Count == 0)
                throw new DataServiceDataNotFoundException();

            var ri = rcri.First();

            // This query is already filtered by user, so its records are assigned directly without
            // the in-memory join.
            var safeUsers = (await _sqlClient.GetCollectionAsync<RollCallReportSafeUserEx>(Sql.RollCallReportSafeUsers.GetRollCallReportSafeUserRecordsForUser,
                new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId },
                    { "@UserId", userId }
                }, _abortToken));

            ri.MarkedSafeBy = safeUsers.ToArray();

            return ri;
        }

        public async Task<RollCallReportSafeUser> AddSafeUserRecordAsync(int rollCallReportId, int userId, RollCallReportSafeUser safeUser)
        {
            try
            {
                var numberOfRecordsAffected = await _sqlClient.ExecuteNonQueryAsync(Sql.RollCallReportSafeUsers.AddRollCallReportSafeUserRecord,
                    new Dictionary<string, object>
                    {
                        { "@RollCallReportId", rollCallReportId },
                        { "@UserId", userId },
                        { "@SafeByUserId", safeUser.Id }
                    }, _abortToken);

                // A count of zero or less is reported as a conflict, not as not-found. On success
                // the same safeUser object that was passed in is returned unchanged.
                if (numberOfRecordsAffected <= 0)
                    throw new DataServiceDataConflictException();

                return safeUser;
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task DeleteSafeUserRecordAsync(int rollCallReportId, int userId, int safeByUserId)
        {
            try
            {
                var numberOfRecordsAffected = await _sqlClient.ExecuteNonQueryAsync(Sql.RollCallReportSafeUsers.DeleteRollCallReportSafeUserRecord,
                    new Dictionary<string, object>
                {
                    { "@RollCallReportId", rollCallReportId },
                    { "@UserId", userId },
                    { "@SafeByUserId", safeByUserId }
                }, _abortToken);

                // Throwing KeyNotFoundException inside the try lets the catch below turn a
                // zero-row delete into the same DataServiceDataNotFoundException as a lookup miss.
                if (numberOfRecordsAffected == 0)
                    throw new KeyNotFoundException();
            }
            catch (KeyNotFoundException)
            {
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<RollCallReport> AddAsync(RollCallReport item)
        {
            // Validation runs before the insert, so a missing area group surfaces as a validation
            // error keyed "AreaGroup". The insert then stamps CreatedDate with the server's local
            // time from DateTime.Now.
            await ValidateAreaGroupExists(item.AreaGroup);

            return await _sqlClient.GetSingleAsync<RollCallReport>(Sql.RollCallReports.Add,
                new Dictionary<string, object>
                {
                    { "@AreaGroupId", item.AreaGroup.Id },
                    { "@CreatedDate", System.DateTime.Now }
                }, _abortToken);
        }

        /// <summary>
        /// The fetched area group is discarded; only whether the lookup throws KeyNotFoundException
        /// matters.
        /// </summary>
        private async Task ValidateAreaGroupExists(AreaGroup areaGroup)
        {
            try
            {
                await _sqlClient.GetSingleAsync<AreaGroup>(Sql.AreaGroups.GetById,
                    new Dictionary<string, object>
                    {
                        { "@AreaGroupId", areaGroup.Id }
                    }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                // Errors are keyed by field name with an array of messages, which is the shape the
                // validation exception is built from.
                var errors = new Dictionary<string, string[]>
                {
                    { "AreaGroup", new string[1] { $"The AreaGroup '{areaGroup.Id}' does not exist" } }
                };

                throw new DataServiceDataValidationException(errors);
            }
        }
    }
}
