using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Xunit;
using Zalleren.Data.SqlClient.Adapters;

namespace Zalleren.Data.SqlClient.Tests
{
    public class SqlClientTests
    {
        public class Door
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        private readonly FakeSql _sql = new FakeSql();

        private SqlClient Client()
        {
            var mapper = new MapperConfiguration(c => c.CreateMap<IDataRecord, Door>()
                .ForMember(d => d.Id, o => o.MapFrom(r => (int)r["DoorId"]))
                .ForMember(d => d.Name, o => o.MapFrom(r => (string)r["DoorName"]))).CreateMapper();
            return new SqlClient(_sql, mapper);
        }

        [Fact]
        public async Task RowsAreMappedAndParametersPassedOn()
        {
            _sql.Rows.Columns.Add("DoorId", typeof(int));
            _sql.Rows.Columns.Add("DoorName", typeof(string));
            _sql.Rows.Rows.Add(1, "Front");
            _sql.Rows.Rows.Add(2, "Back");
            var parameters = new Dictionary<string, object> { { "@site", 3 } };

            var doors = (await Client().GetCollectionAsync<Door>("select", parameters, CancellationToken.None)).ToList();

            Assert.Equal(new[] { "Front", "Back" }, doors.Select(d => d.Name));
            Assert.Equal(2, doors[1].Id);
            Assert.Same(parameters, _sql.GivenParameters);
        }

        [Fact]
        public async Task SimpleTypeNeedsExactlyOneColumn()
        {
            _sql.Rows.Columns.Add("DoorId", typeof(int));
            _sql.Rows.Rows.Add(5);
            Assert.Equal(5, await Client().GetSingleAsync<int>("select", CancellationToken.None));

            _sql.Rows.Columns.Add("DoorName", typeof(string));
            await Assert.ThrowsAsync<ArgumentException>(() => Client().GetSingleAsync<int>("select", CancellationToken.None));
        }

        [Fact]
        public async Task SingleReadOfANullValueIsNull()
        {
            _sql.Rows.Columns.Add("DoorName", typeof(string));
            _sql.Rows.Rows.Add(DBNull.Value);

            Assert.Null(await Client().GetSingleAsync<string>("select", CancellationToken.None));
        }

        [Fact]
        public void ArrayParameterFillsItsInListAndANullValueIsSentAsNull()
        {
            using (var command = new SqlCommand("SELECT * FROM Doors WHERE DoorID IN (@ids) AND Name = @name"))
            {
                command.AsAdapter().Parameters = new Dictionary<string, object> { { "ids", new[] { 4, 5 } }, { "@name", null } };

                Assert.Equal("SELECT * FROM Doors WHERE DoorID IN (@ids1,@ids2) AND Name = @name", command.CommandText);
                Assert.Equal(DBNull.Value, command.Parameters["@name"].Value);
            }
        }

        [Fact]
        public async Task SingleReadOfNoRowsIsKeyNotFound()
        {
            _sql.Rows.Columns.Add("DoorId", typeof(int));

            await Assert.ThrowsAsync<KeyNotFoundException>(() => Client().GetSingleAsync<int>("select", CancellationToken.None));
        }

        [Theory]
        [InlineData("Op_Reinstate_Doors", CommandType.StoredProcedure)]
        [InlineData("SELECT * FROM Doors WHERE DoorID = @doorId", CommandType.Text)]
        public async Task ProcedureNameRunsAsProcedureCall(string query, CommandType expected)
        {
            await Client().ExecuteNonQueryAsync(query, new Dictionary<string, object> { { "@doorId", 1 } }, CancellationToken.None);

            Assert.Equal(expected, _sql.CommandType);
        }

        [Theory]
        [InlineData(-2, typeof(TimeoutException))]
        [InlineData(18456, typeof(UnauthorizedAccessException))]
        [InlineData(18452, typeof(UnauthorizedAccessException))]
        [InlineData(547, typeof(ArgumentException))]
        [InlineData(207, typeof(KeyNotFoundException))]
        public async Task SqlErrorNumberMapsToItsException(int number, Type expected)
        {
            _sql.Failure = FakeSql.SqlError(number);

            var ex = await Assert.ThrowsAnyAsync<Exception>(() => Client().ExecuteAsync("exec", null, CancellationToken.None));

            Assert.IsType(expected, ex);
            Assert.Same(_sql.Failure, ex.InnerException);
        }

        [Fact]
        public async Task UnmappedSqlErrorIsRethrownAsItIs()
        {
            _sql.Failure = FakeSql.SqlError(SqlExceptionErrorNumber.INCORRECTSYNTAX);

            var ex = await Assert.ThrowsAsync<SqlException>(() => Client().ExecuteScalarAsync("select", CancellationToken.None));

            Assert.Equal(156, ex.Number);
        }
    }
}
