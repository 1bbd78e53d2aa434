// Hidden-string helper: the obfuscator's real string table is not in the source. bc returns the
// key it was given, as text; nothing is decoded.
namespace Zalleren.Net2.Utils
{
    internal static class l
    {
        internal static string bc(string key)
        {
            return key;
        }
    }
}
