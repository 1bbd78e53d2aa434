/*
 * Each call builds a new, unopened SqlConnection from the stored connection string and returns it
 * wrapped as an ISqlConnection adapter.
 */
using Zalleren.Data.SqlClient.Adapters;

namespace Zalleren.Data.SqlClient
{
    public class SqlConnectionFactory : ISqlConnectionFactory
    {
        private readonly string _connectionString;

        public SqlConnectionFactory(string connectionString)
        {
            _connectionString = connectionString;
        }

        public ISqlConnection CreateConnection()
        {
            return new System.Data.SqlClient.SqlConnection(_connectionString).AsAdapter();
        }
    }
}
