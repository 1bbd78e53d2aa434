/*
 * Event data carrying a float progress percentage to progress handlers.
 */
namespace Zalleren.DVR
{
    public class ProgressEventArgs : System.EventArgs
    {
        public float ProgressPct { get; set; }
    }
}
