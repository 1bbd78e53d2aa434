namespace Zalleren.Net2.Comms.Encryption.Properties
{
    /// <summary>
    /// Stands in for the missing Resources.resx: each string is its resource name.
    /// </summary>
    internal static class Resources
    {
        internal static string StorageFolderName => nameof(StorageFolderName);
    }
}
