using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient
{
    /// <summary>
    /// Wraps a command so data access can run against a fake in tests; disposing it disposes the
    /// command.
    /// </summary>
    public interface ISqlCommand : IDisposable
    {
        string CommandText { get; set; }
        System.Data.CommandType CommandType { get; set; }
        IDictionary<string, object> Parameters { set; }
        Task<ISqlDataReader> ExecuteReaderAsync(CancellationToken cancellationToken);
        Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken);
        Task<object> ExecuteScalarAsync(CancellationToken cancellationToken);
    }
}
