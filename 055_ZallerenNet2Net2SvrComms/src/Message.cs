using System;
using System.Text;
using System.Xml;

using log4net;

using Zalleren.Net2.Comms.Encryption;


namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Message.
    /// </summary>
    public class Message
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class.
        /// </summary>
        public Message()
        {
            // A new message starts from an empty Net2 root that declares the schema namespaces.
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(XML_TEMPLATE);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="xml">The XML.</param>
        public Message(string xml)
        {
            // The text is held as UTF-8 bytes and only parsed when a value is first read or set.
            _bytes = Encoding.UTF8.GetBytes(xml);
            _xmlDoc = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public Message(byte[] bytes)
        {
            // The array is stored as given and must hold UTF-8 XML by the time it is first parsed.
            _bytes = bytes;
            _xmlDoc = null;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string path, string value)
        {
            LoadDocument();
            // Any unparsed bytes are loaded first, so the edit applies to the received content
            // rather than replacing it.
            XmlFunctions.SetValue(ref _xmlDoc, path, value);
        }

        #endregion

        /// <summary>
        /// Gets the function code.
        /// </summary>
        /// <value>
        /// The function code.
        /// </value>
        public string FunctionCode
        {
            get
            {
                LoadDocument();
                return XmlFunctions.ReadValue(_xmlDoc, "Net2/struct/crypt.mode");
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The value at the path, or null.</returns>
        public string GetValue(string path)
        {
            return GetValue(path, null);
        }



        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The value at the path, or the default value.</returns>
        public string GetValue(string path, string defaultValue)
        {
            LoadDocument();
            return XmlFunctions.ReadValue(_xmlDoc, path, defaultValue);
        }



        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <returns>The framed message bytes.</returns>
        public byte[] GetMessage()
        {
            // Exactly one of _bytes and _xmlDoc holds the message at a time. If the document is
            // current, serialise it to UTF-8 bytes and drop the document, so later reads re-parse
            // from these bytes.
            if (_bytes == null)
            {
                _bytes = Encoding.UTF8.GetBytes(_xmlDoc.OuterXml);
                _xmlDoc = null;
            }
            // The raw message bytes are only base64-encoded here, not encrypted, and the header
            // marks this with crypt.mode 1.
            var encrypted = Convert.ToBase64String(_bytes);

            // The header's byte.length is the base64 text length plus 21; for example, a
            // 100-character payload gives 121. Base64 is pure ASCII, so its character count equals
            // its UTF-8 byte count.
            var message = $"<Net2><header comp.id=\"0\" byte.length=\"{encrypted.Length + 21}\" crypt.mode=\"1\"/>{encrypted}</Net2>";


            // Convert message to a byte array.
            return Encoding.UTF8.GetBytes(message);
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <param name="aes">The aes.</param>
        /// <returns>
        /// The framed, encrypted message bytes.
        /// </returns>
        public byte[] GetMessage(Aes aes)
        {
            // The flag is set before encryption runs, so it stays true even if Encrypt throws.
            _isEncrypted = true;

            LoadDocument();
            var encrypted = aes.Encrypt(_xmlDoc.OuterXml);

            // Same framing as the plain form, but with crypt.mode 2 and the length taken from the
            // encrypted text.
            var message = $"<Net2><header comp.id=\"0\" byte.length=\"{encrypted.Length + 21}\" crypt.mode=\"2\"/>{encrypted}</Net2>";


            // Convert message to a byte array.
            return Encoding.UTF8.GetBytes(message);
        }

        /// <summary>
        /// Xmls the string.
        /// </summary>
        /// <returns>The XML text.</returns>
        public string XmlString()
        {
            LoadDocument();
            return _xmlDoc.OuterXml;
        }

        /// <summary>
        /// Xmls the document.
        /// </summary>
        /// <returns>The XML document.</returns>
        public XmlDocument XmlDocument()
        {
            LoadDocument();
            return _xmlDoc;
        }

        #region Private methods

        /// <summary>
        /// Loads the document.
        /// </summary>
        private void LoadDocument()
        {
            // The document is parsed on first use and the bytes are discarded, keeping a single
            // source of truth. Parsing fails with an exception on malformed XML.
            if (_xmlDoc == null)
            {
                _xmlDoc = new XmlDocument();
                _xmlDoc.LoadXml(Encoding.UTF8.GetString(_bytes));
                _bytes = null;
            }
        }
        #endregion

        #region Variables
        private const string XML_TEMPLATE = "<?xml version=\"1.0\"?><Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" xmlns:dt=\"urn:schemas-microsoft-com:datatypes\"></Net2>";

        private XmlDocument _xmlDoc;
        private byte[] _bytes;


        private bool _isEncrypted = false;

        /// <summary>
        /// Gets/sets a value indicating whether this instance is encrypted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is encrypted; otherwise, <c>false</c>.
        /// </value>
        public bool IsEncrypted
        {
            get
            {
                return _isEncrypted;
            }
            set
            {
                _isEncrypted = value;
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

    }
}
