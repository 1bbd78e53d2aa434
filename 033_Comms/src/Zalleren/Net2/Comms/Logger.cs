/*
 * Exposes a static Info call that accepts a message and returns immediately.
 */
namespace Zalleren.Net2.Comms
{
    public static class Logger
    {
        static Logger()
        {
        }

        public static void Info(string message)
        {
        }
    }
}
