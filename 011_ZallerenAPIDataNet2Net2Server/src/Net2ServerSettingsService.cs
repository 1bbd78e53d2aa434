/*
 * Reads Net2 server settings by running queries named in Settings through an injected SQL client
 * and shaping each result for its caller. Every database call passes the cancellation token given
 * at construction, so cancelling it affects all queries made by this instance. The product type
 * comes from licensing code, not from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.Data.SqlClient;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerSettingsService : IServerSettingsLocal, INet2ServerSettingsService
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;

        public Net2ServerSettingsService(ISqlClient sqlClient, CancellationToken abortToken)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
        }

        /// <inheritdoc/>
        public async Task<IDictionary<string, bool>> GetServerFeaturesAsync()
        {
            var result = await _sqlClient.GetCollectionAsync<KeyValuePair<string, bool>>(
                Settings.Features,
                _abortToken);

            // Enumerable.ToDictionary throws ArgumentException if the query returns the same
            // feature name twice.
            return result.ToDictionary(x => x.Key, x => x.Value);
        }

        /// <inheritdoc/>
        public async Task<ServerProperties> GetServerPropertiesAsync()
        {
            return await _sqlClient.GetSingleAsync<ServerProperties>(
                Settings.SystemSettings,
                _abortToken);
        }

        /// <inheritdoc/>
        public async Task<string> GetProductTypeAsync()
        {
            // Has no await, so the value is computed synchronously and returned as an already
            // completed task.
            return Licencing.GetProductType().ToString();
        }

        public async Task<string> GetCurrentVersionAsync() =>
            await _sqlClient.GetSingleAsync<string>(Settings.GetCurrentVersion, _abortToken);

        /// <summary>
        /// Returns the version strings in whatever order the query yields them.
        /// </summary>
        public async Task<IEnumerable<string>> GetVersionHistoryAsync() =>
            await _sqlClient.GetCollectionAsync<string>(Settings.GetVersionHistory, _abortToken);
    }
}
