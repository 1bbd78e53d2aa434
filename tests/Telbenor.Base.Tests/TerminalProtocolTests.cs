/*
 * Drives DeviceConnection and Commands against a LoopbackTerminal on a free loopback port, one
 * terminal per test. The tests cover handshake outcomes, an enumeration entry written, read and
 * looked up by ID, and bulk reads split across data packets. They also check that refusals and
 * forced errors surface as results, and that wrapped data packets are checked on unwrap.
 */
using System.Linq;
using Xunit;

namespace Telbenor.Base.Tests
{
    public class TerminalProtocolTests
    {
        private const ushort Device = 3;
        private const uint Password = 1234;

        [Fact]
        public void Handshake_then_enumeration_entry_round_trips_through_the_terminal()
        {
            using (var terminal = new LoopbackTerminal(Device, Password))
            {
                var conn = new DeviceConnection();
                // Password and device id both match the terminal, so the handshake answers 0.
                Assert.True(conn.TcpConnect("127.0.0.1", terminal.Port, Password, Device));
                Assert.Equal(LoopbackTerminal.Version, conn.Version);
                // The version the terminal sends, 0x4050, must make both revision checks hold.
                Assert.True(conn.IsRevision4() && conn.Is50K());

                var cmd = new Commands(1024, 440, conn);
                cmd.gFpEnumerate[10] = new Protocol.FP_ENUMERATE { ID = 42, FingerNum = 2, Valid = 1 };
                // The terminal stores the entry in its slot 10 from the data packet sent between
                // its two results.
                Assert.Equal(0, cmd.EnumerateOneWrite(10));

                // Clearing the local copy makes the read that follows prove the values came back
                // from the terminal.
                cmd.gFpEnumerate[10] = default(Protocol.FP_ENUMERATE);
                Assert.Equal(0, cmd.EnumerateOneRead(10));
                Assert.Equal(42, cmd.gFpEnumerate[10].ID);
                Assert.Equal(2, cmd.gFpEnumerate[10].FingerNum);
                Assert.Equal(42, terminal.Slots[10].ID);

                // Only slot 10 holds ID 42, so exactly one slot number comes back.
                Assert.Equal(0, cmd.EnumCheckID(42, out ushort[] slots));
                Assert.Equal(new ushort[] { 10 }, slots);
                conn.Close();
            }
        }

        [Fact]
        public void Big_data_arrives_whole_across_chunks()
        {
            using (var terminal = new LoopbackTerminal(Device, Password))
            {
                // Values cycle through 0 to 250, so a chunk lost, repeated or out of order around
                // the 1020-byte boundary changes the compared bytes.
                terminal.Templates[5] = Enumerable.Range(0, 1404).Select(i => (byte)(i % 251)).ToArray();
                var conn = new DeviceConnection();
                Assert.True(conn.TcpConnect("127.0.0.1", terminal.Port, Password, Device));
                var cmd = new Commands(1024, 440, conn);

                Assert.Equal(0, cmd.TemplateIndexRead(5));
                Assert.Equal(terminal.Templates[5], cmd.gFpTemplate);
                // 65536 zero bytes arrive as 65 data packets.
                Assert.Equal(0, cmd.Image256Get());
                Assert.Equal(65536, cmd.gImg256.Length);
                conn.Close();
            }
        }

        [Fact]
        public void Wrong_password_is_refused_with_the_terminal_version_kept()
        {
            using (var terminal = new LoopbackTerminal(Device, Password))
            {
                var conn = new DeviceConnection();
                // The terminal answers -1 for the wrong password yet still sends its version as
                // the long result.
                Assert.False(conn.TcpConnect("127.0.0.1", terminal.Port, Password + 1, Device));
                Assert.Equal(-1, conn.LastShortResult);
                Assert.Equal(LoopbackTerminal.Version, conn.Version);
            }
        }

        [Fact]
        public void Another_device_id_fails_the_acknowledge()
        {
            using (var terminal = new LoopbackTerminal(Device, Password))
            {
                var conn = new DeviceConnection();
                // The terminal cannot deserialize a command for device 4 and drops the connection,
                // which the client reports as -101.
                Assert.False(conn.TcpConnect("127.0.0.1", terminal.Port, Password, Device + 1));
                Assert.Equal(-101, conn.LastShortResult);
            }
        }

        [Fact]
        public void Refused_command_gives_minus_103_and_device_errors_come_back_negative()
        {
            using (var terminal = new LoopbackTerminal(Device, Password))
            {
                terminal.Refused.Add(Protocol.CMDNUM.CMD_DELETE);
                terminal.Results[Protocol.CMDNUM.CMD_ENROLL_NTH] = -9;
                var conn = new DeviceConnection();
                Assert.True(conn.TcpConnect("127.0.0.1", terminal.Port, Password, Device));
                var cmd = new Commands(1024, 440, conn);

                // The refused DELETE gets acknowledge 2 and no result, seen as -103; the forced -9
                // survives the unsigned round trip; CaptureImg reaches the terminal's default
                // answer 0.
                Assert.Equal(-103, cmd.Delete(1));
                Assert.Equal(-9, cmd.EnrollNth(1));
                Assert.Equal(0, cmd.CaptureImg());
                conn.Close();
            }
        }

        [Fact]
        public void Data_packet_of_another_device_or_with_a_bad_sum_is_not_unwrapped()
        {
            byte[] wrapped = Protocol.WrapSmallData(new byte[] { 1, 2, 3 }, Device);
            Assert.Equal(new byte[] { 1, 2, 3 }, Protocol.UnwrapSmallData(wrapped, Device));
            Assert.Null(Protocol.UnwrapSmallData(wrapped, Device + 1));
            // Inverting one byte of the wrapped packet makes unwrapping fail even with the right
            // device id.
            wrapped[5] ^= 0xFF;
            Assert.Null(Protocol.UnwrapSmallData(wrapped, Device));
        }
    }
}
