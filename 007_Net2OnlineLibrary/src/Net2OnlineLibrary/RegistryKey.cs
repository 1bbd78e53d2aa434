namespace Net2OnlineLibrary
{
    /// <summary>
    /// Subkeys, for RegistryFunctions.GetRegistryKey, of the Net2 Online registration. Internal, so it does not
    /// clash with Microsoft.Win32.RegistryKey in other assemblies that import both namespaces.
    /// Registration, cancel and status all use the one key that GetRegistrationId reads.
    /// </summary>
    internal static class RegistryKey
    {
        public const string SOFTWARE_ZALLEREN_NET2ONLINE = @"\Net2Online";
        public const string SOFTWARE_ZALLEREN_NET2_ONLINE_REGISTRATION = SOFTWARE_ZALLEREN_NET2ONLINE;
    }
}
