namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Timeline commands for a viewer. VideoViewer names them by their action; the time control's
    /// handlers in VideoView use the button names, which are the same commands.
    /// </summary>
    internal enum RecorderCommands
    {
        GoToStart,
        GoToEnd,
        GoToNext,
        GoToPrevious,
        GoToNextSquence,
        GotoPreviousSquence,
        StopPlayback,
        PlayFoward,
        PlayReverse,

        First = GoToStart,
        Latest = GoToEnd,
        Next = GoToNext,
        Previous = GoToPrevious,
        NextSequence = GoToNextSquence,
        PreviousSequence = GotoPreviousSquence,
        Off = StopPlayback,
        Play = PlayFoward
    }
}
