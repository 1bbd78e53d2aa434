using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK.Config;

namespace Zalleren.MilestoneControl
{
    /// <summary>
    /// Camera class has all of the information about the Milestone camera needed to pass to Eclipse
    /// </summary>
    public class Camera
    {
		/// <summary>
		/// Set once in the constructor and never changed, so every camera built in one batch
		/// reports the same authentication type.
		/// </summary>
		VideoOS.Platform.SDK.Config.AuthenticationType _authenticationType;
		
        /// <summary>
        /// Milestone Camera object
        /// </summary>
        VideoOS.Platform.ConfigurationItems.Camera _cameraInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="milestoneCamera">milestoneCamera object</param>
        /// <param name="authenticationType"></param>
        internal Camera(VideoOS.Platform.ConfigurationItems.Camera milestoneCamera, VideoOS.Platform.SDK.Config.AuthenticationType authenticationType)
        {
	        // The Milestone object is held by reference, so Id and Name always reflect its current
	        // values rather than a snapshot.
	        _cameraInfo = milestoneCamera;
	        _authenticationType = authenticationType;
        }

		/// <summary>
		/// Id of the camera
		/// </summary>
		public string Id
        {
			// Goes through CameraInfo rather than the field; both return the same object, so Id
			// and Name stay consistent.
			get { return CameraInfo.Id; }
        }
		
		/// <summary>
        /// Name of the camera
        /// </summary>
        public string Name
        {
            get { return _cameraInfo.Name;}
        }

        /// <summary>
        /// Milestone Camera object
        /// </summary>
        public VideoOS.Platform.ConfigurationItems.Camera CameraInfo
        {
            get { return _cameraInfo; }
        }

		/// <summary>
		/// Whether the camera requires an account credentials or whether the Milestone one will work
		/// </summary>
		public AuthenticationType AuthenticationType
		{
			get { return _authenticationType; }
		}
    }
}
