/*
 * Gives callers a connection without tying them to a concrete connection class.
 */
namespace Zalleren.Data.SqlClient
{
    public interface ISqlConnectionFactory
    {
        ISqlConnection CreateConnection();
    }
}
