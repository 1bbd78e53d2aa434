namespace Zalleren.DVR
{
    /// <summary>
    /// Hidden-string table of ExacqApi's log messages. The real table is not in the source: each
    /// member returns its own name.
    /// </summary>
    internal static class Strings
    {
        internal static string message_1 => nameof(message_1);
        internal static string message_2 => nameof(message_2);
        internal static string message_3 => nameof(message_3);
        internal static string message_4 => nameof(message_4);
        internal static string message_6 => nameof(message_6);
        internal static string message_7 => nameof(message_7);
        internal static string message_8 => nameof(message_8);
        internal static string message_9 => nameof(message_9);
        internal static string message_10 => nameof(message_10);
    }
}
