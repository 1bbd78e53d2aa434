using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.IOBoardInterface.Tests
{
    /// <summary>The database is the SQL Server stand-in (empty answers) for every test.</summary>
    public sealed class DatabaseFixture : IDisposable
    {
        private readonly TdsServer _server = new TdsServer(0);

        public DatabaseFixture()
        {
            _server.Start();
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public void Dispose() => _server.Dispose();
    }

    [CollectionDefinition("IOBoard", DisableParallelization = true)]
    public class IOBoardCollection : ICollectionFixture<DatabaseFixture> { }

    [Collection("IOBoard")]
    public class IOBoardTests
    {
        private static readonly MACAddress BoardMac = new MACAddress(IOBoardStandIn.Mac);

        private static IOBoard NewBoard(IOBoardStandIn standIn)
        {
            return new IOBoard(BoardMac, IPAddress.Loopback, (uint)standIn.TcpPort);
        }

        [Fact]
        public void Detect_finds_the_board_on_loopback_with_its_reported_settings()
        {
            IOBoardDetector.DetectAddress = IPAddress.Loopback;
            using (var standIn = new IOBoardStandIn())
            {
                standIn.StartUdp();
                DetectResponseRecord record;

                Assert.True(IOBoardDetector.WaitForAcuToComeBackOnline(BoardMac, 5, out record));
                Assert.Equal(IPAddress.Loopback, record.IpInfo.IpAddress);
                Assert.Equal(IPAddress.Parse("255.0.0.0"), record.IpInfo.Subnet);

                // The wake-up carries no key, only a SHA-1 over the default key and the body.
                var wakeUp = standIn.UdpRequests.First(r => r.Contains("<WakeUp>"));
                var body = wakeUp.Substring("<Net10>".Length, wakeUp.IndexOf("</Net10>") - "<Net10>".Length);
                var hash = new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(RemoteSharedKey.DEFAULT_SHARED_KEY + body));
                Assert.StartsWith("<Net10>" + body + "</Net10>" + BitConverter.ToString(hash).Replace("-", ""), wakeUp);
                Assert.DoesNotContain(RemoteSharedKey.DEFAULT_SHARED_KEY, wakeUp);
            }
        }

        [Fact]
        public void Detect_reports_DHCP_enabled_when_the_board_flags_it()
        {
            IOBoardDetector.DetectAddress = IPAddress.Loopback;
            using (var standIn = new IOBoardStandIn { DhcpFlag = "01" })
            {
                standIn.StartUdp();
                DetectResponseRecord record;

                Assert.True(IOBoardDetector.WaitForAcuToComeBackOnline(BoardMac, 5, out record));
                Assert.True(record.IpInfo.DHCPEnabled);
            }
        }

        [Fact]
        public void Firmware_update_of_a_Rev2_board_uploads_the_Rev2_image_by_TFTP()
        {
            var section = RegistryFunctions.GetRegistryKey(IOBoard.FIRMWARE_SECTION);
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var image = folder + IOBoard.FIRMWARE_FILENAME_V2;
            File.WriteAllText(image, "image");
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, section, IOBoard.FIRMWARE_BASE_PATH_KEY, folder);
            using (var standIn = new IOBoardStandIn())
            using (var tftp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 69)))
            {
                var board = NewBoard(standIn);
                board.FirmwareVersion = "1.04";
                board.Source = DataProvider.ConnectionString;
                // A PCB revision other than Rev1 (the board reports it only in an AES reply).
                typeof(Device).GetField("_boardRevision", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(board, 1u);
                var configurator = new IOBoardConfigurator(board, true);
                var update = typeof(IOBoardConfigurator).GetMethod("HandleUpdatingFirmwareIfRequired", BindingFlags.NonPublic | BindingFlags.Instance);
                var result = System.Threading.Tasks.Task.Run(() => update.Invoke(configurator, null));
                try
                {
                    tftp.Client.ReceiveTimeout = 10000;
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var request = tftp.Receive(ref from);

                    // A write request (opcode 2) for the Rev2 image; an error reply ends the upload.
                    Assert.Equal(2, request[1]);
                    Assert.Contains(Path.GetFileName(image), Encoding.ASCII.GetString(request));
                    tftp.Send(new byte[] { 0, 5, 0, 0, 0 }, 5, from);
                    Assert.True(result.Wait(10000));
                }
                finally
                {
                    Registry.LocalMachine.OpenSubKey(section, true)?.DeleteValue(IOBoard.FIRMWARE_BASE_PATH_KEY, false);
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void Heartbeat_with_changed_inputs_raises_the_input_event_through_Net10Ctrl()
        {
            using (var standIn = new IOBoardStandIn())
            {
                standIn.Replies[(int)fnCode.GET_IO_STATUS] = "03000000" + "00000000";
                var board = NewBoard(standIn);
                board.Status = GlobalDefs.DEVICE_STATUS.ONLINE;
                board.FirmwareVersion = "1.04";
                var pressed = new List<(uint Index, EventType Type)>();
                var raised = new ManualResetEventSlim();
                // The board reuses one args instance for every input, so its values are copied.
                Net10InputPressedEventHandler handler = (s, e) => { pressed.Add((e.Index, e.Type)); raised.Set(); };
                Net10Ctrl.Instance.Net10DeviceInputPressedEvent += handler;
                Net10Ctrl.Instance.IOBoardsCollection.Add(board);
                IPDeviceMonitor.Start();
                try
                {
                    standIn.SendHeartbeat(true);

                    Assert.True(raised.Wait(5000));
                    Assert.Equal((0u, EventType.InputPressed), pressed.Single());
                    Assert.Equal(GlobalDefs.ONLINE_STATUS.ONLINE, board.OnlineStatus);
                    Assert.Equal((int)fnCode.GET_IO_STATUS, standIn.Requests.Single().Function);
                }
                finally
                {
                    IPDeviceMonitor.Stop();
                    Net10Ctrl.Instance.Net10DeviceInputPressedEvent -= handler;
                    Net10Ctrl.Instance.IOBoardsCollection.Remove(BoardMac);
                }
            }
        }

        // Bit 0 of a reply byte is the level; 0x02 flags a press and 0x04 a release since the last poll.
        [Theory]
        [InlineData(0, "00", "")]
        [InlineData(0, "03", "P")]
        [InlineData(0, "04", "PR")]
        [InlineData(0, "07", "PRP")]
        [InlineData(1, "04", "R")]
        [InlineData(1, "06", "RPR")]
        public void Input_transitions_raise_the_events_in_order(byte before, string reply, string events)
        {
            using (var standIn = new IOBoardStandIn())
            {
                standIn.Replies[(int)fnCode.GET_INPUT_STATUS] = reply + "000000";
                var board = NewBoard(standIn);
                board.InputState[0] = before;
                var seen = new StringBuilder();
                board.Net10InputPressedEvent += (s, e) => seen.Append('P');
                board.Net10InputReleasedEvent += (s, e) => seen.Append('R');

                board.GetInputState(true);

                Assert.Equal(events, seen.ToString());
            }
        }

        [Fact]
        public void Error_reply_is_raised_after_the_retries_and_changes_no_input()
        {
            using (var standIn = new IOBoardStandIn())
            {
                for (int i = 0; i < 5; i++)
                    standIn.RawReplies.Enqueue("<message mac=\"" + IOBoardStandIn.Mac + "\"><body><error number=\"5\" message=\"denied\">1<timestamp time=\"0\"/><hw_error>0</hw_error></error><data></data></body></message>");
                standIn.Replies[(int)fnCode.GET_INPUT_STATUS] = "03000000";
                var board = NewBoard(standIn);
                var raised = false;
                board.Net10InputPressedEvent += (s, e) => raised = true;

                Assert.Throws<MessageErrorPresentException>(() => board.GetInputState(true));
                Assert.False(raised);
                Assert.Equal(0, board.InputState[0]);
            }
        }

        [Fact]
        public void Reply_with_a_wrong_message_id_is_retried_five_times_then_refused()
        {
            using (var standIn = new IOBoardStandIn())
            {
                for (int i = 0; i < 5; i++)
                    standIn.RawReplies.Enqueue("<message mac=\"" + IOBoardStandIn.Mac + "\"><header><id value=\"ffffffff\"/></header><body function=\"{1}\"><data>03000000</data></body><footer><hash>{2}</hash></footer></message>");
                var board = NewBoard(standIn);

                Assert.Throws<MessageIDWrongException>(() => board.GetInputState(true));
                Assert.Equal(5, standIn.Requests.Count);
                Assert.Equal(0, board.InputState[0]);
            }
        }

        [Fact]
        public void OpenOutput_sends_the_output_command_only_while_online()
        {
            using (var standIn = new IOBoardStandIn())
            {
                var board = NewBoard(standIn);

                Assert.Equal(IOBoard.CommandHandlerStatus.Fail, board.OpenOutput(5, 3000));
                Assert.Empty(standIn.Requests);

                board.SetOnlineStatusNoDbUpdate(GlobalDefs.ONLINE_STATUS.ONLINE);
                Assert.Equal(IOBoard.CommandHandlerStatus.Success, board.OpenOutput(5, 3000));
                var request = standIn.Requests.Single();
                Assert.Equal((int)fnCode.SET_OUTPUT, request.Function);
                Assert.Equal("<o05><data>OPEN</data><duration>3000ms</duration></o>", request.Data);
            }
        }
    }
}
