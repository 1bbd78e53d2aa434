/*
 * Pins the behaviour of the Net2 encryption, salted hashing, CRC-32, hex and IP helpers with fixed
 * inputs and round trips, and needs no database or registry.
 */
using Xunit;

namespace Zalleren.Net2.Utils.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void Rijndael_round_trip_with_a_fresh_iv_each_time()
        {
            // The same text encrypted twice gives different output, yet RijndaelDecrypt takes only
            // that string, so each ciphertext carries everything decryption needs.
            string first = Net2Encryption.RijndaelEncrypt("Data Source=.;Initial Catalog=Net2");
            string second = Net2Encryption.RijndaelEncrypt("Data Source=.;Initial Catalog=Net2");

            Assert.NotEqual(first, second);
            Assert.Equal("Data Source=.;Initial Catalog=Net2", Net2Encryption.RijndaelDecrypt(first));
            Assert.Equal("", Net2Encryption.RijndaelDecrypt(Net2Encryption.RijndaelEncrypt("")));
        }

        [Fact]
        public void Salted_hash_is_checked_by_extracting_its_salt()
        {
            string salt = Net2Encryption.SHA256CreateSalt();
            // The stored form is salt followed by hash; a login check extracts the salt and
            // rebuilds that string from the entered password.
            string stored = salt + Net2Encryption.SHA256CreatePasswordHash(salt, "secret");

            string extracted = Net2Encryption.SHA256ExtractSalt(stored);
            Assert.Equal(salt, extracted);
            Assert.Equal(stored, extracted + Net2Encryption.SHA256CreatePasswordHash(extracted, "secret"));
            // Hashing is case sensitive: "Secret" does not reproduce the stored value.
            Assert.NotEqual(stored, extracted + Net2Encryption.SHA256CreatePasswordHash(extracted, "Secret"));
            Assert.NotEqual(salt, Net2Encryption.SHA256CreateSalt());
        }

        [Fact]
        public void Salted_hash_splits_at_its_midpoint_into_salt_and_hash()
        {
            // The operator logins of parts 055 and 070 split the stored value in half.
            string salt = Net2Encryption.SHA256CreateSalt();
            string stored = salt + Net2Encryption.SHA256CreatePasswordHash(salt, "secret");

            // Splitting in half works only because salt and hash have the same length.
            Assert.Equal(salt, stored.Substring(0, stored.Length / 2));
            Assert.Equal(Net2Encryption.SHA256CreatePasswordHash(salt, "secret"), stored.Substring(stored.Length / 2));
        }
    }

    public class CrcAndHexTests
    {
        [Fact]
        public void Crc32_of_check_string_is_the_standard_value()
        {
            // 0xCBF43926 is the standard CRC-32 check value for "123456789", and empty input gives
            // 0.
            Assert.Equal(0xCBF43926u, CRC32.GetCRC32("123456789"));
            Assert.Equal(0u, CRC32.GetCRC32(new byte[0]));
            // Crc32.GetCrc32 returns the bitwise complement of the standard value, that is, the
            // register before its final inversion.
            Assert.Equal(~0xCBF43926u, Crc32.GetCrc32(System.Text.Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void Added_crc_checks_and_a_changed_byte_fails()
        {
            byte[] framed = Crc32.AddCrc32(new byte[] { 1, 2, 3 });
            byte[] check = Crc32.AddCrc32(System.Text.Encoding.ASCII.GetBytes("123456789"));
            // AddCrc32 appends the standard CRC low byte first, so for 9 input bytes 0xCBF43926
            // lands as 26 39 F4 CB at indices 9 to 12.
            Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, new[] { check[9], check[10], check[11], check[12] });
            Assert.True(Crc32.CheckCrc32(framed));

            // Flipping one bit of the payload makes the check fail; a 2-byte array is too short to
            // hold a CRC and also fails.
            framed[1] ^= 0x10;
            Assert.False(Crc32.CheckCrc32(framed));
            Assert.False(Crc32.CheckCrc32(new byte[] { 1, 2 }));
        }

        [Fact]
        public void Segment_crc_reads_only_its_own_bytes()
        {
            byte[] data = { 9, 1, 2, 3, 9 };
            // Only offset 1, count 3 is read, so the 9s on either side don't change the result.
            Assert.Equal(Crc32.GetCrc32(new byte[] { 1, 2, 3 }), Crc32.GetCrc32(new System.ArraySegment<byte>(data, 1, 3)));
        }

        [Fact]
        public void Hex_strings_round_trip_and_reverse()
        {
            byte[] bytes = { 0x0A, 0xFF, 0x00, 0x31 };
            // Output is upper case; the reversed form writes the bytes from last to first.
            Assert.Equal("0AFF0031", HexFunctions.ByteArrayToHexEncStr(bytes));
            Assert.Equal("3100FF0A", HexFunctions.ByteArrayToReversedHexEncStr(bytes));
            Assert.Equal(bytes, HexFunctions.HexEncStrToByteArray("0aff0031"));
            // Each byte is two decimal digits: "01", "23" and "99" give 1, 23 and 99.
            Assert.Equal(new byte[] { 1, 23, 99 }, HexFunctions.DecEncStrToByteArray("012399"));
        }

        [Fact]
        public void Ip_address_from_ascii_hex_octets()
        {
            // Each pair of hex characters is one octet: C0 = 192, A8 = 168, 00 = 0, 01 = 1.
            Assert.Equal("192.168.0.1", NetworkFunctions.GetIPAddress("C0A80001"));
        }
    }
}
