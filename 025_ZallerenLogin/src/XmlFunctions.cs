/*
 * Reads and writes element values addressed by slash-separated child-element names, walking the
 * tree one step at a time rather than evaluating XPath. StartNode picks where each walk begins.
 * GetNode and GetElement follow existing elements only, while SetValue creates any missing ones
 * and mutates and returns the same document it was given. Written values that parse as markup are
 * inserted as nodes, and others as text.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Zalleren.Login
{
    public class XmlFunctions
    {
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static System.Xml.XmlElement GetElement(System.Xml.XmlDocument xmlDoc, string path)
        {
            return (System.Xml.XmlElement)GetNode(xmlDoc, path);
        }

        public static System.Xml.XmlNode GetNode(System.Xml.XmlDocument xmlDoc, string path)
        {
            var node = xmlDoc as System.Xml.XmlNode;
            if (node == null)
                return null;
            node = StartNode(xmlDoc, path);
            // Each segment picks the first child element with that name, and any missing step ends
            // the walk with null. For "action" under root "Net2", the walk starts at Net2 and
            // returns its first "action" child.
            foreach (var childElementName in path.Split('/'))
            {
                if (node == null)
                    return null;
                if (node[childElementName] == null)
                    return null;
                node = node[childElementName];
            }
            return node;
        }
        public static string ReadValue(System.Xml.XmlDocument xmlDoc, string path)
        {
            return ReadValue(xmlDoc, path, null);
        }

        public static string ReadValue(System.Xml.XmlDocument xmlDoc, string path, string defaultValue)
        {
            var elment = GetElement(xmlDoc, path);
            if (elment == null)
                return defaultValue;
            // A "type" attribute takes precedence over the text, so <Mode type="x">y</Mode> reads
            // as "x".
            if (elment.HasAttribute("type"))
            {
                return elment.Attributes["type"].Value;
            }
            return elment.InnerText;
        }


        public static System.Xml.XmlAttributeCollection GetAttributes(System.Xml.XmlDocument xmlDoc, string path)
        {
            var elment = GetElement(xmlDoc, path);
            if (elment != null && elment.HasAttributes)
            {
                return elment.Attributes;
            }
            // Null covers both a missing element and one without attributes.
            return null;
        }
        public static string EscapeControlCharacters(string xml)
        {
            // For example, "[[CONTROL_PREFIX]]10;" becomes "&#10;".
            return xml.Replace("[[CONTROL_PREFIX]]", "&#");
        }
        public static string ReadValue(System.Xml.XmlElement element)
        {
            if (element != null)
                return element.InnerText;
            // Unlike the path overloads, a missing element reads as an empty string rather than
            // null.
            return string.Empty;
        }

        public static System.Xml.XmlDocument SetValue(System.Xml.XmlDocument xmlDoc, string path, string value)
        {
            var node = xmlDoc as System.Xml.XmlNode;
            if (node == null)
                return null;
            node = StartNode(xmlDoc, path);
            foreach (var childElementName in path.Split('/'))
            {
                // Missing steps are created as they are met, so writing "Data/Key" where Data is
                // absent appends <Data><Key/></Data>. AppendChild returns the new element, which
                // becomes the next parent.
                if (node[childElementName] == null)
                {
                    node = node.AppendChild(xmlDoc.CreateElement(childElementName));
                }
                else
                {
                    node = node[childElementName];
                }
            }

            // Markup is appended after whatever the element already holds, while plain text
            // replaces its whole content, child elements included.
            if (IsXmlFragment(value))
            {
                var docFragment = xmlDoc.CreateDocumentFragment();
                docFragment.InnerXml = value;
                node.AppendChild(docFragment);
            }
            else
            {
                node.InnerText = value;
            }

            return xmlDoc;
        }

        /// <summary>
        /// A path may name the root ("Net2/Data/MachineAffinity") or start below it ("action"), as
        /// the callers' messages do; a document holds one root, so the latter is read and written
        /// under it.
        /// </summary>
        private static System.Xml.XmlNode StartNode(System.Xml.XmlDocument xmlDoc, string path)
        {
            // With no root yet, the document itself is the start, so the first segment written
            // becomes the root element.
            if (xmlDoc.DocumentElement != null && xmlDoc[path.Split('/')[0]] == null)
                return xmlDoc.DocumentElement;
            return xmlDoc;
        }

        private static bool IsXmlFragment(string data)
        {
            // Empty or whitespace values are written as text.
            if (string.IsNullOrWhiteSpace(data))
                return false;

            try
            {
                XmlReaderSettings readSettings = new XmlReaderSettings();
                // Fragment level accepts several top-level nodes and bare text, which a full
                // document would reject.
                readSettings.ConformanceLevel = ConformanceLevel.Fragment;
                readSettings.IgnoreComments = true;
                readSettings.IgnoreWhitespace = true;
                using (StringReader sreader = new StringReader(data))
                {
                    using (XmlReader xreader = XmlReader.Create(sreader,
                                 readSettings))
                    {
                        // Every node is read, so text that turns into broken markup further on
                        // (an encoded "<") is caught below; plain text counts as a node here.
                        bool anyNode = false;
                        while (xreader.Read())
                        {
                            anyNode = true;
                        }
                        return anyNode;
                    }
                }
            }
            catch (System.Xml.XmlException)
            {
                // Malformed input such as "a < b" lands here and is then written as text, which
                // escapes it.
                return false;
            }

            return false;
        }
    }
}
