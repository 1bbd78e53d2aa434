// Stands in for the obfuscator's hidden string and constant tables that SplashScreen reads: the
// real tables are not in the source. Only the members called are here; each returns its key
// (hidden-strings rule). The key, not 0, because a font size of 0 (ac(2)) is refused.
// aa holds three entries, only for keys SplashScreen casts to an enum that refuses the key itself:
// each is that type's plainest valid value and decodes nothing. 19 (the fonts' GraphicsUnit, also
// a TabIndex) is GraphicsUnit.World, 0; 25 and 35 (ContentAlignment, 25 also a TabIndex) are
// ContentAlignment.TopLeft, 1. Only the screen's layout uses them; no entry decides a check.
// Every other key returns itself.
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
        switch (key)
        {
            case 19: return 0;
            case 25:
            case 35: return 1;
            default: return key;
        }
    }

    public static float ac(int key)
    {
        return key;
    }
}
