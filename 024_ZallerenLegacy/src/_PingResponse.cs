using System.Runtime.InteropServices;

namespace Zalleren.Legacy
{
    /// <summary>
    /// PingResponse object that contains the result of a ping
    /// </summary>
    [Guid("D853AE1E-BE88-49c6-B3D2-D2556CC2B27B"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface _PingResponse
    {
        /// <summary>
        /// Returns true if the attempted device replied, false otherwise
        /// </summary>
        bool Responded { get; }

        /// <summary>
        /// Roundtrip time in milliseconds to receive the response. Only valid if the device did respond.
        /// </summary>
        short RoundtripTime { get; }
        
        /// <summary>
        /// Description of error that occured while sending the ping. Only valid if the device did not respond.
        /// </summary>
        string ErrorDescription { get; }
    }
}
