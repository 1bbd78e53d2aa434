namespace Zalleren.Remoting.Engine
{
    /// <summary>
    /// Extension methods allow existing classes to be extended without changing their code.
    /// http://en.wikipedia.org/wiki/C_Sharp_3.0#Extension_methods
    /// </summary>
    public static class DurationExtensions
    {
        public static int MinutesAsMilliseconds(this int mins)
        {
            return mins * Zalleren.RemotingLayer.Utils.Consts.SecondsPerMinute * Zalleren.RemotingLayer.Utils.Consts.MillisecondsPerSecond;
        }

        public static int SecondsAsMilliseconds(this int secs)
        {
            return secs * Zalleren.RemotingLayer.Utils.Consts.MillisecondsPerSecond;
        }
    }
}
