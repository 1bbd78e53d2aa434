namespace Zalleren.Remoting.Channel.Diagnostics
{
    /// <summary>
    /// The channel's trace output, written to the framework's trace listeners.
    /// </summary>
    internal static class Trace
    {
        public static void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}
