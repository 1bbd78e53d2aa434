namespace Zalleren.Net2.UserImageVerification
{
    /// <summary>
    /// The program's resources (Resources.resx) are missing: the one image it loads is a blank
    /// placeholder.
    /// </summary>
    internal class Resources
    {
        internal static System.Drawing.Bitmap user_silhouette
        {
            get { return new System.Drawing.Bitmap(16, 16); }
        }
    }
}
