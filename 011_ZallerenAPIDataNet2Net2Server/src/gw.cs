// Stands in for the obfuscator's hidden-string table `gw`: the real table is not in the source.
// ays(n) returns its key n as text; no string is decoded here.
internal static class gw
{
    internal static string ays(int key) => key.ToString();
}
