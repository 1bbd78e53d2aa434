/*
 * Gives a cameras set and an int-to-string dictionary of cameras.
 */
using System.Collections.Generic;

namespace Zalleren.Net2.OemClientLibrary
{
	public interface ICameras
	{
		CamerasSet CamerasDataSource { get; }

		Dictionary<int, string> CamerasDictionary();
	}
}
