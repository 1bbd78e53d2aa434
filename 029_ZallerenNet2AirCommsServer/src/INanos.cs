using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.Queues;
using System;
using System.Collections.Generic;

namespace Zalleren.Net2.AirCommsServer
{
    /// <summary>
    /// All known locks keyed by MAC address as a 64-bit value.
    /// </summary>
    public interface INanos : IDictionary<ulong, INano>
    {
        /// <summary>
        ///     Starts things going
        /// </summary>
        void Start();

        /// <summary>
        ///     Stops pretty much everything
        /// </summary>
        void Stop();

        /// <summary>
        ///     Add a nano to the pool of nanos that can be used to send messages
        /// </summary>
        /// <param name="nanoMacAddress">The MAC address of the nano</param>
        /// <param name="systemId">The System Id Incrimental counter</param>
        void Add(EUI64MAC nanoMacAddress, byte[] systemId);

        /// <summary>
        ///     Add a nano to the pool of nanos that can be used to send messages
        /// </summary>
        /// <param name="nanoMacAddress">The MAC address of the nano</param>
        /// <param name="channelMacAddress">The MAC address of the bridge</param>
        /// <param name="systemId">The System Id Incrimental counter</param>
        void Add(EUI64MAC nanoMacAddress, EUI64MAC channelMacAddress, byte[] systemId);

        /// <summary>
        ///     Adds all the associated time slots from the Database to a Nano
        /// </summary>
        /// <param name="createNewSession">Should we start a new session or use the existing one</param>
        /// <param name="nanoMacAddress">The nano to send the time slots to</param>
        Boolean AddTimeSlotsFromDatabase(bool createNewSession, ulong nanoMacAddress);
        
        /// <summary>
        ///     Sets the Access Levels to all nanos from the database
        /// </summary>
        bool SetAccessLevelsFromDatabase();

        /// <summary>
        ///     Reinstate the given nanos
        /// </summary>
        /// <param name="nanoAddresses">The addresses of the nanos to reinstate</param>
        bool Reinstate(IEnumerable<ulong> nanoAddresses);

        /// <summary>
        /// Delete a card from the nanos
        /// </summary>
        bool DeleteCard(UInt32 cardNumber, UInt64 nanoMacAddress);

        /// <summary>
        /// Unlike the parameterless overload, this targets a single lock and lets the caller choose
        /// the session.
        /// </summary>
        bool SetAccessLevelsFromDatabase(bool createNewSession, UInt64 nanoAddress);

        bool SetConfigFromDatabase(EUI64MAC nanoMacAddress);

        bool SetUserRecordFromDatabase(bool createNewSession, int selectUserId, UInt64 nanoAddress);
        bool SetUserRecordFromDatabase(int selectUserId);

        void SetPublicHolidaysFromDatabase();

        bool SetPublicHolidaysFromDatabase(bool createNewSession, EUI64MAC nanoMacAddress);

        /// <summary>
        /// Each lock model has its own firmware file and version pair; add both together for a new
        /// model.
        /// </summary>
        String NanoFirmwareFile { get;  }

        String EasyProxNanoFirmwareFile { get; }

        String EasyProxNanoMifareFirmwareFile { get; }

        String Easyprox2FirmwareFile { get; }

        String PaxLocFirmwareFile { get; }

        String PaxLocMifareFirmwareFile { get; }

        String PaxLocUsFirmwareFile { get; }

        String PaxLocMk2DevFirmwareFile { get; }

        String PaxLocMk2EuFirmwareFile { get; }

        String PaxLocMk2UsFirmwareFile { get; }
        
        String PaxLocMk2EuXFirmwareFile { get; }

        String PaxLocMk2UsTFirmwareFile { get; }

        String PaxLocUnifiedFirmwareFile { get; }

        UInt32 NanoFirmwareVersion { get; }

        UInt32 EasyProxNanoFirmwareVersion { get; }

        UInt32 EasyProxNanoMifareFirmwareVersion { get; }

        UInt32 Easyprox2FirmwareVersion { get; }

        UInt32 PaxLocFirmwareVersion { get; }

        UInt32 PaxLocMifareFirmwareVersion { get; }

        UInt32 PaxLocUsFirmwareVersion { get; }

        UInt32 PaxlocMk2DevFirmwareVersion { get; }

        UInt32 PaxlocMk2EuFirmwareVersion { get; }

        UInt32 PaxlocUnifiedFirmwareVersion { get; }

        String PaxLocUnifiedGen2FirmwareFile { get; }

        UInt32 PaxlocUnifiedGen2FirmwareVersion { get; }

        UInt32 PaxlocMk2UsFirmwareVersion { get; }

        UInt32 PaxlocMk2EuXFirmwareVersion { get; }

        UInt32 PaxlocMk2UsTFirmwareVersion { get; }
        /// <summary>
        /// Set when a pass over all locks has been asked for.
        /// </summary>
        bool EnumeratorRequested { get; }


        event EventHandler<Net2NotificationEventArgs> Net2EventNotificationEvent;

        /// <summary>
        /// Pairs with EnumeratorRequested.
        /// </summary>
        void ClearLockRequest();

        void RequestClearSignalStrengthsQueue();
    }
}
