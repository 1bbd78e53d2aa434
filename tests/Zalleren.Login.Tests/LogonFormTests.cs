using System.ComponentModel;
using Xunit;

namespace Zalleren.Login.Tests
{
    public class LogonFormTests
    {
        /// <summary>
        /// Logon's InitializeComponent reads its banner image (4123) and icon (6031) from its
        /// resources under the names the hidden-string stand-in gives.
        /// </summary>
        [Theory]
        [InlineData(4123)]
        [InlineData(6031)]
        public void DialogResourcesAreFoundUnderTheNamesTheDialogAsksFor(int key)
        {
            var resources = new ComponentResourceManager(typeof(Logon));

            Assert.NotNull(resources.GetObject(StringResources.LookupString(key)));
        }
    }
}
