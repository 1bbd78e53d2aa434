// Stand-in for the Milestone XProtect MIP SDK (VideoOS.Platform.Client and .Messaging): the image
// viewer control, a plain panel that shows no video, and the playback messages.
using System;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public class RecordedImageReceivedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class ConnectResponseEventEventArgs : EventArgs
    {
        public int ConnectionGranted { get; set; }
    }

    public delegate void RecordedImageReceivedHandler(object sender, RecordedImageReceivedEventArgs e);

    public delegate void ConnectResponseEventHandler(object sender, ConnectResponseEventEventArgs e);

    public class ImageViewerControl : UserControl
    {
        public event ConnectResponseEventHandler ConnectResponseEvent;
        /// <summary>
        /// This event is never raised in this stub, whereas the MIP control raises it as recorded
        /// images are displayed.
        /// </summary>
        public event RecordedImageReceivedHandler RecordedImageReceivedEvent;

        public bool EnableVisibleCameraName { get; set; }
        public bool EnableVisibleHeader { get; set; }
        public bool EnableVisibleTimeStamp { get; set; }
        public bool EnableVisibleLiveIndicator { get; set; }
        public bool EnableMousePtzEmbeddedHandler { get; set; }
        public bool EnableRecordedImageDisplayedEvent { get; set; }
        public bool MaintainImageAspectRatio { get; set; }
        public bool AdaptiveStreaming { get; set; }
        public bool Selected { get; set; }
        public FQID PlaybackControllerFQID { get; set; }
        public FQID CameraFQID { get; set; }

        /// <summary>
        /// Initialize, Disconnect and Close do nothing here, while the MIP control sets up and
        /// releases its video connection in them.
        /// </summary>
        public void Initialize() { }

        /// <summary>
        /// Grants the connection at once when a camera is set.
        /// </summary>
        public void Connect()
        {
            // The response comes before Connect returns, unlike the MIP control, which raises it
            // once the recording server has answered.
            ConnectResponseEvent?.Invoke(this, new ConnectResponseEventEventArgs { ConnectionGranted = CameraFQID != null ? 1 : 0 });
        }

        public void Disconnect() { }

        public void Close() { }
    }
}

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; }
        public object Data { get; }
    }

    public static class MessageId
    {
        public static class Control
        {
            public const string PlaybackCommand = "Control.PlaybackCommand";
        }

        public static class System
        {
            public const string ModeChangeCommand = "System.ModeChangeCommand";
        }
    }

    public static class PlaybackCommand
    {
        public const string JumpToBeginning = nameof(JumpToBeginning);
        public const string JumpToEnd = nameof(JumpToEnd);
        public const string JumpFrameForward = nameof(JumpFrameForward);
        public const string JumpFrameBackward = nameof(JumpFrameBackward);
        public const string JumpEventForward = nameof(JumpEventForward);
        public const string JumpEventBackward = nameof(JumpEventBackward);
        public const string StopPlayback = nameof(StopPlayback);
        public const string PlayForwards = nameof(PlayForwards);
        public const string PlayBackwards = nameof(PlayBackwards);
        public const string GoToDateTime = nameof(GoToDateTime);
    }

    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public double Speed { get; set; }
        public DateTime DateTime { get; set; }
    }
}
