namespace Zalleren.Net2.Utils
{
    /// <summary>
    /// Names used with RegistryFunctions.GetRegistryKey and the values under them.
    /// </summary>
    public static class RegistryKeys
    {
        public const string ZALLEREN_NET2 = RegistryFunctions.Net2SoftwareRegKey;
        public const string PRIMARY_ADAPTOR_IP_ADDRESS = "PrimaryAdaptorIPAddress";
    }
}
