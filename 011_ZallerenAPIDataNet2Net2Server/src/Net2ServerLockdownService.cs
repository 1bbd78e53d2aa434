/*
 * Reads lockdown state from the Net2 server's SQL database. Each method sends one query constant
 * from Lockdown through the injected ISqlClient and maps the result to its return type. All
 * queries pass the cancellation token supplied at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerLockdownService : ILockdownService
    {
        /// <summary>
        /// The abort token is captured once, so cancelling it stops every query this instance
        /// makes.
        /// </summary>
        public Net2ServerLockdownService(ISqlClient sqlClient, ICurrentPrincipalService currentPrincipal,
            CancellationToken abortToken)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
            _currentPrincipal = currentPrincipal;
          
        }

        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;
        private readonly ICurrentPrincipalService _currentPrincipal;

        public async Task<LockdownStatus> GetLockdownStatusAsync()
        {
            // Expects a single row, mapped to LockdownStatus.
            return await _sqlClient.GetSingleAsync<LockdownStatus>(Lockdown.GetLockdownStatus, _abortToken);
        }

        public async Task<IEnumerable<LockdownSummary>> GetLockdownSummaryAsync()
        {
           // Returns all summary rows as a collection.
           return await _sqlClient.GetCollectionAsync<LockdownSummary>(Lockdown.GetLockdownSummary, _abortToken);
        }

        public async Task<LockdownRulesExist> LockdownRulesExistAsync()
        {
            // Uses the RuleApplied query and maps its single result to LockdownRulesExist.
            return await _sqlClient.GetSingleAsync<LockdownRulesExist>(Lockdown.RuleApplied, _abortToken);
        }

    }
}
