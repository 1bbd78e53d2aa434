// Stands in for the obfuscator's hidden string and constant tables that SplashScreen reads: the
// real tables are not in the source. Only the members called are here; each returns its key
// (hidden-strings rule). The key, not 0, because a font size of 0 (ac(2)) is refused.
internal static class StringResources
{
    public static string GetString(int key)
    {
        return key.ToString();
    }
}

internal static class IntConstants
{
    public static int aa(int key)
    {
        return key;
    }

    public static float ac(int key)
    {
        return key;
    }
}
