/*
 * Checks TdsServer through the standard SqlClient provider. A class fixture starts one server on a
 * free port for all tests in the class and builds a connection string to it. The tests send a
 * plain query, a stored procedure call, statements without a select (with and without parameters)
 * and transactions. They expect empty results, zero rows affected, a zero return value and no
 * exceptions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>Starts the stand-in on a free 127.0.0.1 port for the tests of this class.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // Server.Port after Start.
            Server = new TdsServer(0);
            Server.Start();
            // Initial Catalog=Net2 is the database name that connection.Database reports after
            // Open in the first test.
            ConnectionString = "Data Source=127.0.0.1," + Server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public TdsServer Server { get; }

        public string ConnectionString { get; }

        public void Dispose() => Server.Dispose();
    }

    public class SqlServerStandInTests : IClassFixture<StandInFixture>
    {
        private readonly string _connectionString;

        public SqlServerStandInTests(StandInFixture fixture)
        {
            // xUnit passes the one shared fixture to every test's new class instance.
            _connectionString = fixture.ConnectionString;
        }

        [Fact]
        public void Query_gets_an_empty_result()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var dataSet = new DataSet();
                // SqlDataAdapter opens and closes the connection itself, so Fill works before Open
                // is called. The result still contains one table, with zero rows.
                new SqlDataAdapter("SELECT * FROM tdept", connection).Fill(dataSet);
                Assert.Equal(0, dataSet.Tables[0].Rows.Count);

                connection.Open();
                Assert.Equal("Net2", connection.Database);
                // ExecuteScalar gives null because the result has no rows, even for COUNT(*).
                Assert.Null(new SqlCommand("SELECT COUNT(*) FROM tdept", connection).ExecuteScalar());
                using (var reader = new SqlCommand("SELECT * FROM tdept", connection).ExecuteReader())
                    Assert.False(reader.Read());
            }
        }

        [Fact]
        public void Procedure_call_gets_an_empty_result()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // CommandType.StoredProcedure sends the name as a procedure call with the
                // parameters below, not as SQL text.
                var command = new SqlCommand("NET2_AddTDEPT", connection) { CommandType = CommandType.StoredProcedure };
                command.Parameters.Add("@deptName", SqlDbType.NVarChar, 50).Value = "x";
                command.Parameters.Add("@deptId", SqlDbType.Int).Value = 3;
                // The return value parameter is read after Fill and holds 0.
                var returnValue = command.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;

                var dataSet = new DataSet();
                new SqlDataAdapter(command).Fill(dataSet);
                Assert.Equal(0, dataSet.Tables[0].Rows.Count);
                Assert.Equal(0, returnValue.Value);
            }
        }

        // A batch and a parameterised statement (sent as sp_executesql) that do not select affect no rows.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Statement_without_select_affects_no_rows(bool parameterised)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                // Only the parameterised case adds @DEPTID, so the two cases differ just in how
                // the statement is sent.
                var command = new SqlCommand("DELETE FROM tdept WHERE deptid = " + (parameterised ? "@DEPTID" : "5"), connection);
                if (parameterised) command.Parameters.AddWithValue("@DEPTID", 5);
                // ExecuteNonQuery returns the number of rows affected, which must be 0.
                Assert.Equal(0, command.ExecuteNonQuery());
            }
        }

        [Fact]
        public void Transaction_commits_and_rolls_back()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    Assert.Equal(0, new SqlCommand("UPDATE tdept SET name = 'x'", connection, transaction).ExecuteNonQuery());
                    // Commit here and Rollback below only have to complete without an exception;
                    // nothing else about them is asserted.
                    transaction.Commit();
                }
                using (var transaction = connection.BeginTransaction())
                    transaction.Rollback();
            }
        }
    }
}
