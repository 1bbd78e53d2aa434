// Hidden-constant helper of the obfuscator: the real constant table is not in the source.
// Each call returns its key; nothing is decoded.
internal static class d
{
	internal static int z(int key)
	{
		return key;
	}
}
