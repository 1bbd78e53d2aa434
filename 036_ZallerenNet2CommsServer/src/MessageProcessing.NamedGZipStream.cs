using System.IO;
using System.IO.Compression;
using System.Text;

namespace Zalleren.Net2.CommsServer
{
    public static partial class MessageProcessing
    {
        /// <summary>
        /// The rest of NamedGZipStream: a gzip file (RFC 1952) whose header names the original file,
        /// written before the deflate data; the trailer is written by Dispose.
        /// </summary>
        private partial class NamedGZipStream
        {
            static NamedGZipStream()
            {
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                    }
                    crcTable[n] = c;
                }
            }

            public NamedGZipStream(Stream output, string fileName, bool leaveOpen)
                : base(output, CompressionMode.Compress, true)
            {
                _output = output;
                _leaveOpen = leaveOpen;

                // ID1 ID2, deflate, FNAME flag, no time stamp, no extra flags, unknown OS.
                byte[] header = { 0x1F, 0x8B, 0x08, 0x08, 0, 0, 0, 0, 0, 0xFF };
                output.Write(header, 0, header.Length);
                byte[] name = Encoding.GetEncoding("ISO-8859-1").GetBytes(fileName ?? string.Empty);
                output.Write(name, 0, name.Length);
                output.WriteByte(0);
            }
        }
    }
}
