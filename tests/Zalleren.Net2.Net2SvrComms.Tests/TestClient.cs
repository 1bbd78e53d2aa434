/*
 * Opens a TCP connection to the server and handles one request and reply at a time. SendSync
 * builds an XML document from tag/value pairs, base64-encodes it inside a framing element and
 * writes it. ReadReply then blocks until a whole length-prefixed reply has arrived and decodes its
 * payload. Value reads one child element's text, or null for a missing tag.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace Zalleren.Net2.Net2SvrComms.Tests
{
    /// <summary>
    /// A client socket speaking as part 025's client does: requests framed as its Message.GetMessage
    /// writes them, replies read as its SocketConnection does (8-digit length, action, payload).
    /// </summary>
    internal sealed class TestClient : IDisposable
    {
        private readonly TcpClient _client;

        public TestClient(int port)
        {
            _client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 };
        }

        public XmlDocument SendSync(params string[] tagsAndValues)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\"?><Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" xmlns:dt=\"urn:schemas-microsoft-com:datatypes\"></Net2>");
            for (int i = 0; i < tagsAndValues.Length; i += 2)
            {
                var element = doc.CreateElement(tagsAndValues[i]);
                // A value starting with "<" is inserted as markup, so nested XML can be passed;
                // any other value is escaped as text.
                if (tagsAndValues[i + 1].StartsWith("<"))
                    element.InnerXml = tagsAndValues[i + 1];
                else
                    element.InnerText = tagsAndValues[i + 1];
                doc.DocumentElement.AppendChild(element);
            }
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml));
            byte[] frame = Encoding.UTF8.GetBytes(string.Format("<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" length=\"{0}\"{2} type=\"array\">{1}</Net2>", base64.Length + 37, base64, 0));
            _client.GetStream().Write(frame, 0, frame.Length);
            return ReadReply();
        }

        private XmlDocument ReadReply()
        {
            var received = new StringBuilder();
            var buffer = new byte[4096];
            // The first 8 characters give the reply's total length, prefix included. Reading goes
            // on until at least 9 characters are present and the count reaches that length; for
            // example, "00000020" stops at 20 characters. A read of 0 means the server closed the
            // connection.
            while (received.Length < 9 || received.Length < int.Parse(received.ToString(0, 8)))
            {
                int read = _client.GetStream().Read(buffer, 0, buffer.Length);
                if (read == 0) throw new InvalidOperationException("connection closed");
                received.Append(Encoding.UTF8.GetString(buffer, 0, read));
            }
            string reply = received.ToString();
            // The ninth character is the action code, which must be '2'; the base64 payload starts
            // right after it.
            Xunit.Assert.Equal('2', reply[8]);
            var replyDoc = new XmlDocument();
            replyDoc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(reply.Substring(9))));
            return replyDoc;
        }

        public static string Value(XmlDocument doc, string tag) => doc.DocumentElement[tag]?.InnerText;

        public void Dispose() => _client.Close();
    }
}
