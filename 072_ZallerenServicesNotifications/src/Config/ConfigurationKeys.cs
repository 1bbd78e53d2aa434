namespace Zalleren.Services.Notifications.Config;

/// <summary>
/// Setting names read through IConfiguration, in the same "ProcessingSettings" section as the
/// debounce threshold.
/// </summary>
public static class ConfigurationKeys
{
    public const string DefaultWorkerSleepMilliseconds = "ProcessingSettings:DefaultWorkerSleepMilliseconds";
    public const string WorkerSleepTimerBackOffMultiplier = "ProcessingSettings:WorkerSleepTimerBackOffMultiplier";
    public const string MaxWorkerSleepTimerMilliseconds = "ProcessingSettings:MaxWorkerSleepTimerMilliseconds";
    public const string MaxRecipients = "ProcessingSettings:MaxRecipients";
}
