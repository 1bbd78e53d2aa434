using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK.Config;
using Xunit;

namespace Zalleren.MilestoneControl.Tests
{
    public class VideoViewTests
    {
        [Fact]
        public void Live_video_connects_each_tile_to_its_camera()
        {
            var id = Guid.NewGuid();
            VideoView view = LoggedInViewWithCamera(id);
            Assert.True(view.IsConnected);

            view.ShowVideoLive(id.ToString());

            var tile = (ImageViewerControl)view.Controls.Find("axImageViewer", true)[0];
            Assert.Equal(id, tile.CameraFQID.ObjectId);
            Assert.Equal("127.0.0.1", tile.CameraFQID.ServerId.ServerHostname);
        }

        [Fact]
        public void Playback_after_live_connects_the_views_in_playback_mode()
        {
            var id = Guid.NewGuid();
            VideoView view = LoggedInViewWithCamera(id);
            view.ShowVideoLive(id.ToString());
            view.ShowVideoPlayback(id.ToString(), new DateTime(2024, 5, 1, 8, 30, 0));

            var tile = (ImageViewerControl)view.Controls.Find("axImageViewer", true)[0];
            Assert.Contains(VideoOS.Platform.EnvironmentManager.Instance.SentMessages, m => m.Value == tile.PlaybackControllerFQID
                && m.Key.MessageId == VideoOS.Platform.Messaging.MessageId.System.ModeChangeCommand
                && (VideoOS.Platform.Mode)m.Key.Data == VideoOS.Platform.Mode.ClientPlayback);
            Assert.False(tile.EnableVisibleLiveIndicator);
        }

        [Fact]
        public void A_clicked_tile_stays_the_only_selected_one_when_the_grid_redraws()
        {
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();
            var group = new CameraGroup();
            group.CameraFolder.Cameras.Add(new VideoOS.Platform.ConfigurationItems.Camera(first.ToString(), "Gate", true));
            group.CameraFolder.Cameras.Add(new VideoOS.Platform.ConfigurationItems.Camera(second.ToString(), "Yard", true));
            ManagementServer.StandInCameraGroups.Add(group);

            var view = new VideoView();
            view.Login("127.0.0.1", 80, "admin", "pw", (int)AuthenticationType.NonWindows);
            view.ShowVideoLive(first + " " + second);

            // A click on the second tile selects it; a resize then redraws the grid.
            var tiles = view.Controls.Find("axImageViewer", true);
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tiles[1], new object[] { EventArgs.Empty });
            view.Size = new Size(400, 300);

            var selected = tiles.Select(t => t.Parent)
                .Where(v => (bool)v.GetType().GetProperty("IsSelected").GetValue(v)).ToList();
            Assert.Equal(new[] { tiles[1].Parent }, selected);
        }

        // The SDK stand-in's management server offers one enabled camera, and the view logs in to it.
        private static VideoView LoggedInViewWithCamera(Guid id)
        {
            var group = new CameraGroup();
            group.CameraFolder.Cameras.Add(new VideoOS.Platform.ConfigurationItems.Camera(id.ToString(), "Gate", true));
            ManagementServer.StandInCameraGroups.Add(group);

            var view = new VideoView();
            view.Login("127.0.0.1", 80, "admin", "pw", (int)AuthenticationType.NonWindows);
            return view;
        }
    }
}
