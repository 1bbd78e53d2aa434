/*
 * Event arguments carrying an XmlDocument, fixed at construction because its setter is private.
 */
using System;
using System.Xml;

namespace Zalleren.Net2.TriggersActions
{
    public class RunActionEventArgs : EventArgs
    {
        public XmlDocument xmldoc { get; private set; }

        public RunActionEventArgs(XmlDocument xml)
        {
            xmldoc = xml;
        }
    }
}
