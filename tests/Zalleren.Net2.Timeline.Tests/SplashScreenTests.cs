using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Zalleren.Net2.Timeline.Tests
{
    public class SplashScreenTests
    {
        /// <summary>
        /// The real splash screen, built by its own designer code from the hidden-constant stand-in,
        /// with its three labels and the assembly's copyright.
        /// </summary>
        [Fact]
        public void SplashScreenBuildsWithItsLabels()
        {
            using (var splash = new SplashScreen())
            {
                var labels = splash.Controls[0].Controls.OfType<Label>().ToList();
                Assert.Equal(3, labels.Count);
                Assert.Contains(labels, label => label.Text == "Zalleren");
            }
        }
    }
}
