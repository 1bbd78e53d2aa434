namespace Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces
{
    /// <summary>
    /// Copies the certificate, key and licence files the user picks into the install folders.
    /// </summary>
    public interface ILocalApiFileManager
    {
        void CopyFile(string filepath, string location);
    }
}
