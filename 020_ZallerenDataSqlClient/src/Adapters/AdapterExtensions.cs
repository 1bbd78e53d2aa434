/*
 * Extension methods that wrap a System.Data.SqlClient connection, command or reader in its
 * adapter, so callers work only through the ISqlConnection, ISqlCommand and ISqlDataReader
 * interfaces.
 */
namespace Zalleren.Data.SqlClient.Adapters
{
    public static class AdapterExtensions
    {
        public static ISqlConnection AsAdapter(this System.Data.SqlClient.SqlConnection sqlConnection)
        {
            return new SqlConnectionAdapter(sqlConnection);
        }

        public static ISqlCommand AsAdapter(this System.Data.SqlClient.SqlCommand sqlCommand)
        {
            return new SqlCommandAdapter(sqlCommand);
        }

        public static ISqlDataReader AsAdapter(this System.Data.SqlClient.SqlDataReader sqlDataReader)
        {
            return new SqlDataReaderAdapter(sqlDataReader);
        }
    }
}
