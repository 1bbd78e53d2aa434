using System.IO;

namespace Zalleren.Net2.Utils
{
    public static class FileFunctions
    {
        /// <summary>
        /// Creates the directory when it is missing and marks it hidden.
        /// </summary>
        public static void CreateHiddenDirectory(string path)
        {
            DirectoryInfo directory = Directory.CreateDirectory(path);
            directory.Attributes |= FileAttributes.Hidden;
        }
    }
}
