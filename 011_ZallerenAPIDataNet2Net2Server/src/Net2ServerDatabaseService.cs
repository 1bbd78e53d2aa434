using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    /// <summary>
    /// Local API service which allows access to a Net2Server database via SQL statments to assemble data into a DataTable.
    /// </summary>
    public class Net2ServerDatabaseService : LocalApiInterfaces.IDatabaseServiceLocal
    {
        private readonly CancellationToken _abortToken;
        private readonly ISqlClient _sqlClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="Net2ServerDatabaseService"/> class.
        /// </summary>
        /// <param name="sqlClient">The SQL client.</param>
        /// <param name="abortToken">Cancellation Token.</param>
        public Net2ServerDatabaseService(ISqlClient sqlClient, CancellationToken abortToken)
        {
            _abortToken = abortToken;
            _sqlClient = sqlClient;
        }

        public async Task<DataTable> QueryDB(string query)
        {
            try
            {
                return await Task.Run(() => DataProvider.ExecuteSdkQuery(query).Tables[0]);
            }
            catch (SqlException err)
            {
                var errDict = new Dictionary<string, string[]>
                {
                    {"SQL", new[] { err.Message }}
                };
                throw new DataServiceDataValidationException(errDict);
            }
        }

    }
}
