namespace Zalleren.Net2.IOBoardInterface
{
    /// <summary>
    /// Kind of a hardware event: the board's own input/output changes, and the kinds TAEngine
    /// writes as input, tamper, output or output-indicator states. TAEngine writes the state
    /// true for Input and Output and false for the other two, so the board's events are those
    /// kinds under its own names.
    /// </summary>
    public enum EventType
    {
        UndefinedEventType,
        InputPressed,
        InputReleased,
        OutputEnergised,
        OutputDeenergised,
        Input = InputPressed,
        Tamper = InputReleased,
        Output = OutputEnergised,
        OutputIndicator = OutputDeenergised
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
