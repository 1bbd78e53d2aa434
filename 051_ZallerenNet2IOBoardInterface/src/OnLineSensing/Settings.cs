namespace Zalleren.Net2.IOBoardInterface.OnLineSensing
{
    /// <summary>
    /// Timings of TAEngine's queued IO event writer, in milliseconds.
    /// </summary>
    public static class Settings
    {
        /// <summary>How long Stop waits for the writer thread to finish.</summary>
        public static int commandRetryDelay = 5000;
        /// <summary>Pause between passes over the event queue.</summary>
        public static int transactionDelay = 100;
    }
}
