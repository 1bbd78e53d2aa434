namespace Zalleren.Services.Notifications.Utilities;

/// <summary>
/// The fixed texts the exceptions append. The real texts are not in the source: each returns its
/// own name.
/// </summary>
public static class Utils
{
    public const string QueueCapacityReached = " " + nameof(QueueCapacityReached);
    public const string TooManyRecipients = " " + nameof(TooManyRecipients);
}
