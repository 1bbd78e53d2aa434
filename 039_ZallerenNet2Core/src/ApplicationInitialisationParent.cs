namespace Zalleren.Net2.Core
{
    /// <summary>
    /// The caller checks of EventManager (and the CallingAssemblyValidator of CameraManager and
    /// AuxiliaryDeviceManager) compare ZallerenPublicKeyToken with the text after the last comma of
    /// the calling assembly's full name, " PublicKeyToken=...". The value is not in the source: it
    /// is the product's public key token (the one parts 025 and 035 check for), so an unsigned
    /// build (" PublicKeyToken=null") is refused.
    /// </summary>
    internal static class ApplicationInitialisationParent
    {
        internal const string ZallerenPublicKeyToken = " PublicKeyToken=026b85d157741232";
    }
}
