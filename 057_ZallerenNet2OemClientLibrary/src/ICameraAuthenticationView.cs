/*
 * Read-only camera login details: camera type, username, password and URL.
 */
namespace Zalleren.Net2.OemClientLibrary
{
	public interface ICameraAuthenticationView
	{
		int CameraType { get; }
		string Username { get; }
		string Password { get; }
		string URL { get; }
	}
}
