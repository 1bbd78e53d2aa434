/*
 * Gives derived classes helpers that build tagged text by hand, for example tag "Id" with value
 * "7" appends <Id>7</Id> to the builder.
 */
using System.Linq;
using System.Text;

namespace Zalleren.Net2.CommsServer
{
    public abstract class PseudoSerializableBase
    {
        internal string OpenTag(string tag)
        {
            return "<" + tag + ">";
        }

        internal string CloseTag(string tag)
        {
            return "</" + tag + ">";
        }
        
        internal void AppendValue(StringBuilder xmlStr, string tag, string value)
        {
            xmlStr.Append(this.OpenTag(tag));
            // The value is appended as it is, with no escaping, and a null value throws when
            // ToString is called.
            xmlStr.Append(value.ToString());
            xmlStr.Append(this.CloseTag(tag));
        }
    }
}
