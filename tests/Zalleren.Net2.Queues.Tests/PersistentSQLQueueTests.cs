using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using SqlServerStandIn;
using Xunit;

// The queue is a process-wide singleton that lives once per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Net2.Queues.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in, points the data path (HKLM, as the service reads it) at a
    /// temp folder holding statements left by an earlier run, then creates the queue.
    /// </summary>
    public sealed class QueueFixture : IDisposable
    {
        private const string ConfigKey = @"SOFTWARE\Zalleren Access\Authorise\Configuration";
        private readonly object _oldDataPath;
        private readonly TdsServer _server = new TdsServer(0);

        public QueueFixture()
        {
            _server.Start();
            Root = Path.Combine(Path.GetTempPath(), "QueuesTests" + Guid.NewGuid().ToString("N"));
            Folder = Path.Combine(Root, "Server Data");
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "3.dat"), "UPDATE t SET a = 1");
            File.WriteAllText(Path.Combine(Folder, "10.dat"), "UPDATE t SET a = 2");
            File.WriteAllText(Path.Combine(Folder, "5.dat"), "");

            using (var key = Registry.LocalMachine.CreateSubKey(ConfigKey))
            {
                _oldDataPath = key.GetValue("Data Path");
                key.SetValue("Data Path", Root);
            }

            PersistentSQLQueue.DbConnectionString = "Data Source=127.0.0.1," + _server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            Queue = PersistentSQLQueue.Instance;
            FilesAtStart = Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            NextIdAtStart = PersistentSQLQueue.MsgID;
        }

        public string Root { get; }
        public string Folder { get; }
        public PersistentSQLQueue Queue { get; }
        public string[] FilesAtStart { get; }
        public ulong NextIdAtStart { get; }

        public bool WaitUntilEmpty()
        {
            var clock = Stopwatch.StartNew();
            while (Directory.GetFiles(Folder).Length > 0 && clock.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }

            return Directory.GetFiles(Folder).Length == 0;
        }

        public void Dispose()
        {
            Queue.Dispose();
            _server.Dispose();
            using (var key = Registry.LocalMachine.CreateSubKey(ConfigKey))
            {
                if (_oldDataPath == null) key.DeleteValue("Data Path", false);
                else key.SetValue("Data Path", _oldDataPath);
            }

            Directory.Delete(Root, true);
        }
    }

    public class PersistentSQLQueueTests : IClassFixture<QueueFixture>
    {
        private readonly QueueFixture _fixture;

        public PersistentSQLQueueTests(QueueFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Statements_left_on_disk_are_kept_and_run_with_the_next_one()
        {
            // The empty file is dropped; ids go on above the highest one found.
            Assert.Equal(new[] { "10.dat", "3.dat" }, _fixture.FilesAtStart);
            Assert.Equal(11UL, _fixture.NextIdAtStart);

            _fixture.Queue.EnqueueExecuteNonQuery("UPDATE t SET a = 3");

            Assert.True(_fixture.WaitUntilEmpty());
        }

        [Fact]
        public void A_queued_statement_runs_and_its_file_is_removed()
        {
            _fixture.WaitUntilEmpty();
            _fixture.Queue.EnqueueExecuteNonQuery("DELETE FROM t WHERE a = 4");

            Assert.True(_fixture.WaitUntilEmpty());
        }

        [Fact]
        public void An_unreachable_database_keeps_the_statement_and_the_queue_running()
        {
            _fixture.WaitUntilEmpty();
            var connection = PersistentSQLQueue.DbConnectionString;
            PersistentSQLQueue.DbConnectionString = "Data Source=127.0.0.1,1;User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=1";
            _fixture.Queue.EnqueueExecuteNonQuery("UPDATE t SET a = 5");
            Thread.Sleep(3000);
            Assert.Single(Directory.GetFiles(_fixture.Folder));

            PersistentSQLQueue.DbConnectionString = connection;
            _fixture.Queue.EnqueueExecuteNonQuery("UPDATE t SET a = 6");

            Assert.True(_fixture.WaitUntilEmpty());
        }

        [Fact]
        public void An_empty_statement_is_refused()
        {
            Assert.Throws<ArgumentException>(() => _fixture.Queue.EnqueueExecuteNonQuery(""));
        }
    }
}
