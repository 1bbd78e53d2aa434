using System;
using System.IO;
using System.Threading;
using Xunit;
using Zalleren.Net2.Utils.UsbReaderSupport;

namespace Zalleren.Net2.Utils.Tests
{
    /// <summary>
    /// The USB reader's frames. A temporary file stands for the reader's device node.
    /// </summary>
    public class UsbReaderTests : IDisposable
    {
        private readonly string _node = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_node);
        }

        /// <summary>A reply as the reader sends it: the bytes add up to 2.</summary>
        private static byte[] Reply(byte id, byte command, params byte[] data)
        {
            byte[] frame = new byte[5 + data.Length];
            frame[0] = 0x02;
            frame[1] = (byte)frame.Length;
            frame[2] = id;
            frame[3] = command;
            data.CopyTo(frame, 4);
            byte sum = 0;
            for (int i = 0; i < frame.Length - 1; i++) sum += frame[i];
            frame[frame.Length - 1] = (byte)(2 - sum);
            return frame;
        }

        [Fact]
        public void Sent_message_is_one_report_holding_the_frame()
        {
            using (UsbReader reader = (UsbReader)HIDDevice.CreateDevice(typeof(UsbReader), _node))
            {
                Assert.False(reader.SendMessage(BOARD_CMD.CMD_SET_PWM, new byte[] { 20, 7 }, false));
            }

            byte[] report = File.ReadAllBytes(_node);
            Assert.Equal(65, report.Length);
            Assert.Equal(0, report[0]);
            Assert.Equal(0x02, report[1]);
            Assert.Equal(7, report[2]);
            Assert.Equal((byte)BOARD_CMD.CMD_SET_PWM, report[4]);
            Assert.Equal(new byte[] { 20, 7 }, new[] { report[5], report[6] });
            byte sum = 0;
            for (int i = 1; i < 7; i++) sum += report[i];
            Assert.Equal((byte)(sum ^ 0x02), report[7]);
        }

        [Fact]
        public void Secure_frame_masks_command_and_data()
        {
            var plain = new usbReaderData().EncodeMessage(5, new byte[] { 1, 2, 3 }, false);
            var data = new usbReaderData();
            var secure = data.EncodeMessage(5, new byte[] { 1, 2, 3 }, true);

            Assert.Equal(0x80, data.MessageId & 0x80);
            Assert.NotEqual(new[] { plain[3], plain[4], plain[5], plain[6] }, new[] { secure[3], secure[4], secure[5], secure[6] });
        }

        [Fact]
        public void Reply_decodes_and_a_bad_checksum_is_refused()
        {
            var reply = new usbReaderData();
            Assert.True(reply.DecodeMessage(Reply(0x11, 9, 0xAA, 0xBB)));
            Assert.Equal(9, reply._command);
            Assert.Equal(new byte[] { 0xAA, 0xBB }, reply._data);

            byte[] corrupt = Reply(0x11, 9, 0xAA, 0xBB);
            corrupt[4] ^= 1;
            Assert.False(new usbReaderData().DecodeMessage(corrupt));
            Assert.False(new usbReaderData().DecodeMessage(new byte[] { 0x02, 3, 0 }));
        }

        [Fact]
        public void Report_read_from_the_device_becomes_the_reply()
        {
            byte[] report = new byte[64];
            Reply(0x22, 0, 0x55).CopyTo(report, 0);
            File.WriteAllBytes(_node, report);

            using (UsbReader reader = (UsbReader)HIDDevice.CreateDevice(typeof(UsbReader), _node))
            {
                for (int i = 0; i < 50 && !reader._replyReceived; i++) Thread.Sleep(20);
                Assert.True(reader._replyReceived);
                Assert.Equal(new byte[] { 0x55 }, reader._reply._data);
            }
        }

        /// <summary>A reader whose reports the test hands in, as the read thread would.</summary>
        private sealed class Reader : UsbReader
        {
            public void Receive(byte[] frame)
            {
                byte[] buffer = new byte[65];
                frame.CopyTo(buffer, 1);
                var report = new UsbReaderInputReport();
                report.SetData(buffer);
                HandleDataReceived(report);
            }
        }

        [Fact]
        public void Reply_after_an_unsolicited_report_answers_the_command()
        {
            using (var reader = (Reader)HIDDevice.CreateDevice(typeof(Reader), _node))
            {
                // A card read while no command waits.
                reader.Receive(Reply(0x22, 0, 0x55));
                // The reader answers 50 ms after the command reaches it.
                var answer = new Thread(() =>
                {
                    while (new FileInfo(_node).Length == 0) Thread.Sleep(5);
                    Thread.Sleep(50);
                    reader.Receive(Reply(0x23, 0, 0x66));
                });
                answer.Start();

                bool answered = reader.SendMessage(BOARD_CMD.CMD_SET_PWM, new byte[] { 20, 7 }, false);
                answer.Join();
                Assert.True(answered);
                Assert.Equal(new byte[] { 0x66 }, reader._reply._data);
            }
        }

        [Fact]
        public void Reply_decodes_on_an_instance_whose_last_decode_failed()
        {
            var reply = new usbReaderData();
            Assert.False(reply.DecodeMessage(new byte[] { 0x02, 3, 0 }));
            Assert.True(reply.DecodeMessage(Reply(0x11, 9, 0xAA)));
            Assert.Equal(new byte[] { 0xAA }, reply._data);
        }

        [Fact]
        public void Device_that_cannot_be_opened_gives_null()
        {
            Assert.Null(HIDDevice.CreateDevice(typeof(UsbReader), Path.Combine(_node, "missing")));
        }
    }
}
