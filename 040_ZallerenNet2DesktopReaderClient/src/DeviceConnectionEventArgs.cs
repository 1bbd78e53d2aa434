/*
 * Payload for the subscriber's device connection EventHandler: it carries the reader serial
 * number, and true when the reader was connected or false when it was disconnected. The shown code
 * sets both values only in the constructor, and the private setters keep outside code from
 * changing them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.DesktopReaderClient
{
    [ComVisible(false)]
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1013:ClosingGenericBracketsMustBeSpacedCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    public class DeviceConnectionEventArgs : EventArgs
    {
        #region Properties

        public int SerialNo { get; private set; }

        public Boolean ReaderWasConnected { get; private set; }

        #endregion

        #region Constructors

        public DeviceConnectionEventArgs(int sNo, Boolean dvcCt)
        {
            SerialNo = sNo;
            ReaderWasConnected = dvcCt;
        }
        #endregion
    }
}
