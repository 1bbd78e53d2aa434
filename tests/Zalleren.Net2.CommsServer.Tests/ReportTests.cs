using System.Reflection;
using Xunit;

namespace Zalleren.Net2.CommsServer.Tests
{
    public class ReportTests
    {
        // The footer closing every report attachment has each of its placeholders filled.
        [Fact]
        public void A_report_footer_has_no_placeholder_left()
        {
            MethodInfo footer = typeof(MessageProcessing).GetMethod("BuildReportFooter", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.DoesNotContain("{", (string)footer.Invoke(null, null));
        }
    }
}
