using Xunit;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class MACAddressTests
    {
        [Fact]
        public void ZallerenAddressGivesItsSerialFromANumberOrLowercaseText()
        {
            var fromNumber = new MACAddress(0x000BD6000123UL);

            Assert.Equal("00:0B:D6:00:01:23", fromNumber.FormattedValue);
            Assert.Equal(0x123u, MACAddress.GetSerialNumber(fromNumber));
            Assert.Equal(0x123u, MACAddress.GetSerialNumber(new MACAddress("000bd6000123")));
        }

        [Fact]
        public void Eui64AddressOfASmallSerialKeepsItsLeadingZeros()
        {
            var mac = new EUI64MAC { SerialNumber = 0x123456 };

            Assert.Equal(0x22D6000000123456UL, mac.Value);
            Assert.Equal("22:D6:00:00:00:12:34:56", mac.FormattedValue);
            Assert.Equal(0x123456u, mac.SerialNumber);
        }
    }
}
