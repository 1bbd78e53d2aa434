namespace Zalleren.Net2.FingerprintRegistration
{
    /// <summary>
    /// Hidden-string helper. The real string table is not in the source: LookupString returns its
    /// key as text.
    /// </summary>
    internal static class StringLookup
    {
        internal static string LookupString(int id)
        {
            return id.ToString();
        }
    }
}
