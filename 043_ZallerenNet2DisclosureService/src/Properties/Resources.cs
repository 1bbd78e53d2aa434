namespace Zalleren.Net2.Properties
{
    /// <summary>
    /// Stands in for the missing Resources.resx of this part: each string is its resource name.
    /// </summary>
    internal static class Resources
    {
        internal static string UDPDT_ActivationInfo => "UDPDT_ActivationInfo";

        internal static string UDPDT_ServerRejected => "UDPDT_ServerRejected";

        internal static string UDPDT_WebDecodeFail => "UDPDT_WebDecodeFail";

        internal static string UDPDT_WebSerialiseBAError => "UDPDT_WebSerialiseBAError";
    }
}
