using System.Reflection;
using System.Windows.Forms;
using SqlServerStandIn;
using Xunit;

namespace Zalleren.Net2.FingerprintRegistration.Tests
{
    /// <summary>
    /// A COM client starts a registration as the client program does, against the SQL Server stand-in
    /// (no rows: the user has no name and no templates). No reader service runs here, so the dialog's
    /// session fails and the rest of its set-up goes on as written.
    /// </summary>
    public class RegistrationTests
    {
        [Fact]
        public void The_dialog_is_built_for_the_user_it_was_started_for()
        {
            using (var server = new TdsServer(0))
            using (var registration = new FingerprintRegistration())
            {
                server.Start();
                registration.StartRegistration(42, "Data Source=127.0.0.1," + server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5");

                // The title gets " - <name>" only for a user whose name is known; this user's name is
                // empty, so a bare " - " would mean the dialog read the user before it was given.
                var form = (Form)typeof(FingerprintRegistration).GetField("_enrollmentForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(registration);
                Assert.Equal("Fingerprint Registration", form.Text);
                Assert.False(registration.EnrollmentSucessful());
            }
        }
    }
}
