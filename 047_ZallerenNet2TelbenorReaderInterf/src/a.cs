// Hidden-string helper of the obfuscator: the real string table is not in the source.
// Each call returns its key as text; nothing is decoded.
internal static class a
{
	internal static string v(int key)
	{
		return key.ToString();
	}
}
