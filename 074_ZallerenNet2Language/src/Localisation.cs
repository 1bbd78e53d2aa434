namespace Zalleren.Net2.Language
{
    /// <summary>Resource strings of the Local API configuration utility; each is its resource name as text.</summary>
    public static class Localisation
    {
        public static string EventsConnectionString => Lang.LoadString(nameof(EventsConnectionString));

        public static string EventQuery => Lang.LoadString(nameof(EventQuery));
    }
}
