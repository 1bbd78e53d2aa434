using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class TcpCommsReplyTests
    {
        // The comms server adds Ethernet port 228 (virtual port 1) as the TCP channel its interface
        // row names; here the row points at a controller stand-in on a loopback port. An addressed
        // command waits for the controller's reply, which comes in two pieces. A comms channel loads
        // the controller firmware files of the installation (FilePath under the platform key, then
        // Firmware\); here they are empty files in a temporary folder.
        [Fact]
        public void An_addressed_command_gets_the_reply_that_arrives_in_two_pieces()
        {
            OnControllerChannel((channel, acu) =>
            {
                // From address 7 (base-255 digits 0 0 0 7), sub-address 0, function code
                // 7156 (28 16: the sent code plus 128), checksum, ETX.
                byte[] reply = { 254, 0, 0, 0, 7, 0, 28, 16, 0, 255 };
                Task controllerReplies = Task.Run(() =>
                {
                    NetworkStream stream = acu.GetStream();
                    stream.Read(new byte[256], 0, 256);
                    stream.Write(reply, 0, 6);
                    Thread.Sleep(300);
                    stream.Write(reply, 6, reply.Length - 6);
                });

                INet2Message received = channel.SendMessage(new Net2Message(7, 0, FunctionCodes.RemotePasswordChallenge));

                Assert.True(received.AckReceived);
                Assert.Equal(7u, received.Address);
                controllerReplies.Wait();
            });
        }

        // A firmware reset carries no payload: the controller gets the bare frame (start byte, two
        // zeros, CR) and its reply, ended by ETX, comes back.
        [Fact]
        public void A_firmware_reset_is_sent_as_the_bare_frame()
        {
            OnControllerChannel((channel, acu) =>
            {
                var frame = new byte[4];
                Task controllerReplies = Task.Run(() =>
                {
                    NetworkStream stream = acu.GetStream();
                    stream.ReadTimeout = 5000;
                    stream.Read(frame, 0, frame.Length);
                    stream.Write(new byte[] { (byte)'O', (byte)'K', 255 }, 0, 3);
                });

                Net2FirmwareMessage received = channel.SendFirmwareMessage(new Net2FirmwareMessage(Net2FirmwareMessageType.Reset) { RequestedRetryCount = 0 });

                Assert.Equal("OK", received?.Data);
                controllerReplies.Wait();
                Assert.Equal(new byte[] { 0x5B, 0, 0, 0x0D }, frame);
            });
        }

        private static void OnControllerChannel(System.Action<TcpComms, TcpClient> run)
        {
            var controller = new TcpListener(IPAddress.Loopback, 0);
            controller.Start();
            var devices = (Dictionary<int, EthernetDevice>)typeof(EthernetInterfaces).GetField("_devices", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string[] columns = { "ChannelType", "IsActive", "VirtualPort", "NetworkLatency", "RemoteAddress", "RemotePort", "MacAddress", "GatewayAddress", "FirmwareVersion", "DeviceName", "DeviceType", "DownloadEvents" };
            object[] row = { (byte)CommsChannelType.Tcp, true, 1, "0", "127.0.0.1", ((IPEndPoint)controller.LocalEndpoint).Port, "", "", "", "Controller", (byte)0, false };
            var table = new DataTable();
            for (int i = 0; i < columns.Length; i++) table.Columns.Add(columns[i], row[i].GetType());
            table.Rows.Add(row);
            DataTableReader reader = table.CreateDataReader();
            reader.Read();
            devices.Add(1, new EthernetDevice(reader));
            string platformKey = RegistryFunctions.GetRegistryKey(@"SOFTWARE\Zalleren\Net2_OUI\Platform");
            object filePath = Registry.LocalMachine.OpenSubKey(platformKey)?.GetValue("FilePath");
            string installation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(installation, "Firmware"));
            foreach (string name in new[] { "Lift", "Plus", "Minus", "B", "GW", "B1161Tec", "RW" })
                File.WriteAllText(Path.Combine(installation, "Firmware", name + "Firmware.srec"), "");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(platformKey))
                key.SetValue("FilePath", installation + Path.DirectorySeparatorChar);
            try
            {
                using (var channels = new CommsChannels())
                {
                    var channel = (TcpComms)channels.Add(228);
                    Assert.True(channel.QosOpenChannel(false));
                    using (TcpClient acu = controller.AcceptTcpClient())
                    {
                        try
                        {
                            run(channel, acu);
                        }
                        finally
                        {
                            channel._stream.Close();
                        }
                    }
                }
            }
            finally
            {
                devices.Remove(1);
                controller.Stop();
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(platformKey))
                    if (filePath == null) key.DeleteValue("FilePath", false); else key.SetValue("FilePath", filePath);
                Directory.Delete(installation, true);
            }
        }
    }
}
