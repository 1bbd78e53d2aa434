using System;

namespace Zalleren.Net2.OemDvrInterfaces
{
    /// <summary>
    /// Immutable pairing of the id the remote DVR recognises with a display name; neither is
    /// validated.
    /// </summary>
    public class OemDvrCamera
    {
        public String CameraId { get; private set; }
        public String CameraName { get; private set; }

        /// <summary>
        /// describes a camera system available on a remote DVR server setup
        /// </summary>
        /// <param name="internalId">id number notation that the remote system would recognise</param>
        /// <param name="friendlyId">human-readable identity string for this camera</param>
        public OemDvrCamera(String internalId, String friendlyId)
        {
            this.CameraId = internalId;
            this.CameraName = friendlyId;
        }
    }
}
