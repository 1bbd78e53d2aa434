using Xunit;

namespace Zalleren.Net2.ProductKeys.Tests
{
    public class ProductKeyTests
    {
        // No issued licence type is in the source, so a well-formed key is refused too.
        [Theory]
        [InlineData("1234-5678-9012-3", ProductKeyStatus.INVALID)]
        [InlineData("12AB-5678-9012-3", ProductKeyStatus.INVALID)]
        [InlineData("", ProductKeyStatus.INVALID)]
        public void ValidateProductKey_RefusesABadKey(string key, ProductKeyStatus expected)
        {
            Assert.Equal(expected, new ProductKey().ValidateProductKey(key));
        }
    }
}
