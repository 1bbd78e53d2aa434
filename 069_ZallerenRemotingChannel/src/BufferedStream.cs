using System.IO;

namespace Zalleren.Remoting.Channel
{
    /// <summary>
    /// The connection's write buffer, and in BufferSize the size up to which a message is held in memory:
    /// larger ones go to temporary files. It matches PaxEncryptionHelper's 2048-byte split, whose large-stream
    /// path needs a file stream.
    /// </summary>
    internal class BufferedStream : Stream
    {
        public static int BufferSize = 2048;

        private readonly System.IO.BufferedStream _stream;

        public BufferedStream(Stream stream, int bufferSize)
        {
            _stream = new System.IO.BufferedStream(stream, bufferSize);
        }

        public override bool CanRead => _stream.CanRead;
        public override bool CanSeek => _stream.CanSeek;
        public override bool CanWrite => _stream.CanWrite;
        public override long Length => _stream.Length;
        public override long Position { get => _stream.Position; set => _stream.Position = value; }
        public override void Flush() => _stream.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _stream.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _stream.Seek(offset, origin);
        public override void SetLength(long value) => _stream.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing) _stream.Dispose();
            base.Dispose(disposing);
        }
    }
}
