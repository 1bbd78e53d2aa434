/*
 * Keeps one shared, lazily created dictionary of INano devices keyed by their 64-bit MAC value,
 * and acts as the hub between the devices, the radio channels and the database. The private
 * constructor builds the firmware file paths from the registry install directory, starts a
 * background signal-strength correlator and starts two one-minute timers. Start runs Init, which
 * marks devices offline in the database, loads them from it and subscribes to every air channel's
 * receive and status events. Adding a device hooks its status-change event, and removing it
 * unhooks the event, clears its stored data and deletes its actions. Public holidays are either
 * flagged in the database for every device, or deleted and rewritten on one device inside an
 * optional session.
 */
#region using
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Queues;
using Zalleren.Net2.OccurrenceController;
using Zalleren.Net2.Utils;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using Microsoft.Win32;
using System.Data;
using log4net;
using Zalleren.Net2.Language;
#endregion

namespace Zalleren.Net2.AirCommsServer
{
	public sealed partial class Nanos : Dictionary<ulong, INano>, INanos
	{
		private static readonly ILog _logger = LogManager.GetLogger( "Nanos" );
		/// <summary>
		/// Volatile and only assigned inside the lock in Instance, so every caller shares the
		/// single object created on first access.
		/// </summary>
		private static volatile Nanos _instance;
		private static readonly object _instanceCreationLock = new object();
		private int _numberOfHeartbeats;
				
		/// <summary>
		/// These paths stay null when the Nano registry key is missing, because only the
		/// constructor assigns them.
		/// </summary>
		private readonly string _nanoFirmwareFile = null;		
		private readonly string _easyProxNanoFirmwareFile = null;
		private readonly string _easyproxNanoMifareFirmwareFile = null;
		private readonly string _easyprox2FirmwareFile = null;
		private readonly string _paxLocFirmwareFile = null;
		private readonly string _paxLocMifareFirmwareFile = null;
		private readonly string _paxLocUsFirmwareFile = null;
		private readonly string _paxLocMk2DevFirmwareFile = null;
		private readonly string _paxLocMk2EuFirmwareFile = null;
		private readonly string _paxLocUnifiedFirmwareFile = null;
		private readonly string _paxLocUnifiedGen2FirmwareFile = null;
		private readonly string _paxLocMk2UsFirmwareFile = null;
		private readonly string _paxLocMk2EuXFirmwareFile = null;
		private readonly string _paxLocMk2UsTFirmwareFile = null;
		private Thread _signalStrengthCorrelator;

		private Timer _realTimeClockUpdateTimer;
		private Timer _databaseBatteryEventWriter;

		public const uint NanoStatusCountdownMaximum = 60;
		public const uint EasyproxNanoStatusCountdownMaximum = 3;

		/// <summary>
		/// Passed to NanoDAO.MarkNanosOfflineInDatabase in Init; being static readonly, it can only
		/// be set where declared or in a static constructor.
		/// </summary>
		public static readonly uint EasyproxNanoAsleepCountdownMaximum;
		public const uint PaxlockLowPowerModeAsleepCountdownMaximum = 810;
		/// <summary>
		/// 65536 is 0x10000 (64 KiB), 2097152 is 0x200000 (2 MiB) and 917504 is 0xE0000 (896 KiB).
		/// </summary>
		public const int EepromSize = 65536;
		public const int FlashSize = 2097152;
		public const int MaxFlashImageAddress = 917504;

		/// <summary>
		/// Only PdcNano and Easyprox have an entry, each mapped to a 32-bit address; other device
		/// types are absent from the map.
		/// </summary>
		private static readonly Dictionary<DeviceType, uint> _bankEraseCompatible = new Dictionary<DeviceType, uint> { { DeviceType.PdcNano, 0x08020000 }, { DeviceType.Easyprox, 0x08021000 } };

		/// <summary>
		/// Static, so calls to the dvcAddOrUpdate stored procedure run one at a time across the
		/// whole process.
		/// </summary>
		private static readonly object _nanoUpdateLock = new object();
		/// <summary>
		/// Makes the ContainsKey check and the Add in the Add overloads one step, so two threads
		/// adding the same MAC cannot both pass the check and hit a duplicate-key exception.
		/// </summary>
		private readonly object _creationLock = new object();
		/// <summary>
		/// Set by GetEnumerator and cleared only by ClearLockRequest; callers read it through
		/// EnumeratorRequested.
		/// </summary>
		private bool _enumeratorRequested = false;
		private readonly object _enumeratorRequestedLock = new object();


		//Offline Event part
		private bool _runDecrementOnlineStatusCountdown = false;
		private Thread _decrementOnlineStatusCountdownThread;
		private Thread _decrementAsleepStatusCountdownThread;


		private bool _disposed = false;
		#region Constructors

		/// <summary>
		/// Reachable only through Instance. If the registry key is missing, the paths stay null and
		/// the correlator thread is never started, but both timers still run. Any exception is only
		/// logged, so Instance still returns a partly set-up object.
		/// </summary>
		private Nanos()
		{
			try
			{
				RegistryKey nanoRootRegistryKey = Registry.LocalMachine.OpenSubKey( RegistryFunctions.GetRegistryKey( @"Nano" ) );

				if ( nanoRootRegistryKey != null )
				{
					// GetValue returns an object; if "InstallDir" is absent, concatenating null
					// gives an empty string, so the path becomes just the relative suffix.
					_nanoFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\AirNanoProductionB.txt";
					_easyProxNanoFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\RoomReaderProductionAV.txt";
					_easyproxNanoMifareFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\RoomReaderMifareProductionAU.txt";
					_easyprox2FirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\RoomReaderProductionA4.txt";
					_paxLocFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocProductionBB.txt";
					_paxLocMifareFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMifareProductionB8.txt";
					_paxLocUsFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocUsProductionC4.txt";
					// The Mk2 Dev and Mk2 Eu paths point at the same file, so their version
					// properties match.
					_paxLocMk2DevFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMk2ProductionC2.txt";
					_paxLocMk2EuFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMk2ProductionC2.txt";
					_paxLocMk2UsFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMk2UsProductionC3.txt";
					// The Mk2 Us and Mk2 EuX paths also share one file.
					_paxLocMk2EuXFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMk2UsProductionC3.txt";
					_paxLocMk2UsTFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocMk2UsTProductionC8.txt";
					_paxLocUnifiedFirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocGen1ProductionD1.txt";
					_paxLocUnifiedGen2FirmwareFile = nanoRootRegistryKey.GetValue( "InstallDir" ) + @"\Source\PaxLocGen2ProductionD4.txt";

					// Marked as a background thread so it does not keep the process alive at
					// shutdown.
					_signalStrengthCorrelator = new Thread( CorrelateSignalStrengths ) { Name = "Nanos", IsBackground = true };
					_signalStrengthCorrelator.Start();
				}

				// A due time of zero and a one-minute period fire the callback at once and then
				// every minute on a thread-pool thread; the two timers can run at the same time.
				_realTimeClockUpdateTimer = new Timer( PeriodicRealTimeClockUpdateWorker );
				_realTimeClockUpdateTimer.Change( new TimeSpan( 0 ), new TimeSpan( 0, 1, 0 ) );

				_databaseBatteryEventWriter = new Timer( PeriodicBatteryLevelCheck );
				_databaseBatteryEventWriter.Change( new TimeSpan( 0 ), new TimeSpan( 0, 1, 0 ) );

			}
			catch ( Exception ex )
			{
				_logger.Error( "An exception has occurred constructing the list of Nanos - please check the nano file paths in the install.ini file", ex );
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Passes the request to each device in turn; the collection is read without taking
		/// _creationLock.
		/// </summary>
		public void RequestClearSignalStrengthsQueue()
		{
			foreach ( INano nano in Values )
			{
				nano.RequestClearSignalStrengthsHistoryQueue();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Nine label parameters are filled with localized strings from Lang.LoadString and placed
		/// first; the caller's parameters are added after them, and the whole list goes to
		/// dvcAddOrUpdate under _nanoUpdateLock.
		/// </summary>
		private static void UpdateNanoInDb( IEnumerable<SqlParameter> sqlParams )
		{
			List<SqlParameter> sqlParameterList = new List<SqlParameter>
            {
                new SqlParameter( "deviceStatus", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 138 )},
                new SqlParameter( "deviceType", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 139 )},
                new SqlParameter( "deviceBattery", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 140 )},
                new SqlParameter( "deviceSerial", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 141 )},
                new SqlParameter( "deviceFirmware", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 142 )},
                new SqlParameter( "deviceHardware", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 143 )},
                new SqlParameter( "deviceClockOk", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 144 )},
                new SqlParameter( "deviceAddress", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 145 )},
                new SqlParameter( "deviceMAC", SqlDbType.NVarChar, 32 ) {Value = Lang.LoadString( 146 )}
            };

			sqlParameterList.AddRange( sqlParams );

			lock ( _nanoUpdateLock )
			{
				DataProvider.ExecuteNonQuery( "dvcAddOrUpdate", sqlParameterList.ToArray() );
			}
		}

		/// <summary>
		/// Hides Dictionary.Add instead of overriding it, so only calls made through the Nanos type
		/// subscribe the status-change handler. base.Add throws on a duplicate key before the
		/// handler is attached.
		/// </summary>
		public new void Add( ulong key, INano value )
		{
			base.Add( key, value );
			value.StatusChangeNotificationEvent += NanoStatusChangeNotificationEvent;
		}

		/// <summary>
		/// A duplicate MAC is logged at info level; no exception is raised and the existing device
		/// is kept.
		/// </summary>
		public void Add( EUI64MAC nanoMacAddress, byte[] systemId )
		{
			lock ( _creationLock )
			{
				if ( !ContainsKey( nanoMacAddress.Value ) )
				{
					Add( nanoMacAddress.Value, new Nano( nanoMacAddress, systemId ) );
				}
				else
				{
					_logger.InfoFormat( "Attempt to use existing nano {0} with serial number {1}. Cannot add, already in nano list.", nanoMacAddress.FormattedValue, nanoMacAddress.SerialNumber );
				}
			}
		}

		/// <summary>
		/// For a MAC that is already present, the device is moved to the given channel when its
		/// current channel MAC differs. The "cannot add" message is logged whether or not it moved.
		/// </summary>
		public void Add( EUI64MAC nanoMacAddress, EUI64MAC channelMacAddress, byte[] systemId )
		{
			lock ( _creationLock )
			{
				if ( !ContainsKey( nanoMacAddress.Value ) )
				{
					Add( nanoMacAddress.Value, new Nano( nanoMacAddress, channelMacAddress, systemId ) );
				}
				else
				{
					if ( this[nanoMacAddress.Value].UsingAirChannel.Eui64MacAddress.Value != channelMacAddress.Value )
					{
						_logger.InfoFormat( "Attempt to add an existing Nano MAC {0} with a new radio channel - existing radio channel MAC {1}, new radio channel MAC {2}. Nano will be moved to new radio channel.", nanoMacAddress.FormattedValue, this[nanoMacAddress.Value].UsingAirChannel.Eui64MacAddress.FormattedValue, channelMacAddress.FormattedValue );
						this[nanoMacAddress.Value].UsingAirChannel = AirChannels.Instance[channelMacAddress.Value];
					}

					_logger.InfoFormat( "Attempt to use existing nano {0} with serial number {1}. Cannot add, already in nano list.", nanoMacAddress.FormattedValue, nanoMacAddress.SerialNumber );
				}
			}
		}

		/// <summary>
		/// Returns false when the key is absent. DeleteActionsForNano runs in both cases, so
		/// leftover actions for an unknown MAC are still cleared.
		/// </summary>
		public new bool Remove( ulong key )
		{
			bool result = false;

			if ( ContainsKey( key ) )
			{
				var nano = this[key];
				result = base.Remove( key );
				nano.RemoveFromPersistentStorage();
				nano.StatusChangeNotificationEvent -= NanoStatusChangeNotificationEvent;
			}
			else
			{
				_logger.ErrorFormat( "No Nano exists with MAC {0}. Cannot remove.", key );
			}

			DeleteActionsForNano( key );

			return result;
		}

		/// <summary>
		/// Starts the listen thread, then marks devices offline and loads them, then subscribes to
		/// the channels. The subscription loop holds AirChannels.InstanceModificationLock so the
		/// channel set cannot change while it runs.
		/// </summary>
		private void Init()
		{
			InitListenThread();

			NanoDAO.MarkNanosOfflineInDatabase( EasyproxNanoAsleepCountdownMaximum );

			NanoDAO.GetNanosFromDatabase( this );

			lock ( AirChannels.InstanceModificationLock )
			{
				foreach ( IAirChannel channel in AirChannels.Instance.Values )
				{
					channel.OnRxMessage += MessageHandler;
					channel.OnChannelStatusChanged += airChannel_OnChannelStatusChanged;
				}
			};
		}

		/// <summary>
		/// Like Add, this hides the base method, so only enumeration through the Nanos type sets
		/// the flag. The flag is not cleared when enumeration ends; the caller must call
		/// ClearLockRequest.
		/// </summary>
		public new IEnumerator<KeyValuePair<ulong, INano>> GetEnumerator()
		{
			lock ( _enumeratorRequestedLock )
			{
				_enumeratorRequested = true;
			}

			return base.GetEnumerator();
		}

		public void ClearLockRequest()
		{
			lock ( _enumeratorRequestedLock )
			{
				_enumeratorRequested = false;
			}
		}

		/// <summary>
		/// Any channel status change, whatever its sender or arguments, becomes one
		/// AirCommsServerStatusChange notification.
		/// </summary>
		private void airChannel_OnChannelStatusChanged( object sender, EventArgs e )
		{
			var notification = new Net2Notification( NOTIFICATION_TYPE.AirCommsServerStatusChange );
			RaiseNet2EventNotificationEvent( notification );
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Every read takes _instanceCreationLock, and the constructor runs on the first read only.
		/// </summary>
		public static INanos Instance
		{
			get
			{
				lock ( _instanceCreationLock )
				{
					return _instance ?? ( _instance = new Nanos() );
				}
			}
		}

		/// <summary>
		/// Formats each serial number as 16 upper-case hex digits, so 0x1A becomes
		/// 000000000000001A. The first exception stops the loop, leaving later rows unflagged, and
		/// is logged as a warning.
		/// </summary>
		public void SetPublicHolidaysFromDatabase()
		{
			try
			{
				foreach ( var nano in Values )
				{
					DataProvider.ExecuteNonQuery( String.Format( "UPDATE [dbo].[tbl_Device] SET dvcPublicHolidaysSetNeeded = 1 WHERE dvcMAC = '{0:X16}'", nano.Eui64Mac.SerialNumber ) );
				}
			}
			catch ( Exception ex )
			{
				_logger.Warn( "An exception occurred flagging Nano databsae entries to have their public holidays updated.", ex );
			}
		}

		/// <summary>
		/// Returns false without touching the device when the MAC is unknown.
		/// EndOrInvalidateSession gets result by ref in the finally block, so it runs even after an
		/// exception and can change the returned value.
		/// </summary>
		public bool SetPublicHolidaysFromDatabase( bool createNewSession, EUI64MAC macAddress )
		{
			bool result = false;

			if ( ContainsKey( macAddress.Value ) )
			{
				try
				{
					if ( createNewSession )
					{
						this[macAddress.Value].StartSession();
					}

					result = SetPublicHolidaysFromDatabase( macAddress );

				}
				catch ( Exception ex )
				{
					_logger.Error( "An unexpected exception occurred in SetPublicHolidaysFromDatabase()", ex );
				}
				finally
				{
					this[macAddress.Value].EndOrInvalidateSession( createNewSession, ref result );
				}
			}

			return result;
		}

		/// <summary>
		/// Deletes every holiday on the device first; if that fails, nothing is written and the
		/// result is false.
		/// </summary>
		private bool SetPublicHolidaysFromDatabase( EUI64MAC macAddress )
		{
			DataSet resultingDataSet;

			bool result = false;

			try
			{
				if ( !this[macAddress.Value].DeleteAllPublicHolidays() )
				{
					_logger.ErrorFormat( "Failed to delete existing public holidays from Nano:{0}", macAddress.FormattedValue );
				}
				else
				{
					for ( int i = 0; i < 3; i++ )
					{
						// The window runs from one day before the current UTC time to 45 days
						// after it.
						resultingDataSet = DataProvider.GetDataSet( @"SELECT * FROM [dbo].[tblPublicHoliday] h JOIN [dbo].[tblPublicHolidaySchedule] s ON h.[intPublicHolidayScheduleId] = s.[intPublicHolidayScheduleId] WHERE h.dteDate BETWEEN CONVERT(datetime, DATEADD(DAY, -1, GETUTCDATE()), 120) AND CONVERT(datetime, DATEADD(DAY, 45, GETUTCDATE()), 120)" );

						if ( resultingDataSet.Tables[0].Rows.Count > 0 )
						{
							foreach ( DataRow dr in resultingDataSet.Tables[0].Rows )
							{
								ushort decomposedDate = ConvertDateFormat( (DateTime)dr["dteDate"] );
								// Only the low three bits of the mask are sent: 0x0D & 0x07 gives
								// 0x05.
								byte scheduleNumberMask = (byte)( (int)dr["intScheduleNumberMask"] & 0x07 );

								if ( this[macAddress.Value].SetPublicHoliday( false, decomposedDate, scheduleNumberMask ) )
								{
									result = true;
								}
								else
								{
									// Stops at the first failed write, so holidays already written
									// stay on the device and the result is false.
									result = false;
									_logger.ErrorFormat( "Failed to set Nano:{0} - Holiday:{1} information", macAddress.SerialNumber, decomposedDate );
									break;
								}
							}
						}
						else
						{
							_logger.InfoFormat( "No Public Holidays exist in the database - Nano:{0} information is not set", macAddress.FormattedValue );
							// An empty holiday set counts as success, because the earlier delete
							// has already left the device with no holidays.
							result = true;
						}

						break;
					}
				}
			}
			catch ( Exception ex )
			{
				_logger.Error( "An exception occurred in SetPublicHolidaysFromDatabase()", ex );
				// Any exception, whether from the database or the device calls, makes the result
				// false.
				result = false;
			}

			_logger.InfoFormat( "Public Holidays update {0} for Nano:{1}", result, macAddress.FormattedValue );

			return result;
		}
		#endregion

		#region firmwareFile Getters
		/// <summary>
		/// Each path getter returns null when the registry key was missing at construction.
		/// </summary>
		public string NanoFirmwareFile
		{
			get { return _nanoFirmwareFile; }
		}

		public string EasyProxNanoFirmwareFile
		{
			get { return _easyProxNanoFirmwareFile; }
		}

		public string EasyProxNanoMifareFirmwareFile
		{
			get { return _easyproxNanoMifareFirmwareFile; }
		}

		public string Easyprox2FirmwareFile
		{
			get { return _easyprox2FirmwareFile; }
		}

		public string PaxLocFirmwareFile
		{
			get { return _paxLocFirmwareFile; }
		}

		public string PaxLocMifareFirmwareFile
		{
			get { return _paxLocMifareFirmwareFile; }
		}

		public string PaxLocUsFirmwareFile
		{
			get { return _paxLocUsFirmwareFile; }
		}

		public string PaxLocMk2DevFirmwareFile
		{
			get { return _paxLocMk2DevFirmwareFile; }
		}

		public string PaxLocMk2EuFirmwareFile
		{
			get { return _paxLocMk2EuFirmwareFile; }
		}

		public string PaxLocUnifiedFirmwareFile
		{
			get { return _paxLocUnifiedFirmwareFile; }
		}

		public string PaxLocMk2UsFirmwareFile
		{
			get { return _paxLocMk2UsFirmwareFile; }
		}

		public string PaxLocMk2EuXFirmwareFile
		{
			get { return _paxLocMk2EuXFirmwareFile; }
		}

		public string PaxLocMk2UsTFirmwareFile
		{
			get { return _paxLocMk2UsTFirmwareFile; }
		}
		public string PaxLocUnifiedGen2FirmwareFile
		{
			get { return _paxLocUnifiedGen2FirmwareFile; }
		}

		/// <summary>
		/// Each version is computed on every read by passing the current path to
		/// Firmware.GetUpdateVersion; nothing is cached here.
		/// </summary>
		public uint NanoFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( NanoFirmwareFile ); }
		}

		public uint EasyProxNanoFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( EasyProxNanoFirmwareFile ); }
		}

		public uint EasyProxNanoMifareFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( EasyProxNanoMifareFirmwareFile ); }
		}

		public uint Easyprox2FirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( Easyprox2FirmwareFile ); }
		}

		public uint PaxLocFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocFirmwareFile ); }
		}

		public uint PaxLocMifareFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMifareFirmwareFile ); }
		}

		public uint PaxLocUsFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocUsFirmwareFile ); }
		}

		public uint PaxlocMk2DevFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMk2DevFirmwareFile ); }
		}

		public uint PaxlocMk2EuFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMk2EuFirmwareFile ); }
		}

		public uint PaxlocUnifiedFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocUnifiedFirmwareFile ); }
		}

		public uint PaxlocMk2UsFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMk2UsFirmwareFile ); }
		}

		public uint PaxlocMk2EuXFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMk2EuXFirmwareFile ); }
		}

		public uint PaxlocMk2UsTFirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocMk2UsTFirmwareFile ); }
		}
		public uint PaxlocUnifiedGen2FirmwareVersion
		{
			get { return Firmware.GetUpdateVersion( PaxLocUnifiedGen2FirmwareFile ); }
		}

		/// <summary>
		/// Read without _enumeratorRequestedLock.
		/// </summary>
		public bool EnumeratorRequested { get { return _enumeratorRequested; } }

		/// <summary>
		/// Must be called after construction; Instance alone neither loads devices nor subscribes
		/// to the channels.
		/// </summary>
		public void Start()
		{
			Init();
		}

		/// <summary>
		/// Stop passes straight to Dispose.
		/// </summary>
		public void Stop()
		{
			Dispose();
		}
		#endregion
	}
}
