// Stand-in for the Milestone XProtect MIP SDK (VideoOS.Platform): only the members Zalleren's
// discovery and Milestone control call. There is no recorder behind it; a run sees the servers it
// added and the cameras placed in ManagementServer.StandInCameraGroups.
using System;
using System.Collections.Generic;
using System.Net;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public enum Mode
    {
        ClientLive,
        ClientPlayback
    }

    public class ServerId
    {
        public string ServerHostname { get; set; }
    }

    public class FQID
    {
        public ServerId ServerId { get; set; }
        public Guid ObjectId { get; set; } = Guid.NewGuid();
    }

    public static class Kind
    {
        public static readonly Guid Camera = new Guid("5135BA21-F1DC-4321-806A-6CE2017343C0");
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// Finds a camera of the stand-in's camera tree by its id; null when there is none.
        /// </summary>
        public Item GetItem(ServerId serverId, Guid id, Guid kind)
        {
            foreach (var group in ConfigurationItems.ManagementServer.StandInCameraGroups)
                foreach (var camera in group.CameraFolder.Cameras)
                    if (kind == Kind.Camera && Guid.TryParse(camera.Id, out var cameraId) && cameraId == id)
                        return new Item { Name = camera.Name, FQID = new FQID { ServerId = serverId, ObjectId = id } };
            return null;
        }
    }

    public class Item
    {
        public FQID FQID { get; set; } = new FQID();
        public string Name { get; set; }
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>The site of the last successful Login; null before.</summary>
        public Item MasterSite { get; internal set; }

        /// <summary>Messages sent, newest last, so a run can see what the control asked for.</summary>
        public List<KeyValuePair<Message, FQID>> SentMessages { get; } = new List<KeyValuePair<Message, FQID>>();

        public void SendMessage(Message message, FQID destination)
        {
            SentMessages.Add(new KeyValuePair<Message, FQID>(message, destination));
        }
    }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        public FQID GeneratePlaybackController() { return new FQID(); }

        public Client.ImageViewerControl GenerateImageViewerControl() { return new Client.ImageViewerControl(); }
    }
}

namespace VideoOS.Platform.Login
{
    public static class Util
    {
        public static CredentialCache BuildCredentialCache(Uri uri, string userName, string password, string authenticationType)
        {
            var cache = new CredentialCache();
            cache.Add(uri, authenticationType, new NetworkCredential(userName, password));
            return cache;
        }
    }
}

namespace VideoOS.Platform.UI
{
    // Imported by the Milestone control without using a member of it; this keeps the namespace.
    internal static class NamespaceHolder { }
}
