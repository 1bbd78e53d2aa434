/*
 * Runs server login dialogs and connection calls, then keeps the resulting connection string, user
 * ID, operator name, host and client object in fields that the read-only properties return. The
 * launch and validation methods each create a ServerConnection and pass these fields by ref, so
 * the call writes its results straight into this instance. Property values reflect the most recent
 * successful call. SQLConnectionString derives a reduced connection string from the stored one.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Zalleren.Net2.OemClientLibrary;
using log4net;

namespace Zalleren.Login
{
	public class LoginClass
	{
		#region variables
		private string _connectionString = "";
		private int _userID;
		private string _operatorName;
		/// <summary>
		/// Built from an empty string and zero; the server logon and the forceBrowse client logon
		/// can replace it.
		/// </summary>
		private OemClient _oemClient = new Zalleren.Net2.OemClientLibrary.OemClient("", 0);
		private string _host = string.Empty;
		private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		#endregion

		#region public methods

		public bool LaunchOemClientLogon()
		{
			return LaunchOemClientLogon(false);
		}

		public bool LaunchOemServerLogon()
		{
			OemClientLogin oemClientLogin = new OemClientLogin();
			// Fields change only when the dialog returns OK; on cancel the earlier client and host
			// stay. This path never sets the user ID or operator name.
			if (oemClientLogin.ShowDialog() == DialogResult.OK)
			{
				_oemClient = oemClientLogin.OemClient;
				_host = oemClientLogin.host;
				return true;
			}
			return false;
		}

		public bool LaunchOemClientLogon(bool forceBrowse)
		{
			_logger.Info("zalleren login launch oem server logon forcebrowse");
			ServerConnection serverConnection = new ServerConnection();
			return serverConnection.ChooseAndLogInToServer(ref _oemClient, ref _userID, ref _operatorName, ref _host, forceBrowse);
		}

		public bool LaunchLogon(string appName)
		{
			return LaunchLogon(false, appName);
		}

		public bool LaunchLogon(bool forceBrowse, string appName)
		{
			_logger.Info("zalleren login launch with app name");
			ServerConnection serverConnection = new ServerConnection();
			return serverConnection.ChooseAndLogInToServer(ref _connectionString, ref _userID, ref _operatorName, ref _host, forceBrowse, appName);
		}

		public bool ValidateClientSessionToken(string clientSessionToken, string host, string appName)
		{
			_logger.Info("Zalleren Login - ValidateClientSessionToken");
			// Assigned before the call so the single sign-on check receives the given host through
			// ref, and the call may then overwrite it.
			_host = host;
			ServerConnection serverConnection = new ServerConnection();
			return serverConnection.AuthenticateSingleSignOn(clientSessionToken, ref _connectionString, ref _userID, ref _operatorName, ref _host, appName);
		}
		#endregion
		#region properties
		public string ConnectionString
		{
			get
			{
				return _connectionString;
			}
		}

		public OemClient OEMClient
		{
			get
			{
				return _oemClient;
			}
		}

		public int UserID
		{
			get
			{
				return _userID;
			}
		}

		public string OperatorName
		{
			get
			{
				return _operatorName;
			}
		}

		public string Host
		{
			get
			{
				return _host;
			}
		}
		public string SQLConnectionString
		{
			get
			{
				char[] separator = new char[1] { ';' };
				string[] segments = _connectionString.Split(separator);
				string result = "";
				int index = 0;
				{
					// Drops segments starting with "server" or "user" (case-insensitive), and
					// empty segments, then rejoins the rest with ';'. For example, "Server=a;User
					// ID=b;Database=c;" becomes "Database=c".
					for (; index < segments.Length; index++)
					{
						if (!segments[index].StartsWith("server", StringComparison.CurrentCultureIgnoreCase))
                        {
							if (!segments[index].StartsWith("user", StringComparison.CurrentCultureIgnoreCase) && segments[index].Length > 0)
							{
								result = result + ((result.Length == 0) ? "" : ";") + segments[index];
							}
                        }
					}
					return result;
				}
			}
		}

		#endregion
	}
}
