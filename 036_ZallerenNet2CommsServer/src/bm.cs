// Hidden-string helper: the obfuscator's string table behind bm.mp(int) is not in the source.
// mp returns its key as text.
internal static class bm
{
    public static string mp(int key)
    {
        return key.ToString();
    }
}
