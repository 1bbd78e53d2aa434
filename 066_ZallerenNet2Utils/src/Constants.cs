namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Characters that the export writes between and around its fields.
    /// </summary>
    public static class Constants
    {
        public const string Comma = ",";
        public const string SingleQuote = "'";
    }
}
