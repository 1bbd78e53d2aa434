using System.IO;

// Stream helper of the obfuscator that ResourceArrays reads its constant table through: the real
// helper and the table's resource are not in the source. It returns the stream it was given;
// nothing is decoded.
internal static class v
{
    internal static Stream ef(Stream stream)
    {
        return stream;
    }
}
