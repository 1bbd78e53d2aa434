namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// The direction the playback time control is playing in.
    /// </summary>
    public enum PlayState
    {
        Stop,
        Forward,
        Reverse
    }
}
