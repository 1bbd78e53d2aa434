/*
 * Counts the rows in the Action table whose Status is 7 and returns the count as a uint. Each call
 * opens its own connection, which is closed when the using block exits.
 */
using Zalleren.Net2.Utils;
using System.Data;
using System.Data.SqlClient;

namespace Zalleren.Net2.CommsServer.DataAccess
{
    internal static class CommsServerDAO
    {
        internal static uint GetActionsPendingCount()
        {
            const string query = "SELECT COUNT(1) FROM [CATBLDB].[dbo].[Action] WHERE [Status] = 7";

            using (SqlConnection connection = new SqlConnection(DataProvider.ConnectionString))
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    command.CommandType = CommandType.Text;

                    // COUNT yields an int, so it is unboxed as int before the conversion to uint.
                    return (uint)(int)command.ExecuteScalar();
                }
            }
        }
    }
}
