using System;
using log4net;

namespace Zalleren.Net2.Net2SvrComms
{
    /// <summary>
    /// Class to carry round Xml messages
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Create the message
        /// </summary>
        /// <param name="message"></param>
        public MessageEventArgs(XmlMessage message)
        {
            // The message is held by reference, so every handler sees and can change the same
            // XmlMessage.
            Message = message;
        }

        #region Settable properties
        /// <summary>
        /// The message received
        /// </summary>
        public XmlMessage Message { get; private set; }
        #endregion
    }
}
