/*
 * Logs a VideoView in against a management server that holds one enabled camera. It then checks
 * that live video points the image viewer tile at that camera, on the host it logged in to.
 */
using System;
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
            // The SDK stand-in's management server offers one enabled camera.
            var id = Guid.NewGuid();
            var group = new CameraGroup();
            group.CameraFolder.Cameras.Add(new VideoOS.Platform.ConfigurationItems.Camera(id.ToString(), "Gate", true));
            ManagementServer.StandInCameraGroups.Add(group);

            var view = new VideoView();
            view.Login("127.0.0.1", 80, "admin", "pw", (int)AuthenticationType.NonWindows);
            Assert.True(view.IsConnected);

            view.ShowVideoLive(id.ToString());

            // Find searches every nested child, and [0] throws if no control named axImageViewer
            // exists.
            var tile = (ImageViewerControl)view.Controls.Find("axImageViewer", true)[0];
            Assert.Equal(id, tile.CameraFQID.ObjectId);
            Assert.Equal("127.0.0.1", tile.CameraFQID.ServerId.ServerHostname);
        }
    }
}
