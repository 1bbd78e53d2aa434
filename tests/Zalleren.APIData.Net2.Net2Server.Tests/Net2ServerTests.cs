/*
 * Runs the users service and its error mapping against a local TDS server, along with a few
 * standalone helpers. StandInFixture starts the server and builds one ISqlClient whose connection
 * string takes the server's port. xUnit creates the fixture once for the class and disposes it
 * afterwards, so every test shares that client. Each test makes its own service instance through
 * Users(), with Principal supplying a fixed caller. The error-number tests build real SqlException
 * objects through reflection and pass them to MapException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using SqlServerStandIn;
using Xunit;
using Zalleren.APIData;
using Zalleren.APIData.Net2;
using Zalleren.APIData.Net2.Net2Server;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.APIData.Net2.Net2Server.MappingProfiles;
using Zalleren.APIData.Net2.Services;
using Zalleren.Data.SqlClient;

namespace Zalleren.APIData.Net2.Net2Server.Tests
{
    /// <summary>The SQL Server stand-in on a free 127.0.0.1 port; it answers every query with no rows.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            Server = new TdsServer(0);
            // Started before the client is built, so the server is listening by the time any test
            // connects.
            Server.Start();
            // Only the user and user-token profiles are registered; this mapper has no mappings
            // for any other type.
            var mapper = new MapperConfiguration(c => { c.AddProfile<UserMappingProfile>(); c.AddProfile<UserTokenMappingProfile>(); }).CreateMapper();
            // Connect Timeout=5 caps how long a test waits if the server cannot be reached.
            SqlClient = new SqlClient(new SqlConnectionFactory(
                "Data Source=127.0.0.1," + Server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5"), mapper);
        }

        public TdsServer Server { get; }

        public ISqlClient SqlClient { get; }

        /// <summary>
        /// Stops the server when xUnit disposes the fixture after the class's last test.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// Fixed caller for the service, with user id 1 and client id "client", so no request context
    /// is needed.
    /// </summary>
    sealed class Principal : ICurrentPrincipalService
    {
        public int? GetUserId() => 1;
        public string GetClientId() => "client";
    }

    public class Net2ServerTests : IClassFixture<StandInFixture>
    {
        readonly ISqlClient _sqlClient;

        public Net2ServerTests(StandInFixture fixture)
        {
            _sqlClient = fixture.SqlClient;
        }

        /// <summary>
        /// Builds a new service instance over the shared client on each call; the remaining
        /// arguments are passed as they stand.
        /// </summary>
        IUsersServiceLocal Users() =>
            new Net2ServerUsersService(_sqlClient, CancellationToken.None, null, 4, new Principal(), null);

        [Fact]
        public async Task Users_list_answers_through_the_local_interface()
        {
            // The server answers with no rows, so the list is expected to be empty; a null result
            // would fail Assert.Empty.
            Assert.Empty(await Users().GetAllAsync());
        }

        [Fact]
        public async Task Unknown_user_is_not_found()
        {
            // No row comes back for id 5, and the service must report that as not found.
            await Assert.ThrowsAsync<DataServiceDataNotFoundException>(() => Users().GetByIdAsync(5));
        }

        [Fact]
        public async Task Null_user_id_is_not_found()
        {
            // A null id is reported the same way as a missing row, not as an argument error.
            await Assert.ThrowsAsync<DataServiceDataNotFoundException>(() => Users().GetByIdAsync(null));
        }

        [Fact]
        public async Task Pin_of_wrong_length_is_refused_before_any_write()
        {
            // A five-character PIN is refused with a validation error.
            var error = await Assert.ThrowsAsync<DataServiceDataValidationException>(
                () => Users().AddAsync(new User { FirstName = "A", PIN = "12345" }));
            // The validation error dictionary must name the PIN field.
            Assert.Contains("PIN", error.ValidationErrors.Keys);
        }

        [Fact]
        public async Task Tokens_of_unknown_user_are_not_found()
        {
            // User 5 has no row, so asking for its token 7 is expected to fail as not found.
            await Assert.ThrowsAsync<DataServiceDataNotFoundException>(() => Users().GetUserTokenByTokenIdAsync(5, 7));
        }

        [Theory]
        [InlineData(DataConstants.EntityWithIdentifierDoesNotExistCode, typeof(DataServiceDataNotFoundException))]
        [InlineData(DataConstants.OtherOperationInProgressCode, typeof(DataServiceDataValidationException))]
        [InlineData(245, typeof(DataServiceException))]
        public void Sql_error_numbers_are_mapped(int number, Type expected)
        {
            // Assert.IsType checks the exact type, so the 245 row proves the base
            // DataServiceException itself comes back and not a subclass. The second argument, 3,
            // is passed as given.
            var mapped = MapException.Map(SqlError(number), 3);
            Assert.IsType(expected, mapped);
        }

        [Fact]
        public void Data_service_errors_pass_through_unchanged()
        {
            var error = new DataServiceUnauthorizedException();
            // Assert.Same checks that an exception already in the data-service family comes back
            // as the same instance, not wrapped.
            Assert.Same(error, MapException.Map(error, 1));
        }

        [Fact]
        public void Mfa_codes_are_standard_codes()
        {
            // Each of the five multi-factor codes must be known to the standard validation table
            // and yield an exception.
            foreach (var code in new[] { ErrorCodesMFA.MfaChallengeToken, ErrorCodesMFA.TooManyChallengeAttempts,
                         ErrorCodesMFA.MfaUserLockedOut, ErrorCodesMFA.MfaNotAuthorizedToSendMfaToNoEmail, ErrorCodesMFA.MfaAlreadyRegistered })
                Assert.NotNull(DataServiceValidationErrors.Exception(code));
        }

        [Fact]
        public void Week_runs_monday_to_sunday()
        {
            // A Sunday afternoon is used so the test pins down which week a Sunday belongs to.
            var sunday = new DateTime(2024, 6, 9, 15, 0, 0);
            // The week begins at midnight of the Monday six days earlier, and the time of day is
            // dropped.
            Assert.Equal(new DateTime(2024, 6, 3), sunday.BeginningOfWeek());
            // The week ends one tick before the following Monday's midnight, so the whole Sunday,
            // 15:00 included, falls in the same week.
            Assert.Equal(new DateTime(2024, 6, 10).AddTicks(-1), sunday.EndOfWeek());
        }

        /// <summary>
        /// Builds an SqlException that carries one SqlError with the given number, using reflection
        /// on members of System.Data.SqlClient that are not public.
        /// </summary>
        static System.Data.SqlClient.SqlException SqlError(int number)
        {
            // SqlException has no public constructor: build one through its internal factory.
            var errorCtor = typeof(System.Data.SqlClient.SqlError).GetConstructors(
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)[0];
            var args = new List<object>();
            // The first non-public SqlError constructor is filled by parameter type. Every int
            // gets the error number, strings get "x", bytes get 16 and uints get 0. Other value
            // types get their default, and reference types get null.
            foreach (var p in errorCtor.GetParameters())
                args.Add(p.ParameterType == typeof(int) ? (object)number
                    : p.ParameterType == typeof(string) ? "x"
                    : p.ParameterType == typeof(byte) ? (object)(byte)16
                    : p.ParameterType == typeof(uint) ? (object)0u
                    : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null);
            var error = errorCtor.Invoke(args.ToArray());
            // The collection's constructor and its Add method are not public either, so both go
            // through reflection. The error must be added before the exception is created from the
            // collection.
            var collection = (System.Data.SqlClient.SqlErrorCollection)Activator.CreateInstance(
                typeof(System.Data.SqlClient.SqlErrorCollection), true);
            typeof(System.Data.SqlClient.SqlErrorCollection).GetMethod("Add",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(collection, new[] { error });
            // CreateException is looked up by its exact parameter list (collection, string) so the
            // right overload is chosen; the string argument is passed as given.
            return (System.Data.SqlClient.SqlException)typeof(System.Data.SqlClient.SqlException).GetMethod("CreateException",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static, null,
                new[] { typeof(System.Data.SqlClient.SqlErrorCollection), typeof(string) }, null).Invoke(null, new object[] { collection, "7.0" });
        }
    }
}
