// Stand-in for the Milestone XProtect MIP SDK (VideoOS.Platform.ConfigurationItems): the camera
// tree of a management server.
using System.Collections.Generic;

namespace VideoOS.Platform.ConfigurationItems
{
    public interface IConfigurationChildItem
    {
        string Name { get; }
        ServerId ServerId { get; }
    }

    public class Camera : IConfigurationChildItem
    {
        public Camera(string id, string name, bool enabled)
        {
            Id = id;
            Name = name;
            Enabled = enabled;
        }

        public string Id { get; }
        public string Name { get; }
        public bool Enabled { get; }
        public ServerId ServerId { get; internal set; }
    }

    public class CameraFolder
    {
        public List<Camera> Cameras { get; } = new List<Camera>();
    }

    public class CameraGroup
    {
        public CameraFolder CameraFolder { get; } = new CameraFolder();
    }

    public class CameraGroupFolder
    {
        public List<CameraGroup> CameraGroups { get; internal set; }
    }

    public class ManagementServer
    {
        /// <summary>
        /// The stand-in's camera tree: every management server shows these groups.
        /// </summary>
        public static List<CameraGroup> StandInCameraGroups { get; } = new List<CameraGroup>();

        public ManagementServer(Item site)
        {
            CameraGroupFolder = new CameraGroupFolder { CameraGroups = new List<CameraGroup>(StandInCameraGroups) };
            // Every ManagementServer shares the same Camera objects, so each construction
            // overwrites their ServerId with the newest site's, unlike the SDK, which loads each
            // server's own cameras.
            foreach (var group in StandInCameraGroups)
                foreach (var camera in group.CameraFolder.Cameras)
                    camera.ServerId = site.FQID.ServerId;
        }

        public CameraGroupFolder CameraGroupFolder { get; }
    }
}
