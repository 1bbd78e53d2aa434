/*
 * Copies a file to a new path; with overwrite set to false, File.Copy throws if the destination
 * exists.
 */
using Zalleren.Net2.LocalAPI.ConfigurationUtility.Interfaces;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    public class LocalApiFileManager : ILocalApiFileManager
    {
        public void CopyFile(string filepath, string location)
        {
            System.IO.File.Copy(filepath, location, false);
        }
    }
}
