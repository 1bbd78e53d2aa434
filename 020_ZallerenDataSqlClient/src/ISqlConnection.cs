/*
 * Abstracts a disposable database connection that opens asynchronously and creates commands to run
 * on it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient
{
    public interface ISqlConnection : IDisposable
    {
        Task OpenAsync(CancellationToken cancellationToken);
        ISqlCommand CreateCommand();
        string ConnectionString { get; }
    }
}
