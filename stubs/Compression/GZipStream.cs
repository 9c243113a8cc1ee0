// Stand-in for Unity.IO.Compression (Unity's GZip port): hands on to System.IO.Compression.GZipStream; Close writes the gzip footer.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1,
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, (System.IO.Compression.CompressionMode)mode)
        {
        }

        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
            : base(stream, (System.IO.Compression.CompressionMode)mode, leaveOpen)
        {
        }

        public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, count); }
        public override void Write(byte[] buffer, int offset, int count) { base.Write(buffer, offset, count); }
    }
}
