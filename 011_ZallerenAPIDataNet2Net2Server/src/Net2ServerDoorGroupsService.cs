/*
 * Reads door groups from the AccessAreas table through the injected SQL client, aliasing nID and
 * szName to ID and Name in both queries. Each query runs under the cancellation token supplied at
 * construction, and the single-row lookup reports absence with its own exception type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerDoorGroupsService : IDoorGroupsService
    {
        /// <summary>
        /// The same token is passed to every query, so cancelling it aborts any call made through
        /// this instance.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;
        public Net2ServerDoorGroupsService(ISqlClient sqlClient, CancellationToken abortToken, ICurrentPrincipalService currentPrincipal)
        {
            _sqlClient = sqlClient;
            _abortToken = abortToken;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<DoorGroup> GetByIdAsync(int? id)
        {
            var sql = @"SELECT [nID] as [ID], [szName] as [Name]
                        FROM [AccessAreas] 
                        WHERE [nID] = @id";

            try
            {
                return await _sqlClient.GetSingleAsync<DoorGroup>(sql, new Dictionary<string, object> 
                {
                    { "@id", id }
                }, _abortToken);
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException from the SQL client becomes
                // DataServiceDataNotFoundException, so callers handle absence through the
                // data-service exception type.
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<DoorGroup>> GetAllAsync()
        {
            var sql = @"SELECT [nID] as [ID], [szName] as [Name]
                        FROM [AccessAreas]";

            // Returns every row, with no filtering or ordering applied.
            return await _sqlClient.GetCollectionAsync<DoorGroup>(sql, _abortToken);
        }
    }
}
