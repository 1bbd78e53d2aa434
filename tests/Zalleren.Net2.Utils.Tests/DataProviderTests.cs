/*
 * Checks DataProvider's query, procedure, scalar and settings helpers against a TdsServer that
 * answers every command with no rows, so each call shows what a helper returns when the database
 * has nothing. StandInFixture starts the server once per test class and points the static
 * DataProvider.ConnectionString at it.
 */
using System;
using System.Data.SqlClient;
using SqlServerStandIn;
using Xunit;

namespace Zalleren.Net2.Utils.Tests
{
    /// <summary>DataProvider against the SQL Server stand-in on 127.0.0.1, which answers every command with no rows.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public StandInFixture()
        {
            Server = new TdsServer(0);
            Server.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + Server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public TdsServer Server { get; }

        public void Dispose() => Server.Dispose();
    }

    public class DataProviderTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The fixture is never used here; asking for it makes xUnit start the server and set the
        /// connection string before any test runs.
        /// </summary>
        public DataProviderTests(StandInFixture fixture)
        {
        }

        [Fact]
        public void Queries_and_procedures_run_on_the_configured_server()
        {
            Assert.True(DataProvider.DatabaseReady());
            Assert.Equal(0, DataProvider.GetDataSet("SELECT * FROM tdept WHERE DeptID = @id", new SqlParameter("@id", 1)).Tables[0].Rows.Count);
            // No rows are affected, so the reported count is 0 or less.
            Assert.True(DataProvider.ExecuteNonQuery("opsGetACU", new SqlParameter("@Address", 5)) <= 0);
            Assert.Contains("Initial Catalog=master", DataProvider.ConnectionStringNet2Master);
        }

        [Fact]
        public void Missing_scalar_gives_the_default()
        {
            // When no row comes back, the supplied default is returned: -1 here, null for the
            // typeof(string) overload and 0 for the procedure call.
            Assert.Equal(-1, DataProvider.ExecuteScalar("SELECT COUNT(*) FROM tdept", -1));
            Assert.Null(DataProvider.ExecuteScalar("SELECT Name FROM tdept", typeof(string)));
            Assert.Equal(0, DataProvider.ExecuteScalar("GetFirmwareUpdateRequired", new SqlParameter("@Address", 5)));
        }

        [Fact]
        public void Missing_settings_read_as_absent_and_the_system_proxy_is_used()
        {
            // A missing setting reads as null from GetApplicationSetting but as an empty string
            // from the String variant.
            Assert.Null(DataProvider.GetApplicationSetting("Login", "MfaTurnedOn", "System"));
            Assert.Equal(string.Empty, DataProvider.GetApplicationSettingString("Login", "MfaTurnedOn", "System"));
            Assert.Null(DataProvider.GetOemSetting("DefaultDepartment"));
            // With no stored setting, the system proxy is reported as in use.
            Assert.True(DataProvider.GetUseSystemProxy());
        }
    }
}
