using System.Xml;

namespace Zalleren.Cryptography
{
	/// <summary>
	/// Element paths ("Root/Child") in an XmlDocument, as RSA reads and writes its public key document.
	/// Each segment names the first child element of that name, as in the XmlFunctions of parts 025 and 055.
	/// </summary>
	public static class XmlFunctions
	{
		public static string GetValue(XmlDocument xmlDoc, string path)
		{
			XmlNode node = xmlDoc;

			foreach (string p in path.Split('/'))
			{
				node = node?[p];
			}

			return node?.InnerText;
		}

		public static XmlNode SetValue(XmlDocument xmlDoc, string path, string value)
		{
			XmlNode node = xmlDoc;

			foreach (string p in path.Split('/'))
			{
				node = node[p] ?? node.AppendChild(xmlDoc.CreateElement(p));
			}

			node.InnerText = value;
			return node;
		}
	}
}
