using System.Drawing;

namespace Zalleren.Net2.Activation.Properties
{
    /// <summary>
    /// Stands in for the part's Resources.resx, which is not in the source: blank placeholder images for the members called.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Working => new Bitmap(16, 16);
    }
}
