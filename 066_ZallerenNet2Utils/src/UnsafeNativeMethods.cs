/*
 * Declares kernel32 imports that return the user's geographic location ID, information about a
 * location, and the user's default locale ID.
 */
using System.Runtime.InteropServices;
using System.Text;
namespace Zalleren.Net2.Utils
{
    static class UnsafeNativeMethods
    {
        #region Import native library functions
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetUserGeoID(int geoId);

        /// <summary>
        /// The call fills lpGeoData with up to cchData characters.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetGeoInfo(int geoid, int GeoType, StringBuilder lpGeoData, int cchData, int langid);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetUserDefaultLCID();
        #endregion
    }
}
