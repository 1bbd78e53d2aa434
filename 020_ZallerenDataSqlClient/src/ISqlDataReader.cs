/*
 * Reads rows asynchronously, with each row's column values read through the inherited IDataRecord
 * members.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient
{
    public interface ISqlDataReader : IDataRecord, IDisposable
    {
        Task<bool> ReadAsync(CancellationToken cancellationToken);
    }
}
