using System.Drawing;

namespace Zalleren.Net2.Timeline.Control.Properties
{
    /// <summary>
    /// The part's resources (.resx) are not in the source: the members UserDay calls, strings as
    /// their resource name and the icon as a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static string UserDayUser => "UserDayUser";
        internal static string UserDay120 => "UserDay120";
        internal static string UserDay122 => "UserDay122";
        internal static string UserDay123 => "UserDay123";

        internal static Icon Exclamation => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }
}
