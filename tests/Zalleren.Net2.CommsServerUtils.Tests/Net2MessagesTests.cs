using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.CommsServerUtils;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class Net2MessagesTests
    {
        // 0xFE, address (4 base-255 digits), sub-address, function code (2 digits), data, checksum, 0xFF.
        private static byte[] Frame(byte[] addr, byte sub, byte fc0, byte fc1, byte[] data, byte csum)
        {
            return new byte[] { 0xFE }.Concat(addr).Concat(new[] { sub, fc0, fc1 }).Concat(data)
                .Concat(new[] { csum, (byte)0xFF }).ToArray();
        }

        [Fact]
        public void ParsesAFrameIntoAMessage()
        {
            var buffer = Frame(new byte[] { 0, 0, 1, 2 }, 3, 0, 5, new byte[] { 7, 8 }, 4);

            var messages = new Net2Messages(buffer, buffer.Length);

            var msg = Assert.Single(messages);
            Assert.Equal(257u, msg.Address);
            Assert.Equal(3, msg.SubAddress);
            Assert.Equal(FunctionCodes.SHUT_UP, msg.FunctionCode);
            Assert.Equal(new byte[] { 7, 8 }, msg.Data);
            Assert.Equal(4, msg.CheckSum);
        }

        [Fact]
        public void FunctionCodeAndAddressAreBase255()
        {
            var buffer = Frame(new byte[] { 1, 0, 0, 0 }, 0, 1, 1, new byte[0], 0);

            var msg = new Net2Messages(buffer, buffer.Length).Single();

            Assert.Equal(255u * 255 * 255, msg.Address);
            Assert.Equal((FunctionCodes)256, msg.FunctionCode);
        }

        [Fact]
        public void ParsesEveryFrameInOrderAndReplacesEarlierResults()
        {
            var first = Frame(new byte[] { 0, 0, 0, 1 }, 0, 0, 0, new byte[] { 1 }, 1);
            var second = Frame(new byte[] { 0, 0, 0, 2 }, 0, 0, 0, new byte[] { 2 }, 2);
            var buffer = first.Concat(second).ToArray();
            var messages = new Net2Messages(buffer, buffer.Length);

            Assert.Equal(new uint[] { 1, 2 }, messages.Select(m => m.Address));
            Assert.Equal(1u, messages.Read().Address);

            messages.CreateList(first, first.Length);
            Assert.Equal(1u, messages.Single().Address);
        }

        [Fact]
        public void OnlyTheGivenLengthIsParsed()
        {
            var first = Frame(new byte[] { 0, 0, 0, 1 }, 0, 0, 0, new byte[0], 1);
            var buffer = first.Concat(Frame(new byte[] { 0, 0, 0, 2 }, 0, 0, 0, new byte[0], 2)).ToArray();

            Assert.Equal(1u, new Net2Messages(buffer, first.Length).Single().Address);
        }

        [Fact]
        public void ByteAboveTheDigitRangeBeforeChecksumIsDroppedBySecondaryPass()
        {
            // 0xC8 cannot be data or checksum, so only the secondary (year-bug) pattern matches.
            var buffer = Frame(new byte[] { 0, 0, 0, 9 }, 0, 0, 10, new byte[] { 5, 0xC8 }, 3);

            var msg = new Net2Messages(buffer, buffer.Length).Single();

            Assert.Equal(9u, msg.Address);
            Assert.Equal(new byte[] { 5 }, msg.Data);
            Assert.Equal(3, msg.CheckSum);
        }

        [Fact]
        public void StrictParseNeedsTheStartByte()
        {
            var withoutStart = Frame(new byte[] { 0, 0, 0, 1 }, 0, 0, 0, new byte[] { 1 }, 1).Skip(1).ToArray();
            var strict = new Net2Messages { StrictParse = true };
            var forgiving = new Net2Messages();

            forgiving.CreateList(withoutStart, withoutStart.Length);
            strict.CreateList(withoutStart, withoutStart.Length);

            Assert.Equal(new byte[] { 1 }, forgiving.Single().Data);
            // The strict pass fails; the secondary pass then takes the last data byte as the extra byte.
            Assert.Empty(strict.Single().Data);
        }

        [Fact]
        public void NoiseGivesNoMessages()
        {
            var buffer = new byte[] { 0xFE, 0xFE, 0x70, 0x80, 0xFF };

            Assert.Empty(new Net2Messages(buffer, buffer.Length));
        }

        [Fact]
        public void PlainFramesAreParsedWhenChannelsAllowEncryption()
        {
            var buffer = Frame(new byte[] { 0, 0, 0, 7 }, 0, 0, 0, new byte[0], 7);

            var messages = new Net2Messages(buffer, buffer.Length,
                new Dictionary<uint, Zalleren.Net2.Comms.N2CE.IN2CE> { { 7, null } });

            Assert.Equal(7u, messages.Single().Address);
        }
    }
}
