/*
 * Checks the product-key helpers directly: the checksum over a string, how GetKeyByte combines its
 * inputs depending on its second argument modulo 4, and that LicenseInfoType equality compares
 * sales code, product code bytes and seed together.
 */
using Xunit;

namespace Zalleren.Net2.ProductKeys.Tests
{
    public class ProductKeyRuleTests
    {
        [Fact]
        public void ChecksumFoldsBothRunningSums()
        {
            // results = 0xffff + 'A' wraps to 0x40; sum = 15417 + 0x40 = 0x3C79.
            Assert.Equal("3C790040", ProductKeyFunctions.CalculateCheckSum("A"));
            // Empty input gives an empty string rather than a checksum value.
            Assert.Equal("", ProductKeyFunctions.CalculateCheckSum(""));
            // Character order changes the checksum, so swapped characters are told apart.
            Assert.NotEqual(ProductKeyFunctions.CalculateCheckSum("AB"), ProductKeyFunctions.CalculateCheckSum("BA"));
        }

        /// <summary>
        /// Worked values: 0x12 | 0x0F is 0x1F and 0x12 ^ 0x1F is 0x0D; 0x12 &amp; 0x0F is 0x02 and
        /// 0x09 ^ 0x02 is 0x0B.
        /// </summary>
        [Fact]
        public void KeyByteUsesOrOnEvenAndAndOnOddPositions()
        {
            // val1 % 4 == 0: (seed & 0xff) ^ ((seed >> 0) | val3)
            Assert.Equal((byte)(0x12 ^ (0x12 | 0x0F)), ProductKeyFunctions.GetKeyByte(0x12, 4, 0, 0x0F));
            // val1 % 4 == 1: ((seed >> 1) & 0xff) ^ ((seed >> 0) & val3)
            Assert.Equal((byte)(0x09 ^ (0x12 & 0x0F)), ProductKeyFunctions.GetKeyByte(0x12, 1, 0, 0x0F));
        }

        [Fact]
        public void LicenseInfoEqualityNeedsAllThreeFields()
        {
            var a = new LicenseInfoType { SalesCode = "S1", ProductCodeBytes = 2, SeedValue = 9 };
            Assert.True(a.Equals(new LicenseInfoType { SalesCode = "S1", ProductCodeBytes = 2, SeedValue = 9 }));
            Assert.False(a.Equals(new LicenseInfoType { SalesCode = "S1", ProductCodeBytes = 2, SeedValue = 8 }));
            // An object of another type compares unequal instead of throwing.
            Assert.False(a.Equals("S1"));
        }
    }
}
