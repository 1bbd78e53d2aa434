namespace Zalleren.Net2.Core
{
    /// <summary>
    /// Stands in for the obfuscator's hidden constant table that TimesheetManager reads
    /// (Resources.GetInt): the real table is not in the source. Only the member called is here. It
    /// returns 0, not its key: the values are parameter sizes and a category code, and a size of 0
    /// lets SqlClient size a parameter from its value where the key would cut the text short.
    /// </summary>
    internal static class Resources
    {
        internal static int GetInt(int key)
        {
            return 0;
        }
    }
}
