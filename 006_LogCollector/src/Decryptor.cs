// Stands in for the obfuscator's hidden string decoder Decryptor: the real table is not in the
// source. Only the member called is here; it returns its key (the text it was given).
internal class Decryptor
{
	public static string DecryptString(string key)
	{
		return key;
	}
}
