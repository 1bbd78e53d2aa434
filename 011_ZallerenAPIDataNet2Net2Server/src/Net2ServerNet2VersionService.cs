/*
 * Reads the Net2 version with one SQL single-value query, cancellable through the token given at
 * construction, and removes every "Net2 " occurrence from the text.
 */
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.Sql;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <inheritdoc/>
    public class Net2ServerNet2VersionService : INet2VersionService
    {
        /// <summary>
        /// The token is passed to the query so the owner can cancel a pending version lookup.
        /// </summary>
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;

        /// <inheritdoc/>
        public Net2ServerNet2VersionService(ISqlClient sqlClient, CancellationToken abortToken)
        {
            _sqlClient = sqlClient;
            _abortToken = abortToken;
        }

        /// <inheritdoc/>
        public async Task<string> GetNet2Version() =>
            (await _sqlClient.GetSingleAsync<string>(Net2Version.Get, _abortToken)).Replace("Net2 ", string.Empty);
    }
}
