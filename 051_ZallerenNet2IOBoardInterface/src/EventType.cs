namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Kind of a hardware event: the board's own input/output changes, and the kinds TAEngine
    /// writes as input, tamper, output or output-indicator states.
    /// </summary>
    public enum EventType
    {
        UndefinedEventType,
        InputPressed,
        InputReleased,
        OutputEnergised,
        OutputDeenergised,
        Input,
        Tamper,
        Output,
        OutputIndicator
    }

    /// <summary>
    /// Whether an event was reported by the board or raised by the program (Manual).
    /// </summary>
    public enum EventSubType
    {
        Hardware,
        Manual
    }
}
