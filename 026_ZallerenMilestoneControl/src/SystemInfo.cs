/*
 * Holds connection settings for a Milestone XProtect server, logs in through the VideoOS SDK and
 * gathers the enabled cameras it finds. Settings can be set through the properties, or passed to a
 * Connect overload that stores them and then calls the parameterless Connect. That method
 * registers the server with credentials chosen by authentication type, logs in, and then walks the
 * camera groups to rebuild Cameras. IsConnected becomes true and Cameras is replaced only when
 * every step succeeds.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.SDK.Config;
using VideoOS.Platform.SDK.Platform;

namespace Zalleren.MilestoneControl
{
	/// <summary>
	/// Contains information about the particular Milestone XProtect system to which we've connected.
	/// This currently contains only cameras.
	/// </summary>
	public class SystemInfo
	{
		private string _userName, _password, _url;
        private AuthenticationType _authenticationType;
		private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private bool _isConnected;

		public SystemInfo()
		{
		}

		public AuthenticationType AuthenticationType
		{
			get { return _authenticationType; }
			set { _authenticationType = value; }
		}

		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		public string Url
		{
			get { return _url; }
			set { _url = value; }
		}

		public bool IsConnected
		{
			get { return _isConnected; }
		}

		/// <summary>
		/// Starts as a default-constructed Cameras, so the property returns an object before any
		/// Connect succeeds.
		/// </summary>
		Cameras _cameras = new Cameras();

		public Cameras Cameras
		{
			get { return _cameras; }
		}

		public bool Connect(string userName, string password, string url, AuthenticationType authenticationType)
		{
			_userName = userName;
			_password = password;
			_url = url;
			_authenticationType = authenticationType;
			return Connect();
		}

		/// <summary>
		/// The int is cast straight to AuthenticationType, so a value other than Windows or
		/// NonWindows falls through the switch in Connect and no server is added before Login.
		/// </summary>
		public bool Connect(string userName, string password, string url, int authenticationType)
		{
			_userName = userName;
			_password = password;
			_url = url;
			_authenticationType = (AuthenticationType) authenticationType;
			return Connect();
		}

		public bool Connect()
		{
			bool retVal = false;
			_logger.Info("SystemInfo.Connect");
			// Cleared first, so a failed reconnect leaves IsConnected false while _cameras keeps
			// the result of the last successful call.
			_isConnected = false;
			try
			{
				_logger.Info("SystemInfo.Connect setting server");
				// UriBuilder accepts a bare host name as well as a full URL, adding the http
				// scheme when none is given.
				Uri uri = new UriBuilder(_url).Uri;
				switch (_authenticationType)
				{
					case AuthenticationType.Windows:
						{
							// Windows logins get a credential cache built for this uri from the
							// user name, the password and the enum name as the scheme string.
							var credentials = Util.BuildCredentialCache(uri, _userName, _password, _authenticationType.ToString());
							VideoOS.Platform.SDK.Environment.AddServer(uri, credentials, false);
						}
						break;
					case AuthenticationType.NonWindows:
						{
							// Other logins use a plain NetworkCredential with the same user name
							// and password.
							var credentials = new NetworkCredential(_userName, _password);
							VideoOS.Platform.SDK.Environment.AddServer(uri, credentials, false);
						}
						break;
				}
				// Login runs only after the server has been added for this same uri.
				VideoOS.Platform.SDK.Environment.Login(uri, false);
				_logger.Info("SystemInfo.Connect got server");
			    // The management server is taken from the master site after login, and its enabled
			    // cameras go to the new Cameras together with the authentication type.
			    var ms = new ManagementServer(EnvironmentManager.Instance.MasterSite);
				var cameras = GetCameras(ms);
				_cameras = new Cameras(cameras, _authenticationType);
				// Both flags are set last, so any exception above leaves the method returning
				// false.
				_isConnected = true;
				retVal = true;
			}
			catch (ServerNotFoundMIPException smip)
			{
				_logger.Error("SystemInfo.Connect Server not found", smip);
			}
			catch (InvalidCredentialsMIPException icmip)
			{
				_logger.Error("SystemInfo.Connect Not authenticated", icmip);
			}
			catch (Exception ex)
			{
				_logger.Error("SystemInfo.Connect Exception", ex);
				// Unexpected exceptions are also written to the trace output with their type,
				// message and stack trace.
				Trace.WriteLine(string.Concat(new object[] { "SystemInfo.Connect Exception(2):", ex.GetType(), ex.Message, ex.StackTrace }));
			}
			// No exception escapes, so callers learn the outcome only from this value and
			// IsConnected.
			return retVal;
		}

		/// <summary>
		/// Gets all enabled cameras defined for the Milestone system, which are
		/// obtained from the camera groups since the ones straight off the MilestoneController are organized into folders.
		/// </summary>
		private List<VideoOS.Platform.ConfigurationItems.Camera> GetCameras(ManagementServer ms)
		{
			List<VideoOS.Platform.ConfigurationItems.Camera> retVal = new List<VideoOS.Platform.ConfigurationItems.Camera>();
			// Disabled cameras are skipped, and a camera listed in more than one group is added
			// once per group; with no groups the list is empty.
			foreach (CameraGroup cameraGroup in ms.CameraGroupFolder.CameraGroups)
				foreach (VideoOS.Platform.ConfigurationItems.Camera camera in cameraGroup.CameraFolder.Cameras)
					if (camera.Enabled)
						retVal.Add(camera);
			return retVal;
		}
	}
}
