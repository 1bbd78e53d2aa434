/*
 * Drives GlobalMouseHandler.PreFilterMessage with synthetic window messages and records what its
 * static MouseMovedEvent reports. The real system pointer is moved with Cursor.Position between
 * calls.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using Zalleren.ApplicationShared;

namespace Zalleren.ApplicationShared.Tests
{
    public class LastActivityTests
    {
        /// <summary>
        /// Standard Windows message ids for mouse move and key down.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x200;
        private const int WM_KEYDOWN = 0x100;

        /// <summary>
        /// Subscribes for this one call only and removes the handler in finally, so the static
        /// event keeps no handlers from earlier tests.
        /// </summary>
        private static List<Point> Filter(GlobalMouseHandler handler, int msg, out bool swallowed)
        {
            var seen = new List<Point>();
            System.EventHandler<MouseEventArgs> record = (s, e) => seen.Add(e.Location);
            GlobalMouseHandler.MouseMovedEvent += record;
            try
            {
                // The message carries zero parameters, so the reported location has to come from
                // the cursor position and not from the message.
                var m = Message.Create(System.IntPtr.Zero, msg, System.IntPtr.Zero, System.IntPtr.Zero);
                swallowed = handler.PreFilterMessage(ref m);
            }
            finally
            {
                GlobalMouseHandler.MouseMovedEvent -= record;
            }
            return seen;
        }

        [Fact]
        public void MouseMoveIsReportedOnlyWhenThePointerHasMoved()
        {
            var handler = new GlobalMouseHandler();
            Cursor.Position = new Point(10, 10);

            // The first move reports the pointer, and the message is not swallowed, so the form
            // still receives it.
            Assert.Equal(new[] { new Point(10, 10) }, Filter(handler, WM_MOUSEMOVE, out var swallowed));
            Assert.False(swallowed);
            // The position has not changed since the last report, so no event is raised, even for
            // a move message.
            Assert.Empty(Filter(handler, WM_MOUSEMOVE, out _));

            Cursor.Position = new Point(20, 15);
            Assert.Equal(new[] { new Point(20, 15) }, Filter(handler, WM_MOUSEMOVE, out _));
        }

        [Fact]
        public void OtherMessagesPassOnWithoutActivity()
        {
            var handler = new GlobalMouseHandler();
            Cursor.Position = new Point(30, 30);

            // A key-down message raises no move event and is passed on.
            Assert.Empty(Filter(handler, WM_KEYDOWN, out var swallowed));
            Assert.False(swallowed);
        }
    }
}
