// Stands in for the obfuscator's hidden string table: the real table is not in the source. Only the
// member called is here; it returns its key as text (hidden-strings rule), after an underscore: Message's
// constructor uses one as an XML element name, which can't start with a digit (the server's parser
// refuses the message otherwise; .NET's CreateElement throws).
internal static class StringResources
{
    public static string LookupString(int key)
    {
        return "_" + key;
    }
}
