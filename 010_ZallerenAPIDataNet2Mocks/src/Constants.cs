namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Values shared by the mock services. The StringallXXXX members are entries of a hidden-string
    /// table that is not in the source: each holds its own key as text, no decoded value.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Group id of a door in no door group; the constructor also gives such access points 0.
        /// </summary>
        public const int DoorGroupDefault = 0;

        /// <summary>
        /// Formatted with the rejected id.
        /// </summary>
        public const string InvalidIdErrorMessage = "Invalid id: {0}";

        public const string Stringall5UU6 = "Stringall5UU6";
        public const string StringallD6SK = "StringallD6SK";
        public const string StringallR2IJ = "StringallR2IJ";
        public const string Stringall86UP = "Stringall86UP";
        public const string StringallIQ81 = "StringallIQ81";
        public const string StringallZ5EJ = "StringallZ5EJ";
        public const string StringallPUXS = "StringallPUXS";
    }
}
