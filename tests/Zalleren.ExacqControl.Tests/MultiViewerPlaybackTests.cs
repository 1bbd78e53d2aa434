using System;
using System.Reflection;
using System.Windows.Forms;
using Zalleren.DVR;
using Xunit;

namespace Zalleren.ExacqControl.Tests
{
    public class MultiViewerPlaybackTests
    {
        [Fact]
        public void After_play_a_displayed_frame_moves_the_playback_time()
        {
            var viewer = new MultiViewer();
            var play = viewer.Controls.Find("_playForwardPictureBox", true)[0];
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(play, new object[] { EventArgs.Empty });

            // The recorder (the evAPI stand-in here) reports a frame on display.
            ExacqApi.NewInfoCallback((int)TagParamType.EvapiDisplay, 1, IntPtr.Zero, 0);

            Assert.NotEqual(string.Empty, viewer.Controls.Find("lblDisplayDateTime", true)[0].Text);
        }
    }
}
