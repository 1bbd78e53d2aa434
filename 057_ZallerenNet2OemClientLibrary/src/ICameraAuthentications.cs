/*
 * Gives a camera authentications set and camera authentication views keyed by int.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface ICameraAuthentications
	{
		CameraAuthenticationsSet CameraAuthenticationsDataSource { get; }

		Dictionary<int, ICameraAuthenticationView> CameraAuthenticationsList();
	}
}
