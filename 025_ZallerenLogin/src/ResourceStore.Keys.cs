// Stands in for the obfuscator's hidden constant table (ResourceStore.cs, left out of the build):
// the real table is not in the source. Only the members called are here; each returns its key
// (hidden-strings rule). The key, not 0, because a font size of 0 (GetFloat(2)) is refused.
internal class ResourceStore
{
    public static int GetInt(int key)
    {
        return key;
    }

    public static float GetFloat(int key)
    {
        return key;
    }
}
