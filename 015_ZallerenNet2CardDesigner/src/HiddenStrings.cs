// The obfuscator's string table behind c.au(int) is not in the source. Only the called member is
// here, and it returns its key as text.
internal static class c
{
    internal static string au(int key) => key.ToString();
}
