using System.IO;
using System.IO.Compression;

namespace Zalleren.Net2.CommsServerUtils
{
    /// <summary>
    /// Deflate helpers for the compressed streams CryptoServiceProvider reads.
    /// </summary>
    internal static class StreamCompressDeCompress
    {
        /// <summary>
        /// Inflates the deflated data from the source's position to its end into destination.
        /// </summary>
        public static void DeFlateXMLFromN2Stream(Stream source, Stream destination)
        {
            using (DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress, true))
            {
                CryptoServiceProvider.Copy(inflater, destination);
            }
        }
    }
}
