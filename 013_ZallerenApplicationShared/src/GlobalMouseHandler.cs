/*
 * Watches the Windows message stream for one message id and raises a shared static event only when
 * the cursor's screen position has changed since the last such message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalleren.ApplicationShared {
    public class GlobalMouseHandler : IMessageFilter {
        private Point previousMousePosition;

        /// <summary>
        /// The empty default handler keeps the event non-null, so it can be invoked without a null
        /// check.
        /// </summary>
        public static event EventHandler<MouseEventArgs> MouseMovedEvent = delegate {

        };

        public bool PreFilterMessage(ref Message m) {
            if (m.Msg == 0x200) {
                var mousePosition = Control.MousePosition;
                if (previousMousePosition != mousePosition) {
                    previousMousePosition = mousePosition;
                    // Coordinates come from the screen-based Control.MousePosition, not from the
                    // message itself.
                    MouseMovedEvent(this, new MouseEventArgs(MouseButtons.None, 0, mousePosition.X, mousePosition.Y, 0));
                }
            }
            return false;
        }
    }
}
