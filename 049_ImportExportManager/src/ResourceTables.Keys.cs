// Stands in for the obfuscator's hidden constant table (ResourceTables.cs, left out of the build):
// the real table is not in the source. Only the member called is here; it returns its key.
internal class ResourceTables
{
	public static int GetInt(int key)
	{
		return key;
	}
}
