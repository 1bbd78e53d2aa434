namespace Zalleren.Net2.CommsServer
{
    /// <summary>
    /// Priority of a Net2Action, stored in CommsServerActions.Priority. The callers name the levels
    /// differently; the values follow AntiPassbackProcessor.ActionPriority (apSystem 20, apHigh 15,
    /// apMEDIUM 10, apLOW 0).
    /// </summary>
    public enum ActionPriorityEnum
    {
        Low = 0,
        eActionPriorityLow = Low,
        NORMAL = 10,
        User = NORMAL,
        apAPB = 15,
        apStartup = 15,
        apImmediate = 20,
        HighestPriority = apImmediate
    }
}
