/*
 * Reads and writes values in an XmlDocument by XPath expression. Reads query the document directly
 * and fall back to supplied defaults. SetValue goes through LINQ to XML, using the two converters
 * below, and returns a new document.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Zalleren.Login
{
    static class XmlFunctions
    {

        public static bool ReadBooleanValue(XmlDocument xmlDoc, string path, bool defaultIfError)
        {
            // The default's own string form ("True" or "False") is the fallback, so a missing node
            // parses back to defaultIfError; text that is present but not a boolean also yields
            // it.
            string raw = XmlFunctions.ReadValue(xmlDoc, path, defaultIfError.ToString());

            bool result;
            if (bool.TryParse(raw, out result))
                return result;
            else
                return defaultIfError;
        }

        public static string ReadValue(XmlDocument xmlDoc, string path)
        {
            // Only the first node the expression matches is read; null means no match, which the
            // overload below replaces with its default.
            XmlNode node = xmlDoc.SelectSingleNode(path);
            if (node != null)
                return node.InnerText;
            return null;
        }

        public static string ReadValue(XmlDocument xmlDoc, string path, string defaultValue)
        {
            string val = ReadValue(xmlDoc, path);
            if (val == null)
                return defaultValue;

            return val;
        }



        public static XmlDocument SetValue(XmlDocument xmlDoc, string path, string value)
        {
            if (value == null)
                value = "";

            // The input is reparsed from its markup, so the caller's document is left unchanged
            // and the returned document is a separate copy holding the change.
            var x = XDocument.Parse(xmlDoc.OuterXml).XPathSelectElement(path);
            x.SetValue(value);
            XmlDocument doc2 = ToXmlDocument(x.Document);
            return doc2;
        }

        public static XmlDocument ToXmlDocument(XDocument xDocument)
        {
            XmlDocument xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // Skips leading non-content nodes so the load begins at the root element.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }
    }
}
