namespace Zalleren.Data.SqlClient.Resources
{
    /// <summary>
    /// Stands in for the missing Exceptions.resx: each string is its resource name, as the texts are
    /// not in the source.
    /// </summary>
    internal static class Exceptions
    {
        internal static string TimeoutException_Message => nameof(TimeoutException_Message);
        internal static string LoginFailedException_Message => nameof(LoginFailedException_Message);
        internal static string DataConstraintException_Message => nameof(DataConstraintException_Message);
        internal static string MissingColumnException_Message => nameof(MissingColumnException_Message);
        internal static string SimpleTypeMapping_Message => nameof(SimpleTypeMapping_Message);
    }
}
