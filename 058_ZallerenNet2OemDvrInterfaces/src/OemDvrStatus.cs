using System;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// The result a plug-in returns for each call.
    /// </summary>
    public enum OemDvrStatus
    {
        Success,
        Failed,
        ErrPlaybackNotSupported
    }
}
