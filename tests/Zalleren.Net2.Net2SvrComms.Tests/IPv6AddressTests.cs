using System.Net;
using Xunit;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    public class IPv6AddressTests
    {
        [Fact]
        public void An_address_is_given_whole_without_its_scope_id()
        {
            var address = new IPv6Address(IPAddress.Parse("fe80::1:2").GetAddressBytes(), 5);

            Assert.Equal("fe80::1:2", address.GetAddress());
        }
    }
}
