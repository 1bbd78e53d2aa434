using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using Zalleren.Net2.OemDvrInterfaces;
using Zalleren.Net2.OemDvrUniDriver;

namespace Zalleren.Legacy
{
	/// <summary>
	/// Concrete implementation of <see cref="IOemDvr" />
	/// </summary>
	[ComVisible( true )]
	[ProgId( "Zalleren.Legacy.OemDvr" )]
	[Description( "OEM DVR interface" )]
	[ClassInterface( ClassInterfaceType.None )]
	[Guid( "A7D812F2-5A66-47B7-A45E-0B3E8319E6C8" )]
	public class OemDvr : IOemDvr
	{
		#region Private Members

		private Dictionary<string, string> _assembyRef;
		private Dictionary<string, string> _cameraRef;
		private int _assyIdx;
		private int _camIdx;

		private readonly List<OemDvrAssembly> _assemblies = new List<OemDvrAssembly>();
		private readonly List<OemDvrCamera> _cameras = new List<OemDvrCamera>();

		#endregion

		public OemDvr()
		{
			OemDvrUnidriver.Initialise();
		}

		/// <summary>
		/// Gets the value of the first DVR Assembly dll
		/// </summary>
		/// <returns>The Value of the first dll</returns>
		public string FirstAssemblyDll()
		{
			//Set the Index back to the start
			_assyIdx = 0;

			//Clear the collection
			_assemblies.Clear();

			//setup the dictionary of dll names and descriptions
			if ( _assembyRef == null )
			{
				_assembyRef = new Dictionary<string, string>();
			}
			else
			{
				_assembyRef.Clear();
			}

			//NB: passed in by REF ~ listOemDrivers to load up the cameras
			var found = OemDvrUnidriver.ListOemDrivers( _assemblies );

			//We have a problem if no assemblies found, simpler to exit
			if ( !found )
			{
				return "";
			}

			//Check at least one assy found - mega paranoia, but might stop some crashes...
			if ( _assemblies.Count <= 0 )
			{
				return "";
			}

			//Convert to Dictionary for easy searching
			_assembyRef = _assemblies.ToDictionary( asy => asy.DllName, asy => asy.SupplierDescription );

			//Return first value
			return _assemblies[0].DllName;
		}

		/// <summary>
		/// Gets the value of the Next DVR Assembly dll
		/// </summary>
		/// <returns>The Value of the next dll or an empty string if not available</returns>
		public string NextAssemblyDll()
		{
			//Increment the Index
			_assyIdx += 1;

			if ( _assyIdx < 0 )
			{
				return "";
			}

			if ( _assyIdx < _assemblies.Count )
			{
				//Return the value
				return _assemblies[_assyIdx].DllName;
			}

			return "";
		}

		/// <summary>
		/// Gets a suppliers description from the dll filename
		/// </summary>
		/// <param name="dllName">The dll filename</param>
		/// <returns>The associated description</returns>
		public string DvrDescriptionforDllName( string dllName )
		{
			// Throws a NullReferenceException if FirstAssemblyDll has never been called.
			if ( !_assembyRef.ContainsKey( dllName ) )
			{
				return "";
			}

			return _assembyRef[dllName];
		}

		/// <summary>
		/// Gets a suppliers dll filename from the description
		/// </summary>
		/// <param name="oemDescription">The supplier description</param>
		/// <returns>The associated dll filename</returns>
		public string DvrDllNameforDescription( string oemDescription )
		{
			// A description shared by several drivers yields whichever key the dictionary
			// enumerates first.
			if ( !_assembyRef.ContainsValue( oemDescription ) )
			{
				return "";
			}

			var matches =
				from asr in _assembyRef
				where asr.Value == oemDescription
				select asr.Key;

			// Return the first matching record
			return matches.First();
		}

		/// <summary>
		/// Gets the connected cameras
		/// </summary>
		/// <param name="dllName">The dll name to get cameras from</param>
		/// <param name="hostName">The host </param>
		/// <param name="port">The port to use</param>
		/// <param name="userId">The user id to login with</param>
		/// <param name="password">and its password</param>
		/// <returns>true if success , false otherwise</returns>
		public bool RequestCameraList( string dllName , string hostName , int port , string userId , string password )
		{
			//This sets idx to 0 ready for NextCameraId(),  
			_camIdx = -1;
			_cameras.Clear();

			if ( _cameraRef == null )
			{
				_cameraRef = new Dictionary<string, string>();
			}
			else
			{
				_cameraRef.Clear();
			}

			// Convert.ToUInt32 throws on a negative port before the driver is asked.
			var camArray = OemDvrUnidriver.ListOemCameras( hostName , Convert.ToUInt32( port ) , userId , password , dllName );
			if ( camArray != null )
			{
				if ( camArray.Length > 0 )
				{
					_cameras.AddRange( camArray );
					// Duplicate camera ids make ToDictionary throw, after _cameras has already
					// been filled.
					_cameraRef = _cameras.ToDictionary( cam => cam.CameraId , cam => cam.CameraName );
					return true;
				}
			}

			// Both a null and an empty driver reply give false, leaving the camera list empty.
			return false;
		}

		/// <summary>
		/// Gets the next CameraId
		/// </summary>
		/// <returns>Empty string if not found </returns>
		public string NextCameraId()
		{
			//Increment the index
			_camIdx += 1;

			if ( _camIdx < 0 )
			{
				return "";
			}

			if ( _camIdx < _cameras.Count )
			{
				return _cameras[_camIdx].CameraId;
			}

			return "";
		}

		/// <summary>
		/// Gets the name of a camera from an id
		/// </summary>
		/// <param name="cameraId">The Id of the camera to get the name from</param>
		/// <returns>The name if found, an empty string otherwise</returns>
		public string CameraNameForId( string cameraId )
		{
			// Throws a NullReferenceException until RequestCameraList has run once.
			if ( !_cameraRef.ContainsKey( cameraId ) )
			{
				return "";
			}

			return _cameraRef[cameraId];
		}
	}
}
