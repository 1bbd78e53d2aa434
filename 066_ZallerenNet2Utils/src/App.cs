using System.Threading;

namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Process-wide state shared by the server's threads.
    /// </summary>
    public static class App
    {
        /// <summary>
        /// Set once when the program stops; loops that wait or retry end when they see it.
        /// </summary>
        public static volatile bool ShuttingDown;

        /// <summary>
        /// Controllers run in extended user mode (eight-digit card numbers) when the "Extended
        /// Users" value under the Net2 key is True.
        /// </summary>
        public static bool ExtendedUserMode
        {
            get { return RegistryFunctions.ReadBooleanFromRegistry(RegistryFunctions.GetRegistryKey(RegistryFunctions.Net2SoftwareRegKey), "ExtendedUsers"); }
        }

        /// <summary>
        /// Sleeps for milliseconds in short steps, returning early once ShuttingDown is set.
        /// </summary>
        public static void SafeSleep(int milliseconds)
        {
            const int step = 100;
            while (milliseconds > 0 && !ShuttingDown)
            {
                Thread.Sleep(milliseconds < step ? milliseconds : step);
                milliseconds -= step;
            }
        }
    }
}
