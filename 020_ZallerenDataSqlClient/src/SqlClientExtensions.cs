using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient
{
    public static class SqlClientExtensions
    {
        /// <summary>
        /// Runs a statement whose rows are not wanted, as ExecuteNonQueryAsync does.
        /// </summary>
        public static Task<int> ExecuteAsync(this ISqlClient sqlClient, string query,
            IDictionary<string, object> parameters, CancellationToken cancellationToken)
        {
            return sqlClient.ExecuteNonQueryAsync(query, parameters, cancellationToken);
        }
    }
}
