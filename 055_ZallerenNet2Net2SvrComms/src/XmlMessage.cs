using System;
using log4net;
using System.Reflection;
using System.Text;
using System.Xml;
using Zalleren.Net2.Comms.Encryption;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// An XML message that can be passed around between the applications
    /// </summary>
    public class XmlMessage
    {
        /// <summary>
        /// Every message built from scratch starts from this empty Net2 root with these two
        /// namespace declarations.
        /// </summary>
        private const string XML_TEMPLATE = "<?xml version=\"1.0\"?>" +
            "<Net2 xmlns=\"urn:schemas-microsoft-com:xml-data\" xmlns:dt=\"urn:schemas-microsoft-com:datatypes\"></Net2>";
        private XmlDocument _xmlDoc;
        private byte[] _bytes;
        private bool _isEncrypted;

        /// <summary>
        /// Create the request
        /// </summary>
        public XmlMessage()
        {
            _xmlDoc = new XmlDocument();
            _xmlDoc.LoadXml(XML_TEMPLATE);
            SetValue("", "");
            SetValue("", "");
        }

        /// <summary>
        /// Create the message based on the bytes in the XML message
        /// </summary>
        /// <param name="xml"></param>
        public XmlMessage(string xml)
        {
            // Parsing is put off until the first read or write, so malformed XML raises
            // XmlException there and not here.
            _bytes = Encoding.UTF8.GetBytes(xml);
            _xmlDoc = null;
        }

        /// <summary>
        /// Create the message based on the bytes in the XML message
        /// </summary>
        /// <param name="bytes"></param>
        public XmlMessage(byte[] bytes)
        {
            _bytes = bytes;
            _xmlDoc = null;
        }

        #region Building the message

        /// <summary>
        /// Set a value using the path to set it
        /// </summary>
        /// <param name="path">The path in the format of odbc:controller/data</param>
        /// <param name="value">The string value to set</param>
        /// <returns>The created node</returns>
        public XmlNode SetValue(string path, string value)
        {
            // Parses any pending bytes first, so a message received as bytes can still be added
            // to.
            LoadDocument();
            return XmlFunctions.SetValue(ref _xmlDoc, path, value);
        }

        /// <summary>
        /// Set a value using the path to set it
        /// </summary>
        /// <param name="path">The path in the format of odbc:controller/data</param>
        /// <param name="bytes">The byte array value to set - will be converted to a base64 string</param>
        /// <returns>The created node</returns>
        /// <remarks>Messages formed this way cannot be encrypted</remarks>
        public XmlNode SetValue(string path, byte[] bytes)
        {
            // Like the string overload, this parses any pending bytes first.
            LoadDocument();
            return XmlFunctions.SetValue(ref _xmlDoc, path, bytes);
        }
        #endregion
        #region Reading the message back
        /// <summary>
        /// Get the function code that tells me what type of route this has come from
        /// </summary>
        public string FunctionCode
        {
            get
            {
                LoadDocument();
                return XmlFunctions.ReadValue(_xmlDoc, "odbc:controller/odbc:code");
            }
        }

        /// <summary>
        /// Get a string value with a path
        /// </summary>
        /// <param name="path">the path - like /data/route/reply</param>
        public string GetValue(string path)
        {
            return GetValue(path, null);
        }

        /// <summary>
        /// Get a string value with a path
        /// </summary>
        /// <param name="path">the path - like /data/route/reply</param>
        /// <param name="defaultValue">The default value if no such node</param>
        public string GetValue(string path, string defaultValue)
        {
            LoadDocument();
            return XmlFunctions.ReadValue(_xmlDoc, path, defaultValue);
        }

        /// <summary>
        /// Get a string value with a path, return false if nothing, non-blank or zero as true :)
        /// </summary>
        /// <param name="path">the path - like /data/route/reply</param>
        public bool GetBoolValue(string path)
        {
            LoadDocument();
            string data = XmlFunctions.ReadValue(_xmlDoc, path);
            if (data == null)
                return false;

            // "false" and "0" only match exactly, and "f", "no" and "n" match in any case.
            // Anything else, including "FALSE" or an empty string, counts as true. A missing node
            // gives false.
            return !(data == "false" || data.ToLower() == "f" || data.ToLower() == "no" || data.ToLower() == "n" || data == "0");
        }

        /// <summary>
        /// Get an int value with a path
        /// </summary>
        /// <param name="path">the path - like /data/route/reply</param>
        /// <param name="defaultValue"></param>
        public int GetIntValue(string path, int defaultValue = -1)
        {
            LoadDocument();
            string stringValue = XmlFunctions.ReadValue(_xmlDoc, path);
            if (stringValue == null)
                return defaultValue;

            // Non-numeric or out-of-range text falls back to defaultValue, which is -1 unless
            // given.
            return int.TryParse(stringValue, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Get a date/time value with a path
        /// </summary>
        /// <param name="path">the path - like /data/route/reply</param>
        /// <param name="defaultValue"></param>
        public DateTime? GetDateTimeValue(string path, DateTime? defaultValue = null)
        {
            LoadDocument();
            string stringValue = XmlFunctions.ReadValue(_xmlDoc, path);
            if (stringValue == null)
                return defaultValue;

            // DateTime.TryParse uses the current culture, so the same text can parse differently
            // on machines with other regional settings.
            return DateTime.TryParse(stringValue, out DateTime value)
                ? value
                : defaultValue;
        }
        #endregion
        #region Sending and receiving formatted messages between components
        /// <summary>
        /// Get a messageformed to be sent between hardware and software
        /// </summary>
        /// <returns>The form of the message</returns>
        public byte[] GetMessage()
        {
            // Bytes still held mean the document was never loaded, so they are sent unchanged.
            // Otherwise the document is serialised and dropped, and a later read parses it again.
            if (_bytes == null)
            {
                _bytes = Encoding.UTF8.GetBytes(_xmlDoc.OuterXml);
                _xmlDoc = null;
            }

            string message = Convert.ToBase64String(_bytes);
            // Frame is "<base64 length + 19>,2,<base64>". Six payload bytes give 8 base64
            // characters, which makes "27,2," followed by those 8 characters.
            message = $"{message.Length + 19},2,{message}";

            return Encoding.UTF8.GetBytes(message);
        }

        /// <summary>
        /// Get a message formed to be sent between hardware and software
        /// </summary>
        /// <param name="aes">the persistent Aes object - the key will be resent if required</param>
        /// <returns></returns>
        public byte[] GetMessage(Aes aes)
        {
            string newMessage, encrypted;
            // Marks the message as encrypted as a side effect of framing it this way.
            _isEncrypted = true;
            // Loads the document first, since a message built from bytes or already framed by
            // GetMessage() no longer holds one.
            LoadDocument();
            encrypted = aes.Encrypt(_xmlDoc.OuterXml);
            // Same "<length + 19>,2," header as the plain form, but the length counted is that of
            // the encrypted string.
            newMessage = $"{encrypted.Length + 19},2,{encrypted}";
            return Encoding.UTF8.GetBytes(newMessage);
        }
        #endregion
        /// <summary>
        /// Get the xml string for the message
        /// </summary>
        /// <returns></returns>
        public string XmlString()
        {
            LoadDocument();
            return _xmlDoc.OuterXml;
        }

        /// <summary>
        /// Get the xml document for the message
        /// </summary>
        /// <returns></returns>
        public XmlDocument XmlDocument()
        {
            LoadDocument();
            return _xmlDoc;
        }
        private void LoadDocument()
        {
            if (_xmlDoc == null)
            {
                _xmlDoc = new XmlDocument();
                // Bytes are decoded as UTF-8. After this, only the document is held. GetMessage()
                // switches back, so at most one form is kept at a time.
                _xmlDoc.LoadXml(Encoding.UTF8.GetString(_bytes));
                // We don't need the bytes any more - its duplicating data!
                _bytes = null;
            }
        }

        #region Settable properties
        /// <summary>
        /// Is this message encrypted?
        /// </summary>
        public bool IsEncrypted {
            // Only GetMessage(Aes) sets this internally. Otherwise it holds whatever a caller
            // assigns.
            set => _isEncrypted = value;
            get => _isEncrypted;
        }
        #endregion

        #region logging

        /// <summary>
        /// Used for logging things.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
