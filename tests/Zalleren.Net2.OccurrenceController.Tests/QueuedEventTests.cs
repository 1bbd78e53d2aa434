using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Queues;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.OccurrenceController.Tests
{
    /// <summary>
    /// An event the comms server could not write directly, queued on the persistent queue (060) as
    /// Net2EventDAO (036) queues it, run against the SQL Server stand-in, and handed on to the
    /// subscribers of the occurrence controller. The relay gives nsp_WriteEvent the one row (an int)
    /// it returns on SQL Server, where the stand-in gives none.
    /// </summary>
    public sealed class QueuedEventTests : IDisposable
    {
        private const string ConfigKey = @"SOFTWARE\Zalleren Access\Authorise\Configuration";
        private readonly SqlRelay _sql = new SqlRelay();
        private readonly string _root = Path.Combine(Path.GetTempPath(), "QueuedEvent" + Guid.NewGuid().ToString("N"));
        private readonly object _oldDataPath;

        public QueuedEventTests()
        {
            _sql.Answer("nsp_WriteEvent", OneRow());
            using (var key = Registry.LocalMachine.CreateSubKey(ConfigKey))
            {
                _oldDataPath = key.GetValue("Data Path");
                key.SetValue("Data Path", _root);
            }

            PersistentSQLQueue.DbConnectionString = _sql.ConnectionString;
        }

        public void Dispose()
        {
            PersistentSQLQueue.Instance.Dispose();
            _sql.Dispose();
            using (var key = Registry.LocalMachine.CreateSubKey(ConfigKey))
            {
                if (_oldDataPath == null) key.DeleteValue("Data Path", false);
                else key.SetValue("Data Path", _oldDataPath);
            }

            Directory.Delete(_root, true);
        }

        [Fact]
        public void A_queued_event_reaches_the_subscriber_of_its_device()
        {
            var postBox = new OccurrencePostBox();
            var registrar = new OccurrenceRegistrar(new OccurrenceDistributor(postBox));
            var ticket = Guid.NewGuid();
            var interest = new DeviceInterest(ticket);
            interest.AddSearchCriterion(DeviceInterestCriteria.ByDeviceAddress, 4001u);
            interest.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);
            Assert.True(registrar.AddDeviceInterest(interest.InterestRequestXml, new Dictionary<Guid, List<INet2Notify>>(), new ReaderWriterLock(), 1));

            // The statement Net2EventDAO.WriteEventToDB queues for an event it could not write.
            PersistentSQLQueue.Instance.EnqueueExecuteNonQuery(
                "EXEC nsp_WriteEvent @EventTime = '2024-01-02T03:04:05', @EventType = 20, @EventSubType = 0, @Address = 4001, " +
                "@SubAddr = 1, @CardNo = 42, @UserID = 5, @Details = N'Door 1'");

            var got = new List<INet2Notify>();
            var clock = Stopwatch.StartNew();
            while (got.Count == 0 && clock.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
                OccurrenceThrottle.Instance.ThrottleNotifyQueue();
                got.AddRange(postBox.CollectPostBoxContent(ticket));
            }

            var evt = Assert.IsType<Net2DbEvent>(Assert.Single(got));
            Assert.Equal(4001u, evt.Addrs);
            Assert.Equal(42u, evt.CardNumber);
            Assert.Equal("Door 1", evt.EventDetail);
        }

        /// <summary>COLMETADATA (one int column), ROW (1), DONE (MS-TDS 2.2.7).</summary>
        private static byte[] OneRow()
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)1); w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); w.Write((byte)0);
            w.Write((byte)0xD1); w.Write(1);
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(1L);
            return ((MemoryStream)w.BaseStream).ToArray();
        }
    }
}
