/*
 * Writes one event record to a SQL Server database. A connection string template is filled with
 * the supplied password, the connection is opened asynchronously, and a parameterised text query
 * from the localisation resources is run once per call.
 */
using Zalleren.Net2.Language;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    internal static class EventsManager
    {
        public static async Task PublishEvent(string dbPassword, int operatorId, string details)
        {
            var connectionString = string.Format(Localisation.EventsConnectionString, dbPassword);
            using (var sqlConn = new SqlConnection(connectionString))
            {
                await sqlConn.OpenAsync();
                var command = new SqlCommand(Localisation.EventQuery, sqlConn);
                command.Parameters.AddWithValue("@operatorID", operatorId);
                command.Parameters.AddWithValue("@details", details);
                // Classification is always sent as 0, so callers cannot choose it.
                command.Parameters.AddWithValue("@eventClassification", 0);
                command.CommandType = CommandType.Text;
                await command.ExecuteNonQueryAsync();
            }
        }
    }
}
