// Stands in for Microsoft.Owin.Security.DataHandler.Encoder (Katana's text encoders; no OWIN package is
// served). Called members only, doing the real work: Base64 and Base64Url (RFC 4648 §5, no padding).
using System;

namespace Microsoft.Owin.Security.DataHandler.Encoder
{
    public interface ITextEncoder
    {
        string Encode(byte[] data);
        byte[] Decode(string text);
    }

    public static class TextEncodings
    {
        public static ITextEncoder Base64 { get; } = new Base64TextEncoder();

        public static ITextEncoder Base64Url { get; } = new Base64UrlTextEncoder();
    }

    public class Base64TextEncoder : ITextEncoder
    {
        public string Encode(byte[] data) => Convert.ToBase64String(data);

        public byte[] Decode(string text) => Convert.FromBase64String(text);
    }

    public class Base64UrlTextEncoder : ITextEncoder
    {
        public string Encode(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public byte[] Decode(string text)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }
}
