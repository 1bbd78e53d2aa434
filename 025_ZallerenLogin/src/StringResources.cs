// Stands in for the obfuscator's hidden string table: the real table is not in the source. Only the
// member called is here; it returns its key as text (hidden-strings rule).
internal static class StringResources
{
    public static string LookupString(int key)
    {
        return key.ToString();
    }
}
