using System.Linq;
using System.Security.Cryptography;
using Xunit;
using Zalleren.Net2.AirCommsServer;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.AirCommsServer.Tests
{
    /// <summary>
    /// MessageClass reads the shared keys from the database when first used, so these run apart
    /// from the bridge detect, which points the database at its own stand-in meanwhile.
    /// </summary>
    [CollectionDefinition(nameof(LockMessageTests), DisableParallelization = true)]
    [Collection(nameof(LockMessageTests))]
    public class LockMessageTests
    {
        [Fact]
        public void CommandWithZeroLedKeyCarriesItsData()
        {
            // A key whose first byte is 0 leaves the data unpadded inside the frame.
            MessageClass.SetKeys(new[] { new MessageClass.EncryptionKey("00112233445566778899AABBCCDDEEFF") });
            try
            {
                byte[] data = Enumerable.Range(1, 12).Select(i => (byte)i).ToArray();
                byte[] frame = new MessageClass(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, BOARD_CMD.CMD_ADDR, data, 0)._byteArray;

                // Between the 3-byte header and the checksum the frame is sealed with the shared key.
                byte[] plain;
                using (var aes = Rijndael.Create())
                {
                    aes.Key = new MessageClass.EncryptionKey(RemoteSharedKey.DEFAULT_SHARED_KEY)._key;
                    aes.IV = new byte[16];
                    aes.Padding = PaddingMode.None;
                    plain = aes.CreateDecryptor().TransformFinalBlock(frame, 3, frame.Length - 4);
                }
                // Frame byte 12 holds the length, then the 6-byte sequence id and the data.
                Assert.Equal(data.Length + 10, plain[9]);
                Assert.Equal(data, plain.Skip(16).Take(data.Length));
            }
            finally
            {
                MessageClass.InitKeys();
            }
        }

        [Fact]
        public void DiagnosticBatteryReadingIsInVolts()
        {
            var response = new byte[48];
            response[16] = 254; // the sampled battery count
            var values = new EasyproxDiagValues();

            Assert.True(values.SetValues(response));
            Assert.InRange(values.SampledBatteryVoltage.Voltage, 4.9, 5.1);
            Assert.InRange(values.SampledBatteryVoltage.Percentage, 0, 100);
        }
    }
}
