using Xunit;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class Net2MessageTests
    {
        [Fact]
        public void BuildsTheFrameToSend()
        {
            var msg = new Net2Message(123456, 7, FunctionCodes.SET_TIME, new byte[] { 4, 9 });

            // start, address digits (units @6, hundreds @4, hundred-thousands @1, tens @10), sub-address,
            // function code tens/units, data, checksum digit, end.
            var expected = new byte[20];
            expected[0] = 254;
            expected[6] = 6;
            expected[4] = 4;
            expected[1] = 1;
            expected[10] = 5;
            expected[11] = 7;
            expected[14] = 1;
            expected[15] = 0;
            expected[16] = 4;
            expected[17] = 9;
            expected[18] = (6 + 4 + 1 + 5 + 7 + 1 + 0 + 4 + 9) % 10;
            expected[19] = 16;
            Assert.Equal(expected, msg.Message);
        }

        [Fact]
        public void SettingAFieldRebuildsTheFrame()
        {
            var msg = new Net2Message(1, 0, FunctionCodes.SET_TIME);
            var before = msg.Message;

            msg.Data = new byte[] { 3 };

            Assert.Equal(18, before.Length);
            Assert.Equal(19, msg.Message.Length);
            Assert.Equal(3, msg.Message[16]);
        }

        [Theory]
        [InlineData(123456u, 7, new byte[] { 4, 9 })]
        [InlineData(0u, 255, new byte[] { 250, 99, 13 })]
        public void ChecksumOkAgreesWithTheBuiltFrame(uint address, int sub, byte[] data)
        {
            var msg = new Net2Message(address, (byte)sub, FunctionCodes.SET_USER_RECORD, data);
            byte sent = msg.Message[16 + data.Length];

            msg.CheckSum = sent;
            Assert.True(msg.ChecksumOK);

            msg.CheckSum = (byte)((sent + 1) % 10);
            Assert.False(msg.ChecksumOK);
        }

        [Theory]
        [InlineData(FunctionCodes.GetEvent, 1, true)]
        [InlineData(FunctionCodes.GetEvent, 0, false)]
        [InlineData(FunctionCodes.EVENT_MSG, 1, false)]
        public void MoreDataAvailableOnlyForAGetEventReplyWithTheFlag(FunctionCodes code, int flag, bool expected)
        {
            var msg = new Net2Message(1, 0, code, new byte[] { 0, (byte)flag });

            Assert.Equal(expected, msg.MoreDataAvailable);
        }

        [Fact]
        public void MoreDataAvailableIsFalseForShortData()
        {
            Assert.False(new Net2Message(1, 0, FunctionCodes.GetEvent, new byte[] { 1 }).MoreDataAvailable);
        }
    }
}
