/*
 * Provides one in-memory object that plays the connection factory, the connection and the command
 * for SqlClient tests, plus a way to build SqlException instances. CreateConnection and
 * CreateCommand both return this same instance, so whatever the code under test sets (CommandText,
 * CommandType, Parameters) stays on the fake for the test to read. Rows supplies the results of
 * every execute call. Failure, when set, replaces those results with a thrown exception. SqlError
 * reaches non-public SqlClient members through reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Zalleren.Data.SqlClient.Tests
{
    /// <summary>A connection whose command answers from a DataTable or throws the given exception.</summary>
    internal sealed class FakeSql : ISqlConnectionFactory, ISqlConnection, ISqlCommand
    {
        public DataTable Rows = new DataTable();
        /// <summary>
        /// When non-null, each Execute method throws it straight from the call rather than
        /// returning a faulted task, because none of these methods is async.
        /// </summary>
        public Exception Failure;
        /// <summary>
        /// Holds the very dictionary that was passed in, so tests can check identity with
        /// Assert.Same.
        /// </summary>
        public IDictionary<string, object> GivenParameters;

        public ISqlConnection CreateConnection() => this;
        public Task OpenAsync(CancellationToken cancellationToken) => Task.FromResult(0);
        public ISqlCommand CreateCommand() => this;
        public string ConnectionString => "";
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        /// <summary>
        /// Write-only: the value is only recorded.
        /// </summary>
        public IDictionary<string, object> Parameters { set => GivenParameters = value; }

        /// <summary>
        /// Builds a new DataTableReader on each call, so every reader starts at the first row of
        /// Rows.
        /// </summary>
        public Task<ISqlDataReader> ExecuteReaderAsync(CancellationToken cancellationToken) =>
            Failure != null ? throw Failure : Task.FromResult<ISqlDataReader>(new Reader(Rows.CreateDataReader()));

        /// <summary>
        /// Reports the number of rows in Rows as the affected count.
        /// </summary>
        public Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken) =>
            Failure != null ? throw Failure : Task.FromResult(Rows.Rows.Count);

        /// <summary>
        /// Returns the first cell of the first row. An empty table makes the row indexer throw
        /// instead of returning null.
        /// </summary>
        public Task<object> ExecuteScalarAsync(CancellationToken cancellationToken) =>
            Failure != null ? throw Failure : Task.FromResult(Rows.Rows[0][0]);

        /// <summary>
        /// Nothing to release, so disposing leaves the fake usable for later calls.
        /// </summary>
        public void Dispose() { }

        /// <summary>SqlException has no public constructor; this builds one with the given error number.</summary>
        public static SqlException SqlError(int number)
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            // Takes the constructor with the most parameters, so one constructor is chosen without
            // naming an exact signature.
            var ctor = typeof(SqlError).GetConstructors(any).OrderByDescending(c => c.GetParameters().Length).First();
            // Fills the arguments by position. The first is the error number, strings get "x",
            // other value types get their default and reference types get null. For example, a
            // constructor taking (int, byte, string) would get (547, 0, "x").
            var args = ctor.GetParameters().Select((p, i) =>
                i == 0 ? number :
                p.ParameterType == typeof(string) ? "x" :
                p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            var error = (SqlError)ctor.Invoke(args);
            // Passing true allows the non-public parameterless constructor to be used.
            var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            typeof(SqlErrorCollection).GetMethod("Add", any).Invoke(errors, new object[] { error });
            var create = typeof(SqlException).GetMethod("CreateException", any, null,
                new[] { typeof(SqlErrorCollection), typeof(string) }, null);
            // The exception is built from a collection holding just this one error, so its Number
            // reads back as the number given.
            return (SqlException)create.Invoke(null, new object[] { errors, "11.0.0" });
        }

        /// <summary>
        /// Adapts DataTableReader to ISqlDataReader. Every member forwards unchanged, and ReadAsync
        /// wraps the synchronous Read in a completed task.
        /// </summary>
        private sealed class Reader : ISqlDataReader
        {
            private readonly DataTableReader _r;
            public Reader(DataTableReader r) { _r = r; }
            public Task<bool> ReadAsync(CancellationToken cancellationToken) => Task.FromResult(_r.Read());
            public void Dispose() => _r.Dispose();
            public object this[int i] => _r[i];
            public object this[string name] => _r[name];
            public int FieldCount => _r.FieldCount;
            public bool GetBoolean(int i) => _r.GetBoolean(i);
            public byte GetByte(int i) => _r.GetByte(i);
            public long GetBytes(int i, long o, byte[] b, int bo, int l) => _r.GetBytes(i, o, b, bo, l);
            public char GetChar(int i) => _r.GetChar(i);
            public long GetChars(int i, long o, char[] b, int bo, int l) => _r.GetChars(i, o, b, bo, l);
            public IDataReader GetData(int i) => _r.GetData(i);
            public string GetDataTypeName(int i) => _r.GetDataTypeName(i);
            public DateTime GetDateTime(int i) => _r.GetDateTime(i);
            public decimal GetDecimal(int i) => _r.GetDecimal(i);
            public double GetDouble(int i) => _r.GetDouble(i);
            public Type GetFieldType(int i) => _r.GetFieldType(i);
            public float GetFloat(int i) => _r.GetFloat(i);
            public Guid GetGuid(int i) => _r.GetGuid(i);
            public short GetInt16(int i) => _r.GetInt16(i);
            public int GetInt32(int i) => _r.GetInt32(i);
            public long GetInt64(int i) => _r.GetInt64(i);
            public string GetName(int i) => _r.GetName(i);
            public int GetOrdinal(string name) => _r.GetOrdinal(name);
            public string GetString(int i) => _r.GetString(i);
            public object GetValue(int i) => _r.GetValue(i);
            public int GetValues(object[] values) => _r.GetValues(values);
            public bool IsDBNull(int i) => _r.IsDBNull(i);
        }
    }
}
