// Stands in for the obfuscator's hidden string table ResourceLookup: the real table is not in
// the source. Only the member called is here; it returns its key as text.
internal class ResourceLookup
{
	public static string ay(int key)
	{
		return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
