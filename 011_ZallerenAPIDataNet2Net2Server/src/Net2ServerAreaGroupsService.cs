/*
 * Reads area groups from SQL through the injected ISqlClient, either one by id or the whole set,
 * using the query text in Sql.AreaGroups. Every query gets the cancellation token fixed at
 * construction, so cancelling that token aborts any call on this instance.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerAreaGroupsService : IAreaGroupsService
    {
        /// <summary>
        /// The constructor supplies this token once, and every query receives it; no method takes a
        /// token of its own.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        public Net2ServerAreaGroupsService(ISqlClient sqlClient, CancellationToken abortToken,
            ICurrentPrincipalService currentPrincipal)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
        }

        public async Task<AreaGroup> GetByIdAsync(int? id)
        {
            try
            {
                return await _sqlClient.GetSingleAsync<AreaGroup>(
                    Sql.AreaGroups.GetById, new Dictionary<string, object>
                    {
                        {"@AreaGroupId", id}
                    },
                    _abortToken);
            }
            catch (KeyNotFoundException)
            {
                // A KeyNotFoundException from the single-row lookup is rethrown as
                // DataServiceDataNotFoundException, so callers see the data-service not-found
                // type.
                throw new DataServiceDataNotFoundException();
            }
        }

        public async Task<IEnumerable<AreaGroup>> GetAllAsync()
        {
            return await _sqlClient.GetCollectionAsync<AreaGroup>(Sql.AreaGroups.GetAll, _abortToken);
        }
    }
}
