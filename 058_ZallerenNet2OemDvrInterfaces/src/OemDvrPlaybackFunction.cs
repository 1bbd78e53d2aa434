using System;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// The action a plug-in takes on recorded footage.
    /// </summary>
    public enum OemDvrPlaybackFunction
    {
        PlayFootage,
        PauseFootage,
        FastForwardFootage,
        RewindFootage
    }
}
