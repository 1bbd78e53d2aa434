using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using Zalleren.Net2.DesktopReaderInterfaces;
using Zalleren.Net2.Utils;
using Zalleren.Net2.Utils.UsbReaderSupport;

namespace Zalleren.Net2.DesktopReaderSrv.Tests
{
    /// <summary>
    /// A reader reply is read from a temporary file standing for the reader's device node, then the
    /// state machine extracts the token from it as a poll in the given read mode does.
    /// </summary>
    public class TokenReadTests : IDisposable
    {
        private readonly string _node = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_node);
        }

        /// <summary>A reply report as the reader sends it: acknowledged, the frame's bytes add up to 2.</summary>
        private static byte[] Report(params byte[] data)
        {
            byte[] frame = new byte[5 + data.Length];
            frame[0] = 0x02;
            frame[1] = (byte)frame.Length;
            frame[2] = 0x11;
            frame[3] = (byte)ACK_CODE.ACK_RESP_OK;
            data.CopyTo(frame, 4);
            byte sum = 0;
            for (int i = 0; i < frame.Length - 1; i++) sum += frame[i];
            frame[frame.Length - 1] = (byte)(2 - sum);
            byte[] report = new byte[64];
            frame.CopyTo(report, 0);
            return report;
        }

        private Net2TokenReadEventArgs Read(BOARD_CMD mode, byte[] report)
        {
            File.WriteAllBytes(_node, report);
            var machine = new DtrServerStateMachine();
            Net2TokenReadEventArgs read = null;
            machine.Net2TokenReadEvent += (s, e) => read = e;
            using (var reader = (UsbReader)HIDDevice.CreateDevice(typeof(UsbReader), _node))
            {
                for (int i = 0; i < 50 && !reader._replyReceived; i++) Thread.Sleep(20);
                Assert.True(reader._replyReceived);
                typeof(DtrServerStateMachine).GetField("_tokenReadMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(machine, mode);
                typeof(DtrServerStateMachine).GetMethod("ExtractTokenData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(machine, new object[] { reader });
            }
            return read;
        }

        [Theory]
        [InlineData(0x12, 0x34, 0x56, 0x78, 419896, 0x345678)]
        [InlineData(0xFF, 0xFF, 0xFF, 0xFF, 967295, 0xFFFFFF)]
        public void Mifare_uid_gives_last_six_digits_and_three_byte_wiegand(int b0, int b1, int b2, int b3, int token, int wiegand)
        {
            byte[] data = new byte[34];
            data[0] = (byte)b0; data[1] = (byte)b1; data[2] = (byte)b2; data[3] = (byte)b3;

            var read = Read(BOARD_CMD.CMD_MF1_ANTICOLL, Report(data));

            Assert.Equal(token, read.TokenId);
            Assert.Equal(wiegand, read.WiegandId);
            Assert.Equal((int)Zalleren.Net2.DesktopReaderInterfaces.Tokens.TokenTypes.Zalleren, read.TypeOfToken);
        }

        [Fact]
        public void Em4100_card_gives_its_token_and_wiegand_numbers()
        {
            byte[] data = new byte[34];
            data[1] = 0x00; data[2] = 0x00; data[3] = 0x01; data[4] = 0x0A; data[5] = 0x0B;

            var read = Read(BOARD_CMD.CMD_EM4100_READ, Report(data));

            Assert.Equal(0x10A, read.TokenId);
            Assert.Equal(0x10A0B, read.WiegandId);
        }

        [Fact]
        public void Polling_list_takes_only_subscribed_clients_once()
        {
            Guid client = DRClientManager.AddClient(null);

            Assert.False(DRClientManager.AddClientToTokenEventList(Guid.NewGuid()));
            Assert.True(DRClientManager.AddClientToTokenEventList(client));
            Assert.False(DRClientManager.AddClientToTokenEventList(client));
            Assert.True(DRClientManager.RemoveClientFromTokenEventList(client));
            Assert.False(DRClientManager.RemoveClientFromTokenEventList(client));
            DRClientManager.RemoveClient(client);
        }
    }
}
