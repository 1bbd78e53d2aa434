using System;
using System.Xml;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    /// <summary>
    /// Points the data code at the SQL Server stand-in on a free 127.0.0.1 port, and the registry's
    /// Directory value at this test's output folder, where the build copies the firmware manifest that
    /// ships with the comms server (Settings reads \Common\Communications\FirmwareVersions.xml there).
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly SqlServerStandIn.TdsServer _server;

        public StandInFixture()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegistryFunctions.GetRegistryKey("Zalleren.NET2")))
                key.SetValue("Directory", output);
            _server = new SqlServerStandIn.TdsServer(0);
            _server.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<StandInFixture>
    {
    }

    [Collection("server")]
    public class CommsServerTests
    {
        private const string Error = "<Net2>error</Net2>";

        private static string Command(string functionCode, string more = "")
        {
            return "<Net2><CommsServer><FunctionCode>" + functionCode + "</FunctionCode></CommsServer>" + more + "</Net2>";
        }

        // Start applies the database updates first; against the stand-in they stop at
        // DatabaseUpdater.UpdatePeripheralSuffixes (its query text is in the string table that is not
        // in the source, so no result set comes back), which Start logs. Stop then ends the jobs.
        [Fact]
        public void START_and_STOP_commands_start_and_stop_the_server()
        {
            using (var server = new CommsServer())
            {
                Assert.Equal("<Net2>yes</Net2>", server.DoCommand(Command("START")));
                Assert.Equal("<Net2>no</Net2>", server.DoCommand(Command("STOP")));
                Assert.False(FingerprintWorker.Listening);
            }
        }

        private static T Field<T>(Type type, string name)
        {
            return (T)type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        }

        // Start stops at the database update (above), so the jobs it starts after that update are
        // started here with its own calls in its order; Stop must end each of them.
        [Fact]
        public void STOP_ends_the_jobs_that_START_launches()
        {
            using (var server = new CommsServer())
            using (var channels = new CommsChannels())
            {
                EmailSpooler.StartWorkers(false);
                DbBackgroundTasks.Start();
                CheckpointControlSingleton.Instance.Init();
                OccupancyManagementSingleton.Instance.Start(channels);
                AdministerNet2Services.Start();
                FingerprintWorker.StartListener();
                Zalleren.Net2.DisclosureService.DisclosureSrv.Start();

                var monitor = Field<System.Threading.Thread>(typeof(EmailSpooler), "_queueMonitorThread");
                var status = Field<System.Threading.Thread>(typeof(AdministerNet2Services), "_updateStatusThread");
                Assert.True(monitor.IsAlive);
                Assert.True(status.IsAlive);
                Assert.True(FingerprintWorker.Listening);

                server.Stop();

                Assert.True(monitor.Join(5000));
                Assert.False(Field<bool>(typeof(AdministerNet2Services), "_running"));
                Assert.Null(Field<System.Threading.Thread>(typeof(DbBackgroundTasks), "_dbBackroundTasksThread"));
                Assert.Null(Field<System.Threading.Thread>(typeof(Zalleren.Net2.DisclosureService.DisclosureSrv), "_disclosureServiceThread"));
                Assert.False(FingerprintWorker.Listening);
            }
        }

        [Fact]
        public void A_partition_command_reaches_partition_management()
        {
            using (var server = new CommsServer())
            {
                var evt = new Zalleren.Net2.CommsServerUtils.Net2Event(1u);
                Assert.False(new PartitionManagement(evt).Verification());

                server.DoCommand(Command("ADDPARTITIONS", "<Partition>0</Partition>"));
                Assert.True(new PartitionManagement(evt).Verification());

                server.DoCommand(Command("DELETEPARTITIONS", "<Partition>0</Partition>"));
                Assert.False(new PartitionManagement(evt).Verification());
            }
        }

        // The fire door procedure call fails (the server answers it with an error), so the open
        // fire doors command reports the failure.
        [Fact]
        public void A_failed_fire_door_procedure_call_fails_the_command()
        {
            var error = new System.IO.BinaryWriter(new System.IO.MemoryStream());
            byte[] text = System.Text.Encoding.Unicode.GetBytes("Could not find stored procedure");
            error.Write((byte)0xAA); error.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
            error.Write(2812); error.Write((byte)62); error.Write((byte)16);
            error.Write((ushort)(text.Length / 2)); error.Write(text); error.Write((byte)0); error.Write((byte)0); error.Write(1);
            error.Write((byte)0xFD); error.Write((ushort)0x02); error.Write((ushort)0); error.Write(0L);

            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            using (var server = new CommsServer())
            {
                sql.Answer("p_Net2_AddUpdateAlarmModes", ((System.IO.MemoryStream)error.BaseStream).ToArray());
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    Assert.Equal("<Net2><ACU>Failed</ACU></Net2>", server.DoCommand(Command("OPENFIREDOORS", "<DoorAddress>5</DoorAddress>")));
                    Assert.True(sql.Sent("p_Net2_AddUpdateAlarmModes"));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }

        // Malformed XML, a document without a function code and an unknown function code are refused.
        [Theory]
        [InlineData("<Net2><CommsServer>")]
        [InlineData("<Net2><Other/></Net2>")]
        [InlineData("<Net2><CommsServer><FunctionCode>NOSUCHCODE</FunctionCode></CommsServer></Net2>")]
        public void A_malformed_command_is_refused(string command)
        {
            using (var server = new CommsServer())
            {
                Assert.Equal(Error, server.DoCommand(command));
            }
        }
    }
}
