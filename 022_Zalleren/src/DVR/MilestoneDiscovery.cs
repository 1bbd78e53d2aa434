/*
 * Logs in to a Milestone server through the VideoOS SDK and records its enabled cameras in
 * Cameras. Connect registers the server with credentials chosen by the authentication type, logs
 * in, and builds a ManagementServer for the master site. It hands that server to GetCameras, which
 * walks every camera group. Any exception along the way is logged and ends Connect, and cameras
 * added before the failure stay in the collection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Zalleren.TelvoTor.Properties;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK;
using VideoOS.Platform.SDK.Config;
using VideoOS.Platform.SDK.Platform;

namespace Zalleren.DVR
{
    internal class MilestoneDiscovery
    {
        public CameraDetailCollection Cameras { get { return _detectedCameras; } }
        /// <summary>
        /// Connect fills this collection and never clears it, so repeated calls add to the same
        /// collection.
        /// </summary>
        CameraDetailCollection _detectedCameras = new CameraDetailCollection();

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public void Connect(string host, string username, string password, int authenticationType)
        {
            ManagementServer managementServer;
            List<Camera> cameras;
            _logger.Info(Resources.DiscoverMilestoneCameras);
            // The int is cast straight to the SDK enum. A value other than Basic or Windows skips
            // both AddServer calls below and goes straight to Login.
            VideoOS.Platform.SDK.Config.AuthenticationType methodOfAuthentication = (AuthenticationType)authenticationType;

            try
            {
                // UriBuilder turns the host text into a URI, and a bare host name without a scheme
                // gets http.
                var serverUri = new UriBuilder(host).Uri;

                switch (methodOfAuthentication)
                {
                    case AuthenticationType.Basic:
                        var ccBasic = VideoOS.Platform.Login.Util.BuildCredentialCache(serverUri, username, password, "Basic");
                        VideoOS.Platform.SDK.Environment.AddServer(serverUri, ccBasic, true);
                        break;
                    case AuthenticationType.Windows:
                        var ncWindow = new System.Net.NetworkCredential(username, password);
                        VideoOS.Platform.SDK.Environment.AddServer(serverUri, ncWindow, true);
                        break;
                }

                VideoOS.Platform.SDK.Environment.Login(serverUri, true);

                managementServer = new ManagementServer(EnvironmentManager.Instance.MasterSite);

                cameras = this.GetCameras(managementServer);

                foreach (Camera camera in cameras)
                {
                    _logger.Info("Found camera " + camera.Id + "-" + ((IConfigurationChildItem)camera).Name);
                    // The SDK camera Id becomes the detail's id, and the camera's configured name
                    // becomes its name.
                    _detectedCameras.AddCamera(new CameraDetail(camera.Id, ((IConfigurationChildItem)camera).Name, "METADATA_OVERLAY"));
                }

                _logger.Info(_detectedCameras.Count + " cameras detected");

            }
            catch (ServerNotFoundMIPException mipex)
            {
                // The two MIP exceptions are caught before Exception, so a missing server and bad
                // credentials each get their own message.
                _logger.Error(Resources.MilestoneServerNotFoundWithGivenUrl, mipex);
                return;
            }
            catch (InvalidCredentialsMIPException invalidex)
            {
                _logger.Error(Resources.InvalidCredentialsWhileConnectingToMilestoneServer, invalidex);
                return;
            }
            catch (Exception ex)
            {
                _logger.Error(Resources.CouldNotDiscoverCamerasOnMilestoneServer, ex);
                return;
            }
        }

        private List<Camera> GetCameras(ManagementServer managementServer)
        {
            var enabledCams = new List<Camera>();

            // A camera listed in more than one group is added once per group, because nothing here
            // removes duplicates.
            foreach (CameraGroup group in managementServer.CameraGroupFolder.CameraGroups)
            {
                foreach (Camera cam in group.CameraFolder.Cameras)
                {
                    // Disabled cameras are skipped and never reach Cameras.
                    if (cam.Enabled)
                    {
                       enabledCams.Add(cam);
                    }
                }
            }
            return enabledCams;
        }
    }
}
