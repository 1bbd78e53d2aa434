/*
 * Holds a login message either as raw UTF-8 bytes or as a parsed XmlDocument, switching between
 * the two forms as it is used. Every read or write first calls LoadDocument, which parses the
 * bytes into the document. GetMessage() turns the document back into bytes and wraps them as
 * base64 in a Net2 envelope. GetMessage(Aes) instead encrypts the document's XML text, wraps that,
 * and marks the message as encrypted.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml;

using Zalleren.Net2.Comms.Encryption;

namespace Zalleren.Login
{
    public class Message
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string XML_TEMPLATE = "<?xml version=\"1.0\"?><Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" xmlns:dt=\"urn:schemas-microsoft-com:datatypes\"></Net2>";

        /// <summary>
        /// Once one form is made, the other is cleared: LoadDocument turns bytes into a document,
        /// and GetMessage() turns the document back into bytes.
        /// </summary>
        private XmlDocument _xmlDoc;
        private byte[] _bytes;

        private bool _isEncrypted;

        public Message()
        {
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(XML_TEMPLATE);

            SetValue(StringResources.LookupString(7548), "");
            SetValue("Net2/Data/MachineAffinity", System.Environment.MachineName);
        }

        public Message(string xml)
        {
            _bytes = System.Text.Encoding.UTF8.GetBytes(xml);
            _xmlDoc = null;
        }

        public Message(byte[] bytes)
        {
            _bytes = bytes;
            _xmlDoc = null;
        }

        /// <summary>
        /// XmlFunctions.SetValue returns a new document, so an XmlDocument handed out earlier by
        /// XmlDocument() does not see this change.
        /// </summary>
        public void SetValue(string path, string value)
        {
            LoadDocument();

            _xmlDoc = XmlFunctions.SetValue(_xmlDoc, path, value);
        }



        /// <summary>
        /// Returns null when no FunctionCode element is present, because no default is passed.
        /// </summary>
        public string FunctionCode
        {
            get
            {
                LoadDocument();
                return XmlFunctions.ReadValue(_xmlDoc, "Net2/Data/FunctionCode");
            }
        }

        public string GetValue(string path)
        {
            return this.GetValue(path, null);
        }

        public string GetValue(string path, string defaultValue)
        {
            LoadDocument();
            return XmlFunctions.ReadValue(_xmlDoc, path, defaultValue);
        }

        /// <summary>
        /// A message still in document form is first serialised to UTF-8, and the document is
        /// dropped. The length attribute is the base64 length plus 37: for example, 3 bytes become
        /// 4 base64 characters, giving length 41.
        /// </summary>
        public byte[] GetMessage()
        {
	        if (_bytes == null)
	        {
		        _bytes = System.Text.Encoding.UTF8.GetBytes(_xmlDoc.OuterXml);
		        _xmlDoc = null;
	        }

	        string base64String = System.Convert.ToBase64String(_bytes);
	        string message = string.Format("<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" length=\"{0}\"{2} type=\"array\">{1}</Net2>", base64String.Length + 37, base64String, 0);
	        return System.Text.Encoding.UTF8.GetBytes(message);
        }

        /// <summary>
        /// This overload encrypts the document's OuterXml rather than the stored bytes, and it
        /// leaves the message in document form. The third format argument is 1 here and 0 in the
        /// plain overload.
        /// </summary>
        public byte[] GetMessage(Aes aes)
        {
            string data;
            string xml;

            _isEncrypted = true;

            LoadDocument();
            data = aes.Encrypt(_xmlDoc.OuterXml);
            xml = string.Format("<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" length=\"{0}\"{2} type=\"array\">{1}</Net2>", data.Length + 37, data, 1);
            return System.Text.Encoding.UTF8.GetBytes(xml);
        }

        public string XmlString()
        {
            LoadDocument();
            return _xmlDoc.OuterXml;
        }

        public XmlDocument XmlDocument()
        {
            LoadDocument();
            return _xmlDoc;
        }

        /// <summary>
        /// Parses the bytes only once. Clearing _bytes afterwards leaves the document as the only
        /// copy of the message.
        /// </summary>
        private void LoadDocument()
        {
            if (_xmlDoc == null) {
                _xmlDoc = new XmlDocument();
                _xmlDoc.LoadXml(System.Text.Encoding.UTF8.GetString(_bytes));
                _bytes = null;
            }
        }

        public bool IsEncrypted { get { return _isEncrypted; } set { _isEncrypted = value; } }
    }
}
