/*
 * Defines the server's handle on one nano. It covers status countdowns and heartbeats, binding to
 * an IAirChannel, writing and reading user, card, code, time-slot, holiday, access-level, alarm
 * and device-config records, and session control. It also covers firmware checks and updates,
 * image copy and reinstate, diagnostics, and signal-strength handling. Most writes come in pairs:
 * one takes a leading createNewSession flag and one leaves it out. Reads return a bool for success
 * and pass the data back through ref parameters.
 */
using System;
using Zalleren.Net2.CommsServerUtils;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;
using System.Collections.Generic;
namespace Zalleren.Net2.AirCommsServer
{
    public interface INano
    {
        event EventHandler<Net2NotificationEventArgs> StatusChangeNotificationEvent;
        /// <summary>
        /// OnlineStatusCountdown is read-only here. It is changed through SetOnlineStatusCountdown,
        /// which also takes the receive time, or through UpdateOnlineStatusCountdown.
        /// AsleepStatusCountdown has a setter as well as an update method of the same shape. In
        /// both update methods the bool says whether the stored status is also written.
        /// </summary>
        uint OnlineStatusCountdown { get; }
        uint AsleepStatusCountdown { get; set; }
        void SetOnlineStatusCountdown(uint countdownValue, DateTime received);
        void UpdateOnlineStatusCountdown(uint statusCountdown, bool updateStatusInDb);
        void UpdateAsleepStatusCountdown(uint asleepCountdown, bool updateStatusInDb);
        /// <summary>
        /// Status is write-only; callers cannot read it back through this interface.
        /// </summary>
        byte Status { set; }
        void HeartbeatReceived(byte signalStrength, DateTime evtTime);
        bool TimeSetOnBind { get; set; }
        uint RebindFailureCount { get; set; }
        EUI64MAC Eui64Mac { get; }
        DeviceType Type { get; set; }
        ExDeviceType ExType { get; set; }
        bool LowPowerMode { get; set; }
        byte PrivacyMode { get; set; }
        bool PrivacyModeState { get; set; }
        IAirChannel UsingAirChannel { get; set; }
        void RemoveFromPersistentStorage();
        bool IsNewEvent(uint timestamp, byte sequenceId);
        /// <summary>
        /// One Bind overload takes no argument and the other names the IAirChannel to bind through.
        /// UsingAirChannel is the settable channel property alongside them.
        /// </summary>
        bool Bind();
        bool Bind(IAirChannel airChannel);
        void SetEncryptionKey(int key);
        int EncryptionKey { get; }
        bool AreUpdatesPending  { set; }
        bool UpdateRtc();
        RealTimeClockRecord RtClockRead();
        bool GetAcuDetail(ref AcuDetails details);
        /// <summary>
        /// From here on, most mutating calls have a twin without the createNewSession flag.
        /// StartSession, StartCopyImageSession, EndSession, InvalidateSession and
        /// EndOrInvalidateSession are the separate session controls.
        /// </summary>
        bool DeleteUser(bool createNewSession, uint user);
        bool SetUserRecord(bool createNewSession, UserRecord uRec, PinRecord pin, AccessLevelAllocRecord[] aLevel, CardRecord[] cRec);
        bool SetUserRecord(UserRecord uRec, PinRecord pin, AccessLevelAllocRecord[] aLevel, CardRecord[] cRec);
        bool SetUserRecord(UserRecord uRec, PinRecord pin, UInt16 timeZone, CardRecord[] cRec);
        bool ReadNanoUsersFromDatabase(NanoDbInfo nanoInfo, List<uint> deleteList);
        void DumpMemory();
        bool VerifyImageMemory();
        /// <summary>
        /// Getters return bool and pass the record, and where needed its arrays, back through ref
        /// parameters. The caller's values are only meaningful when the call returns true.
        /// </summary>
        bool GetUserRecord(UInt32 strUser, ref UserRecord user, ref PinRecord pin, ref AccessLevelAllocRecord[] accessLevels, ref CardRecord[] card);
        bool AddKeyCode(bool createNewSession, String code, ushort timezone, bool durress);
        bool AddKeyCode(String code, ushort timezone, bool durress);
        bool GetKeyCodes(ref CodeRecord[] codes);
        bool AddTimeSlot(bool createNewSession, TimeSlotRecord tSlot);
        bool AddTimeSlot(bool createNewSession, int zone, int day, int start, int end);
        bool AddTimeSlot(int zone, int day, int start, int end);
        bool GetTimeSlots(UInt16 timeZone, ref TimeSlotRecord[] timeSlotValue);
        bool SetPublicHoliday(bool createNewSession, UInt16 strDay);
        bool SetPublicHoliday(UInt16 strDay);
        bool SetPublicHoliday(bool createNewSession, UInt16 strDay, byte CustomDayType);
        bool SetPublicHoliday(UInt16 strDay, byte CustomDayType);
        bool DeleteAllPublicHolidays();
        bool SetAccessLevel(bool createNewSession, UInt16 accesslevel, UInt16 tzonein, UInt16 tzoneout);
        bool SetAccessLevel(UInt16 accesslevel, UInt16 tzonein, UInt16 tzoneout);
        bool GetAccessLevel(UInt16 accesslevel, ref AccessLevelRecord aLevel);
        bool DeletePin(bool createNewSession, String pin);
        bool DeleteCode(bool createNewSession, String code);
        bool DeleteCode(String code);
        bool DeleteCard(bool createNewSession, UInt32 cardNumber);
        bool DeleteTimeZone(bool createNewSession, int tzone);
        bool GetPublicHolidays(ref UInt16[] holidays);
        bool ChangeBridge(ulong newBridgeAddress, bool rescan);
        /// <summary>
        /// Reports success as the return value and the update decision through the out flag, so a
        /// false return leaves the flag without a firm answer.
        /// </summary>
        bool FirmwareVersionCheck(out bool updateRequired);
        void ClearFirmwareVersionCheckFlag();
        void UpdateNanoTime();
        bool SetAlarmConfig(bool createNewSession, bool doorForced, bool doorLeftOpen, bool tamper, bool psu);
        bool SetAlarmConfig(bool doorForced, bool doorLeftOpen, bool tamper, bool psu);
        bool GetAlarmConfig(ref AlarmEnableRecord alarms);
        bool SetCustomWiegandConfig(bool createNewSession, int cardFormatId);
        bool SetDeviceConfig(bool createNewSession, DeviceConfigRecord configRecord);
        bool SetDeviceConfig(DeviceConfigRecord configRecord);
        bool GetDeviceConfig(ref DeviceConfigRecord configRecord);
        void DeleteEvents(byte size);
        bool OpenDoor(uint duration);
        bool Ping(byte[] bytePattern);
        bool SoundAlarm();
        bool SilenceAlarm();
        bool VerifyMemory(byte type);
        bool SwapNanoImage();
        bool RequestReinstate();
        void RequestUpdateTime();
        void FactoryResetImage();
        bool FirmwareUpdate(string fileName);
        void StartSession();
        void StartCopyImageSession();
        bool EndSession();
        void ValidateSessionCleared();
        void InvalidateSession();
        /// <summary>
        /// Takes whether the session belongs to the caller and reports its outcome through the ref
        /// result rather than a return value.
        /// </summary>
        void EndOrInvalidateSession(bool mySession, ref bool result);
        bool DeleteTimeSlot(TimeSlotRecord tslot);
        bool CopyImageToNano();
        bool Reinstating { get; }
        /// <summary>
        /// RequestProcessingCommandLock returns whether the lock was granted.
        /// ClearProcessingCommandLock is its release counterpart.
        /// </summary>
        bool RequestProcessingCommandLock();
        void ClearProcessingCommandLock();
        DateTime CompletedReinstateTime { get; }
        DateTime TimeForNextKeepAwakeMessageDuringReinstate { get; set; }
        /// <summary>
        /// Two outcomes come back: the return value says whether the test ran, and passFail carries
        /// the test verdict.
        /// </summary>
        bool RunTest(byte test, ref bool passFail);
        bool DoGetEasyproxDiagnosticValues();
        void ProcessEvent(Net2EventTypes eventId, uint uaerId, bool flash);
        bool CheckChecksums(uint crcFlash, uint crcEeprom);
        void ProcessBss(byte newSignalStrength, ulong bridgeAddress);
        void RequestClearSignalStrengthsHistoryQueue();
        Boolean IsNowAsleep();
        /// <summary>
        /// FirmwareUpdateRequiredMode has aliases that share values with other members. NONE and
        /// REQUEST_DISABLED both equal NOT_REQUIRED (0), and REQUEST_ENABLED equals REQUIRED (1). A
        /// nano set to REQUEST_ENABLED therefore compares equal to REQUIRED. PENDING is -1,
        /// WAINTING is 2 and INITIATED is 3.
        /// </summary>
        FirmwareUpdateRequiredMode FirmwareUpdateRequired { get; set; }
        FirmwareUpdateMode FirmwareUpdateMode { get; set; }
        void CorrelateBssResponsesAndRebindIfRequired(uint bridgeWealthThreshold);
        bool ModifySecondaryChannel(byte channelIndex);
        bool EraseInactiveBank();

        ulong ActualBoundBridge { get; set; }
        /// <summary>
        /// InactiveBankErased has no setter here; SetBankErasedFlag, taking the event time, is the
        /// only member shown that changes it.
        /// </summary>
        bool InactiveBankErased { get; }

        void SetBankErasedFlag(DateTime eventTime);

    }
}
