/*
 * Runs SQL text or stored procedures over connections from an injected factory and turns the rows
 * into values or objects. Each public method that takes no parameter dictionary passes null to its
 * overload that does, which wraps a private worker in a try/catch. Each worker opens its own
 * connection, builds a command with CreateCommand, runs it and disposes of the command and
 * connection before returning, so no connection is shared between calls. Rows become a value
 * directly when the target type is on the simple-type list; any other type is mapped by AutoMapper
 * from the data record. SQL errors with known numbers are rethrown as framework exceptions by
 * MapException.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.Data.SqlClient;

namespace Zalleren.Data.SqlClient
{
	public class SqlClient : ISqlClient
	{
		/// <summary>
		/// Supplies a new connection for every call; this class disposes of each one it gets.
		/// </summary>
		private readonly ISqlConnectionFactory _connectionFactory;
		/// <summary>
		/// Maps a data record to T whenever T is not a simple type.
		/// </summary>
		private readonly IMapper _mapper;

		public SqlClient(
			ISqlConnectionFactory connectionFactory,
			IMapper mapper
		)
		{
			_connectionFactory = connectionFactory;
			_mapper = mapper;
		}

		#region [GetSingleAsync]

		public async Task<T> GetSingleAsync<T>(
			string query,
			CancellationToken cancellationToken
		)
		{
			return await GetSingleAsync<T>(
				query,
				null,
				cancellationToken
			);
		}

		public async Task<T> GetSingleAsync<T>(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			try
			{
				// Awaiting here lets the catch see failures from the worker, not only errors
				// raised before its first await.
				return await InternalGetSingleAsync<T>(
					query,
					parameters,
					cancellationToken
				);
			}
			catch (Exception e)
			{
				// HandleException throws a mapped exception when there is one; otherwise control
				// falls through and the bare throw rethrows the original with its stack trace.
				HandleException(e);

				throw;
			}
		}

		private async Task<T> InternalGetSingleAsync<T>(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			using (var connection = _connectionFactory.CreateConnection())
				using (var command = CreateCommand(connection, query, parameters))
				{
					await connection.OpenAsync(cancellationToken);

					using (var reader = await command.ExecuteReaderAsync(cancellationToken))
					{
						// Only the first row is read and any further rows are ignored; an empty
						// result throws KeyNotFoundException, which is not a SqlException and so
						// passes through HandleException unchanged.
						if (await reader.ReadAsync(cancellationToken) == false)
							throw new KeyNotFoundException();

						return IsSimpleType<T>()
							? MapSimpleType<T>(reader)
							: _mapper.Map<System.Data.IDataRecord, T>(reader);
					}
				}
		}

		#endregion [GetSingleAsync]

		#region [GetCollectionAsync]

		public async Task<IEnumerable<T>> GetCollectionAsync<T>(
			string query,
			CancellationToken cancellationToken
		)
		{
			return await GetCollectionAsync<T>(
				query,
				null,
				cancellationToken
			);
		}

		public async Task<IEnumerable<T>> GetCollectionAsync<T>(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			try
			{
				return await InternalGetCollectionAsync<T>(
					query,
					parameters,
					cancellationToken
				);
			}
			catch (Exception e)
			{
				HandleException(e);

				throw;
			}
		}

		private async Task<IEnumerable<T>> InternalGetCollectionAsync<T>(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			// An empty result set yields an empty list, not null.
			var results = new List<T>();

			using (var connection = _connectionFactory.CreateConnection())
				using (var command = CreateCommand(connection, query, parameters))
				{
					await connection.OpenAsync(cancellationToken);

					using (var reader = await command.ExecuteReaderAsync(cancellationToken))
					{
						// Worked out once before the loop because the answer depends only on T.
						var isSimpleType = IsSimpleType<T>();
						while (await reader.ReadAsync(cancellationToken))
						{
							if (isSimpleType)
								results.Add(MapSimpleType<T>(reader));
							else
								results.Add(_mapper.Map<System.Data.IDataRecord, T>(reader));
						}
					}
				}

			return results;
		}

		#endregion [GetCollectionAsync]

		#region [ExecuteNonQueryAsync]

		public async Task<int> ExecuteNonQueryAsync(
			string query,
			CancellationToken cancellationToken
		)
		{
			return await ExecuteNonQueryAsync(
				query,
				null,
				cancellationToken
			);
		}

		public async Task<int> ExecuteNonQueryAsync(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			try
			{
				return await InternalExecuteNonQueryAsync(
					query,
					parameters,
					cancellationToken
				);
			}
			catch (Exception e)
			{
				HandleException(e);

				throw;
			}
		}

		private async Task<int> InternalExecuteNonQueryAsync(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			using (var connection = _connectionFactory.CreateConnection())
				using (var command = CreateCommand(connection, query, parameters))
				{
					await connection.OpenAsync(cancellationToken);

					// Returns the count of affected rows as reported by the provider.
					return await command.ExecuteNonQueryAsync(cancellationToken);
				}
		}

		#endregion [ExecuteNonQueryAsync]

		#region [ExecuteScalarAsync]

		public async Task<object> ExecuteScalarAsync(
			string query,
			CancellationToken cancellationToken
		)
		{
			return await ExecuteScalarAsync(
				query,
				null,
				cancellationToken
			);
		}

		public async Task<object> ExecuteScalarAsync(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			try
			{
				return await InternalExecuteScalarAsync(
					query,
					parameters,
					cancellationToken
				);
			}
			catch (Exception e)
			{
				HandleException(e);

				throw;
			}
		}

		private async Task<object> InternalExecuteScalarAsync(
			string query,
			IDictionary<string, object> parameters,
			CancellationToken cancellationToken
		)
		{
			using (var connection = _connectionFactory.CreateConnection())
				using (var command = CreateCommand(connection, query, parameters))
				{
					await connection.OpenAsync(cancellationToken);

					// Returns the first column of the first row as a plain object; the caller must
					// cast it.
					return await command.ExecuteScalarAsync(cancellationToken);
				}
		}

		#endregion [ExecuteScalarAsync]

		#region [Helpers]

		private void HandleException(Exception e)
		{
			var mappedException = MapException(e);
			if (mappedException != null)
				throw mappedException;
		}

		/// <summary>
		/// Returns the exception to throw in place of e, or null when e should be rethrown as it
		/// is; every replacement keeps e as its inner exception.
		/// </summary>
		internal Exception MapException(Exception e)
		{
			var sqlException = e as SqlException;
			if (sqlException != null)
			{
				switch (sqlException.Number)
				{
					case SqlExceptionErrorNumber.TIMEOUT:
						return new TimeoutException(
							Resources.Exceptions.TimeoutException_Message,
							e
						);
					case SqlExceptionErrorNumber.LOGINFAILED:
						return new UnauthorizedAccessException(
							Resources.Exceptions.LoginFailedException_Message,
							e
						);
					// Treated exactly like a login failure.
					case 18452:
						return new UnauthorizedAccessException(
							Resources.Exceptions.LoginFailedException_Message,
							e
						);
					case SqlExceptionErrorNumber.FOREIGNKEYVIOLATION:
						return new ArgumentException(
							Resources.Exceptions.DataConstraintException_Message,
							e
						);
					// Reported as a missing key with the missing-column message.
					case 207:
						return new KeyNotFoundException(
							Resources.Exceptions.MissingColumnException_Message,
							e
						);
					default:
						return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Decides between direct conversion and AutoMapper; nullable forms such as int? are not on
		/// the list, so they go to the mapper.
		/// </summary>
		private bool IsSimpleType<T>()
		{
			return
				typeof(T) == typeof(int) ||
				typeof(T) == typeof(string) ||
				typeof(T) == typeof(long) ||
				typeof(T) == typeof(DateTime) ||
				typeof(T) == typeof(DateTimeOffset) ||
				typeof(T) == typeof(bool) ||
				typeof(T) == typeof(float) ||
				typeof(T) == typeof(double) ||
				typeof(T) == typeof(decimal) ||
				typeof(T) == typeof(char) ||
				typeof(T) == typeof(byte) ||
				typeof(T) == typeof(sbyte) ||
				typeof(T) == typeof(short) ||
				typeof(T) == typeof(uint) ||
				typeof(T) == typeof(ulong) ||
				typeof(T) == typeof(ushort) ||
				typeof(T) == typeof(Guid) ||
				typeof(T).GetTypeInfo().IsEnum;
		}

		private T MapSimpleType<T>(System.Data.IDataRecord record)
		{
			// A simple type is read from column 0, so the row must have exactly one column, for
			// example SELECT COUNT(*) and not SELECT Id, Name.
			if (record.FieldCount != 1)
				throw new ArgumentException(
					Resources.Exceptions.SimpleTypeMapping_Message
				);

			if (record.IsDBNull(0))
				return default(T);

			// This is an unboxing cast, so the column's runtime type must match T: a bigint column
			// read as int throws InvalidCastException instead of converting.
			return (T)record.GetValue(0);
		}

		/// <summary>
		/// The parameter dictionary is handed to the command as is. Overloads without parameters
		/// pass null. A query without spaces is a stored procedure name and runs as a procedure call.
		/// </summary>
		private ISqlCommand CreateCommand(
			ISqlConnection connection,
			string query,
			IDictionary<string, object> parameters
		)
		{
			var command = connection.CreateCommand();
			command.CommandText = query;
			// Whitespace is trimmed first so outer spaces do not count: " dbo.GetUsers " has no
			// inner whitespace and runs as a stored procedure, while "SELECT 1" contains a space
			// and runs as text.
			command.CommandType = query.Trim().IndexOfAny(new[] { ' ', '\t', '\r', '\n' }) < 0 ? System.Data.CommandType.StoredProcedure : System.Data.CommandType.Text;
			command.Parameters = parameters;

			return command;
		}

		#endregion [Helpers]
	}
}
