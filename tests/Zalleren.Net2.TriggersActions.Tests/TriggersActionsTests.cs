using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.IOBoardInterface;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions.Tests
{
    /// <summary>The database is the SQL Server stand-in (empty answers: no rule, door or ACU rows).</summary>
    public sealed class DatabaseFixture : IDisposable
    {
        private readonly TdsServer _server = new TdsServer(0);

        public DatabaseFixture()
        {
            _server.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            Net10Ctrl.Instance.Source = DataProvider.ConnectionString;
        }

        public void Dispose() => _server.Dispose();
    }

    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>A due rule action turning into the command raised to the engine.</summary>
    [Collection("Database")]
    public class RuleActionTests
    {
        private static List<XmlDocument> Process(ActionDetail action)
        {
            var raised = new List<XmlDocument>();
            var processor = new TAActionProcessor(Net10Ctrl.Instance);
            processor.Stop();
            processor.RunActionEvent += (s, e) => raised.Add(e.xmldoc);
            processor.ProcessAction(action);
            return raised;
        }

        private static ActionDetail ActionRow(ActionTypeEnum type, string dataEx, DateTime? expires = null)
        {
            var table = new DataTable();
            foreach (var column in new[] { "ActionID", "Action", "Priority", "When", "Expires", "Interval", "ControlUnitID", "Data", "DataEx" })
                table.Columns.Add(column, typeof(object));
            table.Rows.Add(7, (int)type, 0, DBNull.Value, (object)expires ?? DBNull.Value, DBNull.Value, 12, 3, dataEx);
            return new ActionDetail(table.Rows[0]);
        }

        [Fact]
        public void XmlRuleActionRaisesItsCommand()
        {
            var raised = Process(ActionRow(ActionTypeEnum.Xml, "<RuleID>5</RuleID><UserID>9</UserID><net2 command=\"opendoor\"/>"));

            var command = Assert.Single(raised);
            Assert.Equal("opendoor", command.SelectSingleNode("root/net2/@command").Value);
        }

        [Fact]
        public void RelayRuleActionRaisesADoorControlCommand()
        {
            var raised = Process(ActionRow(ActionTypeEnum.ActivateRelay, "<RuleID>5</RuleID>"));

            Assert.Equal("toControl", Assert.Single(raised).DocumentElement.Name);
        }

        [Fact]
        public void ExpiredActionIsDroppedWithoutACommand()
        {
            Assert.Empty(Process(ActionRow(ActionTypeEnum.Xml, "<net2/>", DateTime.Now.AddMinutes(-1))));
        }

        [Fact]
        public void ActionDataExFieldsOverrideTheRow()
        {
            var action = ActionRow(ActionTypeEnum.ActivateRelay, "<RuleID>5</RuleID><DoorID>44</DoorID><Delay>true</Delay><UserID>9</UserID>");

            Assert.Equal(new object[] { 7, 5, 44, true, 9, 3L }, new object[] { action.ActionID, action.RuleID, action.Address, action.IsDelayed, action.UserID, action.Data });
        }

        [Fact]
        public void EventActionWithoutUserTakesTheEventUserOrMinusOne()
        {
            Assert.Equal(-1, ActionRow(ActionTypeEnum.CreateEvent, "<EventID>3</EventID>").UserID);
        }
    }

    /// <summary>The command queue lets one action run per board at a time.</summary>
    public class ActionArbitratorTests
    {
        [Fact]
        public void OneActionPerBoardUntilReleased()
        {
            var arbitrator = new ActionArbitrator();

            Assert.True(arbitrator.CanWeCurrentlyProcessThisAction(42));
            Assert.False(arbitrator.CanWeCurrentlyProcessThisAction(42));
            Assert.True(arbitrator.CanWeCurrentlyProcessThisAction(43));
            arbitrator.RemoveBusySerialNumber(42);
            Assert.True(arbitrator.CanWeCurrentlyProcessThisAction(42));
        }

        [Fact]
        public void BoardlessActionsShareOneSlot()
        {
            var arbitrator = new ActionArbitrator();

            Assert.True(arbitrator.CanWeCurrentlyProcessThisAction(0));
            Assert.False(arbitrator.CanWeCurrentlyProcessThisAction(0));
            arbitrator.ResetActonWithoutSerialNumberPossible();
            Assert.True(arbitrator.CanWeCurrentlyProcessThisAction(0));
        }
    }

    /// <summary>
    /// The scheduled jobs of ActionProcessor's queue (time zones, holidays, access levels,
    /// anti-passback), called as its poll loop calls them.
    /// </summary>
    [Collection("Database")]
    public class ScheduledJobTests
    {
        private static object Job(string name, params object[] args)
        {
            var processor = (ActionProcessor)FormatterServices.GetUninitializedObject(typeof(ActionProcessor));
            MethodInfo method = typeof(ActionProcessor).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance, null, new[] { typeof(ActionDetail) }, null);
            return method.Invoke(processor, args);
        }

        private static ActionDetail Action(int address, long data) => new ActionDetail { ActionID = 3, Address = address, Data = data };

        [Theory]
        [InlineData("UpdateTimezone")]
        [InlineData("UpdatePublicHolidays")]
        public void UploadToAnUnknownControllerStaysQueued(string job)
        {
            // No active ACU at the address: true keeps the action for a later pass.
            Assert.True((bool)Job(job, Action(5, 2)));
        }

        [Theory]
        [InlineData(58)]
        [InlineData(2)]
        public void AccessLevelOutOfRangeOrForAnUnknownControllerIsDone(long level)
        {
            Assert.False((bool)Job("UpdateAccessLevel", Action(5, level)));
        }

        [Fact]
        public void ResetAntiPassbackRaisesTheResetAndCompletes()
        {
            var processor = (ActionProcessor)FormatterServices.GetUninitializedObject(typeof(ActionProcessor));
            XmlDocument raised = null;
            processor.RunActionEvent += (s, e) => raised = e.xmldoc;

            var stayOpen = (bool)typeof(ActionProcessor).GetMethod("ResetAntiPassback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(processor, new object[] { Action(0, 0) });

            Assert.False(stayOpen);
            Assert.Equal("resetantipassback", raised.DocumentElement.GetAttribute("command"));
        }

        [Fact]
        public void NoNextPublicHolidayGivesNull()
        {
            Assert.Null(typeof(ActionProcessor).GetMethod("GetNextPublicHoliday", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
        }
    }

    /// <summary>Whether a delayed rule's trigger still holds when its action falls due.</summary>
    [Collection("Database")]
    public class TriggerValidationTests
    {
        [Theory]
        [InlineData(Net2RuleTypes.TRUE_BATTERY_LOW, true)]      // no door row reads as -1, which is low
        [InlineData(Net2RuleTypes.TRUE_INPUT_ACTIVE, false)]    // no input row matches neither state
        [InlineData(Net2RuleTypes.TRUE_ACU_ONLINE, true)]       // no door row converts to true (online)
        [InlineData(Net2RuleTypes.TRUE_ACU_OFFLINE, false)]
        [InlineData(Net2RuleTypes.TRUE_EXIT_PRESSED, true)]     // no door/rule row keeps it valid
        [InlineData((Net2RuleTypes)999, false)]                 // unlisted types are never re-confirmed
        public void TriggerStillValidWithNoDeviceRows(Net2RuleTypes type, bool expected)
        {
            var trigger = new TriggerDetail(1, type, 12, 3, new DateTime(1), true);

            Assert.Equal(expected, new TriggerValidation().TriggerStillValid(trigger));
        }

        [Theory]
        [InlineData(Net2RuleTypes.TRUE_IOBOARD_ONLINE, "BoardOffline", 0, true)]        // an online board
        [InlineData(Net2RuleTypes.TRUE_EXIT_CLEARED, "doorExitButtonState", 0, true)]   // the button is released
        [InlineData(Net2RuleTypes.TRUE_LOCKDOWN_ACTIVE, "tblSchedule", 0, false)]       // no lockdown schedule
        [InlineData(Net2RuleTypes.TRUE_INTRUDER_DISARMED, "tblDoorStatus", 0, true)]    // bit 0 clear in the latest status
        public void TriggerStillValidReadsTheDeviceRow(Net2RuleTypes type, string column, int value, bool expected)
        {
            var connectionString = DataProvider.ConnectionString;
            using (var sql = new Zalleren.Tests.Shared.SqlRelay())
            {
                sql.Answer(column, OneIntRow(column, value));
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    Assert.Equal(expected, new TriggerValidation().TriggerStillValid(new TriggerDetail(1, type, 12, 3, new DateTime(1), true)));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }

        [Fact]
        public void AcuAlarmReadsTheLatestPanelOnlineRowWithBoundParameters()
        {
            var connectionString = DataProvider.ConnectionString;
            using (var sql = new Zalleren.Tests.Shared.SqlRelay())
            {
                // The panel is online and the door open bit is set, so the alarm still holds.
                sql.Answer("tblDoorStatus", IntRow(new[] { "DoorStatusFlagbitmask", "EventType" }, new[] { (int)DoorStatusFlagEnum.DOOROPEN, (int)Net2EventTypes.EVT_PANEL_ONLINE }));
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    Assert.True(new TriggerValidation().TriggerStillValid(new TriggerDetail(1, Net2RuleTypes.TRUE_ACU_ALARM, 12, 3, new DateTime(1), true)));
                    Assert.True(sql.Sent("EventType FROM tblDoorStatus", "@PanelOnline int", "@DoorID int"));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }

        /// <summary>TDS tokens of one row with one int column: COLMETADATA, ROW, DONE.</summary>
        private static byte[] OneIntRow(string column, int value) => IntRow(new[] { column }, new[] { value });

        /// <summary>TDS tokens of one row with the given int columns: COLMETADATA, ROW, DONE.</summary>
        private static byte[] IntRow(string[] columns, int[] values)
        {
            var w = new System.IO.BinaryWriter(new System.IO.MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)columns.Length);
            foreach (string column in columns)
            {
                w.Write(0); w.Write((ushort)1); w.Write((byte)0x26); w.Write((byte)4);
                w.Write((byte)column.Length); w.Write(System.Text.Encoding.Unicode.GetBytes(column));
            }
            w.Write((byte)0xD1);
            foreach (int value in values) { w.Write((byte)4); w.Write(value); }
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(1L);
            return ((System.IO.MemoryStream)w.BaseStream).ToArray();
        }
    }
}
