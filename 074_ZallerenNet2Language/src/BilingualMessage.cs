namespace Zalleren.Net2.Language
{
    public static class BilingualMessage
    {
        /// <summary>The text of a message given as its own key.</summary>
        public static string mp(string message)
        {
            return Lang.LoadString(message);
        }
    }
}
