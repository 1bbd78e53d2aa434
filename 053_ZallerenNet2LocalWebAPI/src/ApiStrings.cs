namespace Zalleren.Net2.LocalWebAPI
{
    /// <summary>
    /// Stands in for the API's string resources (ApiStrings.resx is not in the source): each member
    /// returns its resource name as text.
    /// </summary>
    public static class ApiStrings
    {
        public static string Validation_IdMismatch => nameof(Validation_IdMismatch);

        public static string Validation_UserIdMismatch => nameof(Validation_UserIdMismatch);
    }
}
