/*
 * Wraps a SqlCommand behind ISqlCommand, passing command text, command type, execution and
 * disposal straight through to it. The Parameters setter turns a name-to-value dictionary into
 * SqlParameters. It fixes the SQL type for DateTime and byte array values, and expands arrays of
 * int, long, string, float or double into numbered parameters through AddArrayParameters. That
 * method also rewrites CommandText, so CommandText must be set before Parameters when arrays are
 * passed, or the rewrite is overwritten.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient.Adapters
{
    public class SqlCommandAdapter : ISqlCommand, IDisposable
    {
        /// <summary>
        /// Dispose disposes this command, so the adapter's lifetime ends the command's lifetime.
        /// </summary>
        protected readonly SqlCommand _command;

        public SqlCommandAdapter(SqlCommand command)
        {
            _command = command;
        }

        public string CommandText
        {
            get => _command.CommandText;
            set => _command.CommandText = value;
        }

        public CommandType CommandType
        {
            get => _command.CommandType;
            set => _command.CommandType = value;
        }

        public IDictionary<string, object> Parameters
        {
            set
            {
                // A null or empty dictionary clears all existing parameters. A non-empty one
                // appends to the parameters already present rather than replacing them.
                if (value != null && value.Count > 0)
                {
                    foreach (KeyValuePair<string, object> keyValuePair in value)
                    {
                        // DateTime is pinned to SqlDbType.DateTime instead of letting the provider
                        // infer a type.
                        if (keyValuePair.Value is DateTime)
                        {
                            SqlParameter sqlParameter = new SqlParameter(keyValuePair.Key, SqlDbType.DateTime);
                            sqlParameter.Value = keyValuePair.Value;
                            _command.Parameters.Add(sqlParameter);
                        }
                        else if (keyValuePair.Value is byte[])
                        {
                            SqlParameter sqlParameter = new SqlParameter(keyValuePair.Key, SqlDbType.Binary);
                            sqlParameter.Value = keyValuePair.Value;
                            _command.Parameters.Add(sqlParameter);
                        }
                        else if (keyValuePair.Value != null && keyValuePair.Value.GetType().IsArray)
                        {
                            var elementType = keyValuePair.Value.GetType().GetElementType();

                            // Each supported element type gets its own cast so the generic call is
                            // typed. Entries processed before an unsupported array type stay added
                            // when the exception below is thrown.
                            if (elementType == typeof(int))
                            {
                                AddArrayParameters((int[])keyValuePair.Value, keyValuePair.Key);
                            }
                            else if (elementType == typeof(long))
                            {
                                AddArrayParameters((long[])keyValuePair.Value, keyValuePair.Key);
                            }
                            else if (elementType == typeof(string))
                            {
                                AddArrayParameters((string[])keyValuePair.Value, keyValuePair.Key);
                            }
                            else if (elementType == typeof(float))
                            {
                                AddArrayParameters((float[])keyValuePair.Value, keyValuePair.Key);
                            }
                            else if (elementType == typeof(double))
                            {
                                AddArrayParameters((double[])keyValuePair.Value, keyValuePair.Key);
                            }
                            else
                            {
                                throw new ArgumentException(String.Format("Unhandled array type: {0}", elementType));
                            }
                        }
                        else
                        {
                            // A null value is sent as DBNull.Value, so SQL receives NULL.
                            _command.Parameters.Add(new SqlParameter(keyValuePair.Key, keyValuePair.Value ?? DBNull.Value));
                        }
                    }
                }
                else
                {
                    _command.Parameters.Clear();
                }
            }
        }

        public async Task<ISqlDataReader> ExecuteReaderAsync(CancellationToken cancellationToken)
        {
            // The SqlDataReader is passed to AsAdapter to produce the returned ISqlDataReader.
            return (await _command.ExecuteReaderAsync(cancellationToken)).AsAdapter();
        }

        public async Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken)
        {
            return await _command.ExecuteNonQueryAsync(cancellationToken);
        }

        public async Task<object> ExecuteScalarAsync(CancellationToken cancellationToken)
        {
            return await _command.ExecuteScalarAsync(cancellationToken);
        }

        public void Dispose()
        {
            _command.Dispose();
        }

        public SqlParameter[] AddArrayParameters<T>(IEnumerable<T> values, string paramNameRoot, int start = 1, string separator = ",")
        {
            List<string> parameters = new List<string>();
            List<SqlParameter> sqlParameters = new List<SqlParameter>();

            int paramNbr = start;
            foreach (var value in values)
            {
                var paramName = String.Format("@{0}{1}", paramNameRoot, paramNbr++);
                parameters.Add(paramName);
                // AddWithValue lets the provider infer each parameter's SQL type from the value.
                sqlParameters.Add(_command.Parameters.AddWithValue(paramName, value));
            }

            // Every occurrence of "(@" followed by the root is replaced with "(" and the joined names. For
            // example, "(@ids" becomes "(@ids1,@ids2".
            _command.CommandText = _command.CommandText.Replace("(@" + paramNameRoot, "(" + String.Join(separator, parameters));

            // The created parameters are returned so the caller can adjust their types or sizes.
            return sqlParameters.ToArray();
        }
    }
}
