using System;
using System.IO;
using System.Linq;
using System.Threading;
using SqlServerStandIn;
using Telbenor.Base;
using Telbenor.Base.Tests;
using Xunit;
using Zalleren.Net2.TelbenorReaderInterfaces;

namespace Zalleren.Net2.TelbenorReaderSrv.Tests
{
    /// <summary>
    /// The state machine takes its reader list from the config file named by Utils.GetConfigPath
    /// (the hidden-string key as file name, in the working directory under Mono); one reader there
    /// points at a loopback terminal.
    /// </summary>
    public class EnrolmentStateMachineTests : IDisposable
    {
        private const ushort Device = 2;
        private const uint Password = 77;
        private readonly LoopbackTerminal _terminal = new LoopbackTerminal(Device, Password);
        private readonly TelbenorReaderStateMachine _machine = new TelbenorReaderStateMachine();
        private readonly string _configPath = Path.GetFullPath(Utils.GetConfigPath());

        public EnrolmentStateMachineTests()
        {
            // Fields by position: name, address, device id, port, password; the separator is the
            // hidden-string key the helper returns.
            string sep = "34947";
            File.WriteAllText(_configPath, string.Join(sep, "Enrol", "127.0.0.1", Device, _terminal.Port, Password) + Environment.NewLine);
            _machine.StartMachine();
        }

        public void Dispose()
        {
            _machine.StopMachine();
            _machine.Dispose();
            _terminal.Dispose();
            File.Delete(_configPath);
        }

        private const string NoDatabase = "Data Source=127.0.0.1,1;Connect Timeout=1";

        private TelbenorActionCompleteStatusEventArgs Enrol(uint userId, string dbCnn = NoDatabase)
        {
            TelbenorActionCompleteStatusEventArgs outcome = null;
            var done = new ManualResetEventSlim();
            _machine.EnrollmentCompleteEvent += (s, e) => { outcome = e; done.Set(); };
            var clientId = Guid.NewGuid();
            Assert.True(_machine.EnrollUser(userId, new ClientContext { ClientId = clientId, EthernetReaderTimeout = 1000, DatabaseConnection = dbCnn }));
            Assert.True(done.Wait(30000), "no enrolment outcome");
            Assert.Equal(clientId, outcome.ClientId);
            Assert.Equal(userId, outcome.UserId);
            return outcome;
        }

        [Fact]
        public void Enrolment_takes_a_free_slot_with_the_next_finger_index_and_reports_ok()
        {
            _terminal.Slots[0] = new Protocol.FP_ENUMERATE { ID = 42, FingerNum = 1, Valid = 1 };
            _terminal.Slots[1] = new Protocol.FP_ENUMERATE { ID = 7, FingerNum = 1, Valid = 1 };

            TelbenorActionCompleteStatusEventArgs outcome;
            using (var sql = new TdsServer(0))
            {
                sql.Start();
                outcome = Enrol(42, "Data Source=127.0.0.1," + sql.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5");
            }

            Assert.Equal(TelbenorReaderStatus.Ok, outcome.Outcome);
            Assert.Equal(7, _terminal.Slots[1].ID);
            Assert.Equal(42, _terminal.Slots[2].ID);
            Assert.Equal(2, _terminal.Slots[2].FingerNum);
            Assert.Equal(1, _terminal.Slots[2].Valid);
        }

        [Fact]
        public void Enrolment_whose_template_cannot_be_saved_reports_an_error()
        {
            Assert.Equal(TelbenorReaderStatus.Error, Enrol(42).Outcome);
        }

        [Fact]
        public void No_finger_on_the_first_sample_is_reported_and_nothing_is_written()
        {
            _terminal.Results[Protocol.CMDNUM.CMD_ENROLL_NTH] = -11;

            Assert.Equal(TelbenorReaderStatus.NoFinger, Enrol(42).Outcome);
            Assert.Empty(_terminal.Slots);
        }

        [Fact]
        public void Duplicate_finger_deletes_the_matching_slot_and_reports_poor_quality()
        {
            _terminal.Slots[5] = new Protocol.FP_ENUMERATE { ID = 9, FingerNum = 1, Valid = 1 };
            _terminal.IdentifiedSlot = 5;
            _terminal.Results[Protocol.CMDNUM.CMD_ENROLL_NTH] = -9;

            Assert.Equal(TelbenorReaderStatus.PoorQuality, Enrol(42).Outcome);
            Assert.False(_terminal.Slots.ContainsKey(5));
        }

        [Fact]
        public void Refused_enrol_start_reports_connect_failed_and_the_machine_serves_the_next_item()
        {
            _terminal.Refused.Add(Protocol.CMDNUM.CMD_ENROLL_START);
            Assert.Equal(TelbenorReaderStatus.ConnectFailed, Enrol(42).Outcome);

            _terminal.Refused.Clear();
            _terminal.Results[Protocol.CMDNUM.CMD_ENROLL_NTH] = -11;
            Assert.Equal(TelbenorReaderStatus.NoFinger, Enrol(43).Outcome);
        }

        [Fact]
        public void Template_work_of_the_wrong_type_is_not_queued()
        {
            Assert.False(_machine.DeleteTemplate(new TelbenorReaderWorkItem { WorkType = TelbenorWorkType.AddTemplate }));
            Assert.False(_machine.EnrollTemplate(new TelbenorReaderWorkItem { WorkType = TelbenorWorkType.DeleteTemplate }));
        }
    }
}
