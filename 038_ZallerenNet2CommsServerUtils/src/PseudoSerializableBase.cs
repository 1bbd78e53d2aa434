/*
 * Gives derived notification classes a minimal way to write tagged values into a StringBuilder,
 * with tag delimiters taken from Net2CommsHelper.
 */
using System.Linq;
using System.Text;
namespace Zalleren.Net2.CommsServerUtils
{
	//Pseudo serializable base class which provides serialization functions to child classes  
	public abstract class PseudoSerializableBase
	{
		internal string OpenTag(string tag) 
		{
			return (Net2CommsHelper.TAG_START + tag + Net2CommsHelper.TAG_END);
		}

		internal string CloseTag(string tag)
		{
			return (Net2CommsHelper.TAG_CLOSER_START + tag + Net2CommsHelper.TAG_END);
		}

		/// <summary>
		/// Writes the open tag, the value as given and the close tag in that order; a null value
		/// throws NullReferenceException.
		/// </summary>
		internal void AppendValue(StringBuilder xmlStr, string tag, string value)
		{
			xmlStr.Append(OpenTag(tag)); 
			xmlStr.Append(value.ToString());
			xmlStr.Append(CloseTag(tag));
		}
	}
}
