/*
 * Copies an HTTP request so it can be sent again. The request clone keeps method, URI and version,
 * copies each property and header, and gets a fresh body from the content overload, which buffers
 * the whole body into memory and rewraps it with the same content headers.
 */
using System.IO;
using System.Net.Http;

namespace Net2OnlineLibrary
{
    public static class HttpRequestExtensions
    {
        public static HttpRequestMessage Clone(this HttpRequestMessage request)
        {
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = Clone(request.Content),
                Version = request.Version
            };
            foreach (var prop in request.Properties)
                clone.Properties.Add(prop);
            foreach (var header in request.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return clone;
        }

        public static HttpContent Clone(this HttpContent content)
        {
            if (content == null) return null;
            var ms = new MemoryStream();
            content.CopyToAsync(ms).Wait();
            // Rewinds the buffer so the new StreamContent reads the body from its first byte.
            ms.Position = 0;

            var clone = new StreamContent(ms);
            foreach (var header in content.Headers)
                clone.Headers.Add(header.Key, header.Value);
            return clone;
        }
    }
}
