namespace Zalleren.RemotingLayer.Utils
{
    /// <summary>
    /// Time units DurationExtensions converts with.
    /// </summary>
    public static class Consts
    {
        public const int SecondsPerMinute = 60;
        public const int MillisecondsPerSecond = 1000;
    }
}
