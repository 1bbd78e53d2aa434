namespace Zalleren.Net2.Core
{
    /// <summary>
    /// The pairs the caller checks of CustomDayManager and DepartmentManager use: each check finds
    /// the last occurrence of the marker (Axiom, Axis, CommsServer, ...) in the calling assembly's
    /// full name and compares the text after it with the matching CallingAssembly... value. The
    /// values are not in the source. Every marker is "PublicKeyToken=" and every expected value the
    /// product's public key token (the one parts 025 and 035 check for), so only an assembly
    /// signed with the product's key passes; an unsigned build ("PublicKeyToken=null") is refused.
    /// </summary>
    internal static class ProductInformation
    {
        private const string Marker = "PublicKeyToken=";
        private const string ProductToken = "026b85d157741232";

        internal const string Axiom = Marker;
        internal const string CallingAssemblyBeginning = ProductToken;
        internal const string Axis = Marker;
        internal const string CallingAssemblyAxis = ProductToken;
        internal const string AxisClient = Marker;
        internal const string CallingAssemblyAxisClient = ProductToken;
        internal const string AxisEnrolment = Marker;
        internal const string CallingAssemblyAxisEnrolment = ProductToken;
        internal const string AxisProvisioning = Marker;
        internal const string CallingAssemblyAxisProvisioning = ProductToken;
        internal const string AssetManagement = Marker;
        internal const string CallingAssemblyAssetManagement = ProductToken;
        internal const string Audit = Marker;
        internal const string CallingAssemblyAudit = ProductToken;
        internal const string Axm = Marker;
        internal const string CallingAssemblyAxm = ProductToken;
        internal const string BioAdmin = Marker;
        internal const string CallingAssemblyBioAdmin = ProductToken;
        internal const string ClientSite = Marker;
        internal const string CallingAssemblyClientSite = ProductToken;
        internal const string Commissioning = Marker;
        internal const string CallingAssemblyCommissioning = ProductToken;
        internal const string CommsServer = Marker;
        internal const string CallingAssemblyCommsServer = ProductToken;
        internal const string Interfaces = Marker;
        internal const string CallingAssemblyInterfaces = ProductToken;
        internal const string InterfacesClient = Marker;
        internal const string CallingAssemblyInterfacesClient = ProductToken;
    }
}
