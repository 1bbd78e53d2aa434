using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient.Adapters
{
    /// <summary>
    /// Adapts a <see cref="System.Data.SqlClient:SqlConnection"/> to the <see cref="ISqlConnection"/> interface.
    /// </summary>
    public class SqlConnectionAdapter : ISqlConnection
    {
        private readonly SqlConnection _sqlConnection;

        /// <summary>
        /// Instantiates a connection adapter based on an instance of <see cref="System.Data.SqlClient:SqlConnection"/>.
        /// </summary>
        /// <param name="sqlConnection">A <see cref="System.Data.SqlClient:SqlConnection"/> instance.</param>
        public SqlConnectionAdapter(SqlConnection sqlConnection)
        {
            _sqlConnection = sqlConnection;
        }

        /// <inheritdoc />
        public async Task OpenAsync(CancellationToken cancellationToken)
        {
            // Cancelling the token while opening cancels the open.
            await _sqlConnection.OpenAsync(cancellationToken);
        }

        /// <inheritdoc />
        public ISqlCommand CreateCommand()
        {
            // The command is created on the wrapped connection, so it runs on that connection and
            // is wrapped in its own adapter.
            return _sqlConnection.CreateCommand().AsAdapter();
        }

        /// <inheritdoc />
        public string ConnectionString => _sqlConnection.ConnectionString;

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the adapter disposes the wrapped connection as well, so the caller must
            // not use the SqlConnection passed to the constructor after this.
            _sqlConnection.Dispose();
        }
    }
}
