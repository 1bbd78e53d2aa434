using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient
{
    /// <summary>
    /// Runs a query on a new connection each call; rows map to T through AutoMapper unless T is a
    /// simple type read from a single column.
    /// </summary>
    public interface ISqlClient
    {
        Task<T> GetSingleAsync<T>(string query, CancellationToken cancellationToken);
        Task<T> GetSingleAsync<T>(string query, IDictionary<string, object> parameters, CancellationToken cancellationToken);
        Task<IEnumerable<T>> GetCollectionAsync<T>(string query, CancellationToken cancellationToken);
        Task<IEnumerable<T>> GetCollectionAsync<T>(string query, IDictionary<string, object> parameters, CancellationToken cancellationToken);
        Task<int> ExecuteNonQueryAsync(string query, CancellationToken cancellationToken);
        Task<int> ExecuteNonQueryAsync(string query, IDictionary<string, object> parameters, CancellationToken cancellationToken);
        Task<object> ExecuteScalarAsync(string query, CancellationToken cancellationToken);
        Task<object> ExecuteScalarAsync(string query, IDictionary<string, object> parameters, CancellationToken cancellationToken);
    }
}
