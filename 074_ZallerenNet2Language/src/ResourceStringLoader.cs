using System.Globalization;

namespace Zalleren.Net2.Language
{
    /// <summary>
    /// Hidden-string table by number. The real table is not in the source: each call returns its
    /// key (the number) as text.
    /// </summary>
    public static class ResourceStringLoader
    {
        public static string GetResourceString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetCachedString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
