using System.Drawing;

namespace Zalleren.Net2.FingerprintRegistration.Properties
{
    /// <summary>
    /// Stands in for the part's missing Resources.resx: blank placeholder images of the resources the
    /// enrolment dialog loads.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap telbenor_logo => new Bitmap(16, 16);

        internal static Bitmap EnrollUser => new Bitmap(16, 16);

        internal static Bitmap EnrollFailed => new Bitmap(16, 16);

        internal static Icon Fingerprint => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}
