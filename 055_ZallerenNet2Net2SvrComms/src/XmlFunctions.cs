using System;
using System.Reflection;
using System.Xml.Linq;
using System.Xml;
using log4net;

namespace Zalleren.Net2.Net2SvrComms
{
    public class XmlFunctions
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Public Methods
        /// <summary>
        /// Read the object at the specified path and return it as an XML element
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <returns></returns>
        public static XmlElement GetElement(XmlDocument xmlDoc, string  path)
        {
            if (!path.StartsWith(XmlConsts.Delimiter))
            {
                path = XmlConsts.Delimiter + path;
            }

            // The result of a missing path is null, and null passes through the cast.
            return (XmlElement)GetNode(xmlDoc, path);
        }

        /// <summary>
        /// Read the object at the specified path and return it as an XML node
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <returns></returns>
        public static XmlNode GetNode(XmlDocument xmlDoc, string path)
        {
            if (!path.StartsWith(XmlConsts.Delimiter))
                path = XmlConsts.Delimiter + path;

            XmlNode node = xmlDoc;

            if (node == null)
                return null;

            string[] segments = path.Split(XmlConsts.Delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            node = StartNode(xmlDoc, segments);
            // Every character of Delimiter acts as a separator. Each segment must name a child
            // element, and the first missing one makes the result null.
            foreach (string p in segments)
            {
                if (node == null || null == node[p])
                {
                    return null;
                }
                // The indexer follows only the first child with that name, so repeated sibling
                // elements after the first cannot be reached by path.
                node = node[p];
            }
            return node;
        }

        /// <summary>
        /// Read the object at the specified path.
        /// Will return an empty string if the object is not found.
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <returns></returns>
        public static string ReadValue(XmlDocument xmlDoc, string path)
        {
            if (!path.StartsWith(XmlConsts.Delimiter))
            {
                path = XmlConsts.Delimiter + path;
            }

            // A missing element gives null here, because the default passed on is null.
            return ReadValue(xmlDoc, path, null);
        }

        /// <summary>
        /// Read the object at the specified path.
        /// Will return a default string if the object is not found.
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <param name="defaultValue">The default value to return if no value is found, null if not specified.</param>
        /// <returns></returns>
        public static string ReadValue(XmlDocument xmlDoc, string path, string defaultValue)
        {
            if (!path.StartsWith(XmlConsts.Delimiter))
            {
                path = XmlConsts.Delimiter + path;
            }

            XmlElement element = GetElement(xmlDoc, path);

            if (element != null)
            {
                // A "value" attribute takes precedence over the element's inner text.
                string value = element.HasAttribute("value") ? element.Attributes["value"].Value : element.InnerText;

                // This part is messed up.  It seems if you echo back a value from the reader, that has type=base64Binary set,
                // the whole message gets treated as Base64.
                //
                if (element.HasAttribute("type") && (element.Attributes["type"].Value == XmlConsts.TypeBase64Binary))
                {
                    // Throws FormatException if the text is not valid base64.
                    byte[] byteValue = Convert.FromBase64String(value);
                    // ASCII decoding turns every byte above 127 into '?'.
                    value = System.Text.Encoding.ASCII.GetString(byteValue);
                }

                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Get the attributes at the specified path
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path</param>
        /// <returns></returns>
        public static XmlAttributeCollection GetAttributes(XmlDocument xmlDoc, string path)
        {
            if (!path.StartsWith(XmlConsts.Delimiter))
            {
                path = XmlConsts.Delimiter + path;
            }

            XmlElement element = GetElement(xmlDoc, path);
            // Precondition: an element must exist at path. Returns null rather than an empty
            // collection when it has no attributes.
            if (element.HasAttributes)
            {
                return element.Attributes;
            }
            return null;
        }

        /// <summary>
        /// Encode control characters
        /// </summary>
        /// <param name="xml">XML Document</param>
        /// <returns></returns>
        public static string EscapeControlCharacters(string xml)
        {
            // Only CR LF pairs are encoded, so a lone CR or LF is left as it is. For example,
            // "a\r\nb" becomes "a&#13;&#10;b".
            return xml.Replace("\r\n", "&#13;&#10;");
        }

        /// <summary>
        /// Read the value of the specified element
        /// </summary>
        /// <param name="element">XML element</param>
        /// <returns></returns>
        public static string ReadValue(XmlElement element)
        {
            if (element == null)
                return String.Empty;
            return element.InnerText;
        }

        /// <summary>
        /// Set the value of the field at the specified path in the data set.
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <param name="value">Value to be written</param>
        /// <returns></returns>
        public static XmlNode SetValue(ref XmlDocument xmlDoc, string path, string value)
        {
            int found = 0;

            // Create path if it doesn't exist.
            XmlNode node = xmlDoc;

            if (node == null)
                return null;

            if (!path.StartsWith(XmlConsts.Delimiter))
                path = XmlConsts.Delimiter + path;

            string[] segments = path.Split(XmlConsts.Delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            node = StartNode(xmlDoc, segments);
            // Missing segments are created as new child elements, and existing ones are reused
            // (first match only).
            foreach (string p in segments)
            {
                if (null == node[p])
                {
                    node = node.AppendChild(xmlDoc.CreateElement(p));
                }
                else
                {
                    node = node[p];
                }
                // The value is written only at the last segment. For a path that splits into 3
                // segments, it goes on the third.
                if (++found == segments.Length)
                {
                    // Markup is appended after any existing children, while plain text set through
                    // InnerText replaces them all.
                    if (IsXmlFragment(value))
                    {
                        var fragment = xmlDoc.CreateDocumentFragment();
                        fragment.InnerXml = value;
                        node.AppendChild(fragment);
                    }
                    else
                    {
                        // Text set this way is escaped, so angle brackets in a non-fragment value
                        // are stored literally.
                        node.InnerText = value;
                    }
                }
            }

            return node;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Set the value of the field at the specified path in the data set.
        /// Treat value as base64Binary.
        /// </summary>
        /// <param name="xmlDoc">XML Document</param>
        /// <param name="path">XML object path, eg. ('GetAlarmReport/AlarmEventList/EventTransactionDateTime')</param>
        /// <param name="bytes">Value to be written</param>
        /// <returns></returns>
        public static XmlNode SetValue(ref XmlDocument xmlDoc, string path, byte[] bytes)
        {
            // Create path if it doesn't exist.
            XmlNode node = xmlDoc;

            if (node == null)
                return null;

            if (!path.StartsWith(XmlConsts.Delimiter))
                path = XmlConsts.Delimiter + path;

            string[] segments = path.Split(XmlConsts.Delimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            node = StartNode(xmlDoc, segments);
            foreach (string p in segments)
            {
                if (null == node[p])
                {
                    node = node.AppendChild(xmlDoc.CreateElement(p));
                }
                else
                {
                    node = node[p];
                }
            }

            // The type attribute is looked up before writing so an existing one is reused and only
            // its value is replaced.
            XmlAttribute typeAttribute = node.Attributes[XmlConsts.Type];
            // Setting InnerText replaces child content but leaves the element's attributes in
            // place.
            node.InnerText = Convert.ToBase64String(bytes);
            if (typeAttribute == null)
            {
                typeAttribute = node.OwnerDocument.CreateAttribute(XmlConsts.Type, XmlConsts.Type,
                                                        XmlConsts.XsdNamespace);
                node.Attributes.Append(typeAttribute);
            }
            typeAttribute.Value = XmlConsts.TypeBase64Binary;
            return node;
        }

        /// <summary>
        /// A path may name the root ("Net2/Data/MachineAffinity") or start below it ("messageType"),
        /// as the client's messages do (part 025 reads and writes them the same way); a document
        /// holds one root, so the latter is read and written under it.
        /// </summary>
        private static XmlNode StartNode(XmlDocument xmlDoc, string[] segments)
        {
            if (xmlDoc.DocumentElement != null && segments.Length > 0 && xmlDoc[segments[0]] == null)
                return xmlDoc.DocumentElement;
            return xmlDoc;
        }

        /// <summary>
        /// True only when the data parses as a single XML element that is not self-closing. For
        /// example, "&lt;a&gt;x&lt;/a&gt;" is true, but "&lt;a/&gt;", two root elements, or
        /// "&lt;a&gt;x&lt;/a&gt; " with trailing whitespace are false.
        /// </summary>
        private static bool IsXmlFragment(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                var trimmedData = data.TrimStart();
                if (!string.IsNullOrEmpty(trimmedData))
                {
                    if (trimmedData.StartsWith("<") && trimmedData.EndsWith(">"))
                    {
                        try
                        {
                            var element = XElement.Parse(data);

                            if (!element.IsEmpty)
                            {
                                return true;
                            }
                        }
                        catch (FormatException)
                        {
                        }
                        catch (XmlException)
                        {
                        }
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
